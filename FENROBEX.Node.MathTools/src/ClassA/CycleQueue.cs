using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Node.MathTools.ClassA;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// FIFO queue of samples
    /// </summary>
    public class CycleQueue
    {
        #region Constructors

        /// <summary>
        /// Items are kept in arrival order: Push adds at the end, and Top and Pop read the front.
        /// </summary>
        public CycleQueue()
        {
            _CycQueue = new List<CycleBase>();
        }

        #endregion

        #region Private member variables

        private List<CycleBase> _CycQueue;

        #endregion

        #region Methods

        /// <summary>
        /// Returns top (oldest) sample from queue and throws exception if queue is empty
        /// </summary>
        public CycleBase Pop()
        {
            if (_CycQueue.Count>0)
            {
                CycleBase Cyc = _CycQueue[0];
                // Remove takes out the first equal element, which is index 0 here; all remaining
                // entries then shift down, so each Pop costs time in proportion to the count.
                _CycQueue.Remove(Cyc);
                return Cyc;
            }
            // Callers should check IsEmpty or Count first; an empty queue throws rather than
            // returning null.
            throw new Exception("The Cycle Queue is empty.");
        }

        /// <summary>
        /// Returns top (oldest) cycle from queue and throws exception if queue is empty
        /// </summary>
        public CycleBase Top()
        {
            if (_CycQueue.Count>0)
            {
                return _CycQueue[0];
            }
            throw new Exception("The Cycle Queue is empty.");
        }


        public void Push(CycleBase NewCycle)
        {
            _CycQueue.Add(NewCycle);
        }

        public bool IsEmpty
        {
            get
            {
                if (_CycQueue.Count>0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public int Count
        {
            get { return _CycQueue.Count;}
        }

        #endregion
    }
}
