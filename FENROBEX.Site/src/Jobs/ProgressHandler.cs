/*
 * Reports progress through a delegate, passing the state object, which is held by weak reference.
 * A handler can also create one inner handler whose progress lands in a slice of its own range.
 * ManualProgressHandler sets its value directly and maps inner progress into a chosen fraction
 * starting from its value at the moment the inner handler was created. IterationProgressHandler
 * reports finished iterations out of a total and maps inner progress into the current iteration's
 * 1/total slice.
 */
using System;

namespace FENROBEX.Site.Jobs
{
    public class ProgressHandler
    {
        private double _CurrentProgress = 0;
        protected ProgressChangedHandler _ProgressChangedHandler;
        /// <summary>
        /// Held weakly so the handler does not keep the state object alive; the callback receives
        /// null once that object has been collected.
        /// </summary>
        protected WeakReference _ProgressChangedStateObject;
        /// <summary>
        /// Only the latest inner handler is kept; creating another replaces it, and
        /// ClearInnerProgress drops it.
        /// </summary>
        private  ProgressHandler _InnerProgress;

        public ProgressHandler()
        {
        }

        public ProgressHandler(ProgressChangedHandler ProgressChangedHandler, object ProgressChangedStateObject):this()
        {
            _ProgressChangedHandler = ProgressChangedHandler;
            this._ProgressChangedStateObject =  new WeakReference(ProgressChangedStateObject);
        }

        public double CurrentProgress
        {
            get
            {
                return _CurrentProgress;
            }
            // Every set notifies the delegate, even when the value does not change.
            protected set
            {
                _CurrentProgress = value;
                NotifyProgressChanged(value);
            }
        }

        /// <summary>
        /// The inner handler reports to this handler's OnInnerProgressChanged, not to the outer
        /// delegate; the outer delegate hears of it only when an override turns that call into a
        /// CurrentProgress set.
        /// </summary>
        protected IterationProgressHandler CreateInnerIterationProgress(int TotalIterations)
        {
            IterationProgressHandler InnerProgress = new IterationProgressHandler(TotalIterations, new ProgressChangedHandler(OnInnerProgressChanged), this._ProgressChangedStateObject);
            _InnerProgress = InnerProgress;
            return InnerProgress;
        }

        protected ManualProgressHandler CreateInnerManualProgress()
        {
            ManualProgressHandler InnerProgress = new ManualProgressHandler(new ProgressChangedHandler(OnInnerProgressChanged), this._ProgressChangedStateObject);
            _InnerProgress = InnerProgress;
            return InnerProgress;
        }

        protected void ClearInnerProgress()
        {
            _InnerProgress = null;
        }

        private void NotifyProgressChanged(double NewProgress)
        {
            if (_ProgressChangedHandler != null)
            {
                _ProgressChangedHandler(NewProgress, _ProgressChangedStateObject.Target);
            }
        }

        /// <summary>
        /// Does nothing here, so a plain ProgressHandler does not forward inner progress.
        /// </summary>
        protected virtual void OnInnerProgressChanged(double NewProgress, object StateObj)
        {
        }
    }

    public class ManualProgressHandler : ProgressHandler
    {
        private double _PercentOfInnerProgress;
        private double _ProgressBeforeInnerProgress;

        public ManualProgressHandler()
        {
        }

        public ManualProgressHandler(ProgressChangedHandler ProgressChangedHandler, object ProgressChangedStateObject):base(ProgressChangedHandler, ProgressChangedStateObject)
        {
        }

        public void SetCurrentProgress(double CurrentProgress)
        {
            base.CurrentProgress = CurrentProgress;
        }

        protected override void OnInnerProgressChanged(double NewProgress, object StateObj)
        {
            // Example: created at 0.4 with a percent of 0.5, an inner value of 0.6 gives 0.4 + 0.3
            // = 0.7.
            CurrentProgress = this._ProgressBeforeInnerProgress + NewProgress * this._PercentOfInnerProgress;
        }

        public IterationProgressHandler CreateInnerIterationProgress(int TotalIterations, double PercentOfInnerProgress)
        {
            this._PercentOfInnerProgress = PercentOfInnerProgress;
            // The current value is captured as the base of the slice, so set it before creating
            // the inner handler.
            this._ProgressBeforeInnerProgress = this.CurrentProgress;
            return base.CreateInnerIterationProgress(TotalIterations);
        }

        public ManualProgressHandler CreateInnerManualProgress(double PercentOfInnerProgress)
        {
            this._PercentOfInnerProgress = PercentOfInnerProgress;
            this._ProgressBeforeInnerProgress = this.CurrentProgress;
            return base.CreateInnerManualProgress();
        }


    }

    public class IterationProgressHandler : ProgressHandler
    {
        private int _TotalIterations;
        private int _CurrentIteration = 0;

        /// <summary>
        /// TotalIterations must be positive because every progress value divides by it.
        /// </summary>
        public IterationProgressHandler(int TotalIterations)
        {
            if (TotalIterations <= 0)
            {
                throw new ArgumentException("TotalIterations cannot be zero or negative");
            }
            _TotalIterations = TotalIterations;
        }

        public IterationProgressHandler(int TotalIterations, ProgressChangedHandler ProgressChangedHandler, object ProgressChangedStateObject):base(ProgressChangedHandler, ProgressChangedStateObject)
        {
            if (TotalIterations <= 0)
            {
                throw new ArgumentException("TotalIterations cannot be zero or negative");
            }
            _TotalIterations = TotalIterations;
        }

        /// <summary>
        /// Lower counts than before are accepted. Any inner handler is dropped first, since its
        /// iteration is finished. Example: 3 of 4 gives 0.75.
        /// </summary>
        public void SetFinishedIteration(int IterationCount)
        {
            if (_TotalIterations == 0)
            {
                throw new InvalidOperationException("Object was not initialized. Use the Initialize method to set the TotalIterations");
            }

            if (IterationCount < 0)
            {
                throw new ArgumentException("IterationCount cannot be negative");
            }

            if (IterationCount > _TotalIterations)
            {
                throw new ArgumentException("IterationCount cannot be bigger than TotalIterations");
            }

            ClearInnerProgress();
            this._CurrentIteration = IterationCount;
            CurrentProgress = (double)_CurrentIteration / (double)_TotalIterations;
        }

        /// <summary>
        /// Hides the protected base method to make it public on this type.
        /// </summary>
        public new IterationProgressHandler CreateInnerIterationProgress(int TotalIterations)
        {
            return base.CreateInnerIterationProgress(TotalIterations);
        }

        public new ManualProgressHandler CreateInnerManualProgress()
        {
            return base.CreateInnerManualProgress();
        }

        protected override void OnInnerProgressChanged(double NewProgress, object StateObj)
        {
            // Example: with a total of 4 and 1 finished, an inner value of 0.5 gives 0.125 + 0.25
            // = 0.375.
            CurrentProgress = ((1.0 / (double)_TotalIterations) * NewProgress) + ((double)_CurrentIteration / (double)_TotalIterations);
        }
    }
}
