using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data
{
    /// <summary>
    /// class Item_Stack that can move back forth to keep track of undo/redo of elements.
    /// </summary>
    /// <typeparam name="T">type of elements.</typeparam>
    public class ItemStack<T>
    {
        /// <summary>
        /// A position of -1 means no undo has started, so the current item is the last one.
        /// </summary>
        private const int INDEX_NOT_DEFINED = -1;

        private List<T> _items = new List<T>();

        private int _curPosition = -1;

        /// <summary>
        /// -1, or any value of zero or less, means the list has no size limit.
        /// </summary>
        private int _capacity = -1;

        public ItemStack()
        {
        }

        public ItemStack(int maxCapacity)
        {
            _capacity = maxCapacity;
        }

        /// <summary>
        /// Adding after one or more undo steps discards the redo tail. Example: with [a,b,c] and
        /// one MoveBack, the position is 1, so adding d removes c and gives [a,b,d].
        /// </summary>
        public void Add(T value)
        {
            if (_curPosition >= 0)
            {
                //顺移后的Capacity应当是原Capacity减去([当前下标后的总节点数] - 1)
                _items.RemoveRange(_curPosition + 1, _items.Count - _curPosition - 1);
            }

            // Going back to "not defined" makes the newly added item current.
            _curPosition = INDEX_NOT_DEFINED;
            
            _items.Add(value);

            // When over capacity, the oldest item is dropped. Example: capacity 3 and [a,b,c] plus
            // d gives [b,c,d].
            if (_capacity > 0 && _items.Count > _capacity)
            {
                _items.RemoveAt(0);
            }
        }

        public List<T> Items
        {
            get { return _items; }
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Replaces the list but does not reset Position, so the position may point past
                // the end of the new list.
                _items = value;
            }
        }

        public int Position
        {
            get { return _curPosition; }
            set { _curPosition = value; }
        }

        /// <summary>
        /// Current node's value;
        /// </summary>
        public T Current { get { return (CurrentIndex < 0) ? default(T) : _items[CurrentIndex]; } }

        /// <summary>
        /// On an empty list CurrentIndex is -1, so Current returns default(T) and both moves return
        /// false.
        /// </summary>
        public bool IsEmpty { get { return _items.Count <= 0; } }

        /// <summary>
        /// (When in Last) Until latest value, item will stay forever.
        /// 运行到最近一个元素((当前下标 - 1) >= 末位)时，最后一个值会锁定，不能运行。
        /// </summary>
        /// <returns></returns>
        public bool CanMoveNext()
        {
            // Always false while Position is -1, because the current item is already the last one.
            return CurrentIndex < _items.Count - 1;
        }

        /// <summary>
        /// (When in Last) Until latest value, item will stay forever.
        /// 运行到最近一个元素((当前下标 - 1) >= 末位)时，最后一个值会锁定，不能运行。
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            if (CanMoveNext())
            {
                _curPosition = CurrentIndex + 1;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// (When in First) Until first value, item will stay forever.
        /// 运行到第一个元素((当前下标 + 1) <= 首位)时，第一个值会锁定，不能运行。
        /// </summary>
        /// <returns></returns>
        public bool CanMoveBack()
        {
            // False at index 0 and on an empty list.
            return CurrentIndex > 0;
        }

        /// <summary>
        /// (When in First) Until first value, item will stay forever.
        /// 运行到第一个元素((当前下标 + 1) <= 首位)时，第一个值会锁定，不能运行。
        /// </summary>
        /// <returns></returns>
        public bool MoveBack()
        {
            if (CanMoveBack())
            {
                _curPosition = CurrentIndex - 1;
                return true;
            }
            else
            {
                return false;
            }
        }

        private int CurrentIndex
        {
            get
            {
                if (_curPosition < 0)
                {
                    // 如果小于0，则外界认为是还没有开始Undo操作，因此是Last的位置。
                    return _items.Count - 1;
                }

                // 否则，正常返回当前位置。
                return _curPosition;
            }
        }
    }
}
