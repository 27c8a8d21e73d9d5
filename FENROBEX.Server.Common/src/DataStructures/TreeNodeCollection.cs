/*
 * Holds one node's children as a set of distinct nodes plus a value-to-node index, so a child is
 * found by value in one dictionary lookup.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.DataStructures
{
  public class TreeNodeCollection<T> : HashSet<TreeNode<T>>
  {
    private TreeNode<T> _Parent;
    private Dictionary<T, TreeNode<T>> _NodeValues;

    public TreeNode<T> Parent
    {
      get
      {
        return _Parent;
      }
      set
      {
        _Parent = value;
      }
    }

    public TreeNodeCollection()
    {
      _Parent = null;
      _NodeValues = new Dictionary<T, TreeNode<T>>();
    }

    /// <summary>
    /// Hides HashSet.Add, so it runs only through this type; a node already present is ignored, but
    /// a new node with an existing value makes the dictionary throw.
    /// </summary>
    public new void Add(TreeNode<T> node)
    {
      if (this.Contains(node))
        return;

      // Links the child back to this collection's Parent, which must be set first.
      node.ParentNode = _Parent;
      _NodeValues.Add(node.Value, node);
      base.Add(node);
    }

    public new void Remove(TreeNode<T> node)
    {
      if(Contains(node))
      {
        _NodeValues.Remove(node.Value);
        base.Remove(node);
      }
    }

    public TreeNode<T> GetNode(T val)
    {
      TreeNode<T> node;
      if (_NodeValues.TryGetValue(val, out node))
        return node;
      return null;
    }

    public bool HasNode(T val)
    {
      return _NodeValues.ContainsKey(val);
    }
  }
}
