using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Node of a task tree: a task and the tasks nested in it, found again by Key.
    /// </summary>
    public class TreeNode<T>
    {
        public TreeNode()
        {
            DirectChildren = new List<TreeNode<T>>();
        }

        public TreeNode(T value)
            : this()
        {
            Value = value;
        }

        public int Key { get; set; }

        public T Value { get; set; }

        public List<TreeNode<T>> DirectChildren { get; }

        public bool HasChild => DirectChildren.Count > 0;

        public void AddChild(TreeNode<T> child)
        {
            DirectChildren.Add(child);
        }

        /// <summary>
        /// Depth-first, the node itself first; null when no node has the key.
        /// </summary>
        public TreeNode<T> SearchNode(int key)
        {
            if (Key == key)
            {
                return this;
            }

            foreach (var child in DirectChildren)
            {
                var node = child.SearchNode(key);
                if (node != null)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
