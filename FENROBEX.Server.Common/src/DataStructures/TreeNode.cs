/*
 * Generic tree node that keeps a value, a link to its parent and a child collection whose Parent
 * points back at this node. Lookups by value are handed to that collection. GetAllChildren gathers
 * every descendant recursively, and HasAsParent walks the parent chain toward the root.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.DataStructures
{    
    /// <summary>
    /// ReCaTalyser2 Application에서 사용될 TreeNode.
    /// </summary>
    public class TreeNode<T> : IDisposable
    {
        #region Variables
        private TreeNode<T> _ParentNode;
        private TreeNodeCollection<T> _Children;
        private T _Value;
        #endregion

        #region Properties
        #region ParentNode
        /// <summary>
        /// 부모 노드.
        /// </summary>
        public TreeNode<T> ParentNode
        {
            get { return _ParentNode; }
            set { _ParentNode = value; }
        }
        #endregion

        #region Children
        /// <summary>
        /// 자식 노드.
        /// </summary>
        public TreeNodeCollection<T> Children
        {
            get { return _Children; }
            set { _Children = value; }
        }
        #endregion

        #region Value
        /// <summary>
        /// 노드에 할당된 값.
        /// </summary>
        public T Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        #endregion

        #region HasChildren
        /// <summary>
        /// ChildNode 존재 유무.
        /// </summary>
        public bool HasChildren
        {
            get 
            {
                // Reads Count from the current collection, which the public Children setter may
                // have replaced.
                return _Children.Count > 0;
            }
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public TreeNode(T val)
        {
            _ParentNode = null;
            _Children = new TreeNodeCollection<T>();
            _Children.Parent = this;
            _Value = val;
        }

        /// <summary>
        /// Runs the single-value constructor first, then sets only the link to the parent; this
        /// node is not added to parent's Children here.
        /// </summary>
        public TreeNode(T val, TreeNode<T> parent)
            : this(val)
        {
            _ParentNode = parent;
            _Children.Parent = this;
        }
        #endregion

        #region Public Methods

        #region GetChildNode
        /// <summary>
        /// 특정 값을 갖는 Child Node 반환.
        /// 없으면 Null 반환.
        /// </summary>
        public TreeNode<T> GetChildNode(T val)
        {
            // An empty collection returns null at once, without calling GetNode.
            if (_Children.Count == 0)
            {
                return null;
            }

            return _Children.GetNode(val);
        }
        #endregion

        #region HasChild
        /// <summary>
        /// 특정 값을 갖는 Child의 존재 유무.
        /// </summary>
        public bool HasChild(T val)
        {
            if (_Children.Count == 0)
            {
                return false;
            }

            return _Children.HasNode(val);
        }
        #endregion

        #region GetAllChildren
        /// <summary>
        /// 그외 모든 자식들 반환.
        /// </summary>
        public List<TreeNode<T>> GetAllChildren()
        {
            List<TreeNode<T>> arrNodes = new List<TreeNode<T>>();
            // Direct children are added first, then each child's own descendants in turn; for a
            // root with children A (child A1) and B (child B1) the result is A, B, A1, B1.
            foreach (TreeNode<T> node in _Children)
            {
                arrNodes.Add(node);
            }

            
            foreach (TreeNode<T> node in _Children)
            {
                arrNodes.AddRange(node.GetAllChildren());
            }

            return arrNodes;
        }
        #endregion

        #region HasAsParent
        /// <summary>
        /// 부모들 중 특정 값의 존재 유무.
        /// </summary>
        public bool HasAsParent(T val)
        {
            // Starts from the parent, so the node's own value is never tested; the loop stops once
            // the node with no ParentNode has been checked.
            TreeNode<T> parent = _ParentNode;
            while (parent != null)
            {
                if (parent.Value.Equals(val))
                    return true;

                parent = parent.ParentNode;
            }

            return false;
        }
        #endregion

        public void Dispose()
        {
            // Only empties this node's child collection; ParentNode and Value are left unchanged.
            _Children.Clear();
        }
        #endregion
    }


}
