/*
 * Builds a tree whose first added value becomes the root, keeping a flat set of registered nodes
 * beside the parent-child links so existence checks and value lookups need no walk of the tree.
 * RemoveNode and GetNodeTopParentByValue follow the nodes' ParentNode links upward.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.DataStructures
{
  public class GenericTree<T> : IDisposable
  {
    private TreeNode<T> _Root;
    private HashSet<TreeNode<T>> _AllNodes;

    public TreeNode<T> Root { get { return _Root; } }

    public GenericTree()
    {
      _Root = null;
      _AllNodes = new HashSet<TreeNode<T>>();
    }

    /// <summary>
    /// The first call makes the node the root; each later call attaches it directly under the root,
    /// e.g. adding A, B, C gives root A with children B and C.
    /// </summary>
    public TreeNode<T> AddNode(T val)
    {
      TreeNode<T> newNode = new TreeNode<T>(val, null);
      if(_Root == null)
      {
         _Root = newNode;
      }
      else
      {
        _Root.Children.Add(newNode);
      }
      _AllNodes.Add(newNode);
      return newNode;
    }

    public TreeNode<T> AddNode(T val, TreeNode<T> parent)
    {
      // The parent must be the root or a node already added here; otherwise a
      // NullReferenceException is thrown.
      if(!nodeExists(parent))
        throw new NullReferenceException("The parent node does not exist.");

      TreeNode<T> newNode = new TreeNode<T>(val, parent);
      parent.Children.Add(newNode);
      _AllNodes.Add(newNode);
      return newNode;
    }

    public void AddNode(TreeNode<T> node, TreeNode<T> parent)
    {
      if(parent == null)
      {
        _Root.Children.Add(node);
      }
      else
      {
        parent.Children.Add(node);
      }
      // Registers the attached node and whatever GetAllChildren returns for it, so a prebuilt
      // subtree becomes findable.
      List<TreeNode<T>> childNodes = node.GetAllChildren();
      _AllNodes.Add(node);
      foreach(TreeNode<T> n in childNodes)
      {
        _AllNodes.Add(n);
      }
    }

    public void RemoveNode(TreeNode<T> node)
    {
      if(!nodeExists(node))
        return;

      TreeNode<T> myParent = node.ParentNode;
      if(node == _Root)
        _Root = null;
      else
        myParent.Children.Remove(node);
      _AllNodes.Remove(node);
    }

    public void Clear()
    {
      _AllNodes.Clear();
      _Root = null;
    }

    public TreeNode<T> GetNodeByValue(T val)
    {
      // Scans the set in its unspecified order and returns the first match, or null if none
      // matches.
      foreach(TreeNode<T> node in _AllNodes)
      {
        if(node.Value.Equals(val))
          return node;
      }
      return null;
    }

    public TreeNode<T> GetNodeTopParentByValue(T val)
    {
      TreeNode<T> node = GetNodeByValue(val);
      if(node == null)
        return null;

      // Stops at the node whose parent is the root, so the result is a direct child of the root;
      // a node without a parent, such as the root itself, is returned as is.
      while(node.ParentNode != null && node.ParentNode != _Root)
      {
        node = node.ParentNode;
      }
      return node;
    }

    public void Dispose()
    {
      _AllNodes.Clear();
    }

    private bool nodeExists(TreeNode<T> node)
    {
      if(_Root == node)
        return true;
      if(_AllNodes.Contains(node))
        return true;
      return false;
    }
  }
}
