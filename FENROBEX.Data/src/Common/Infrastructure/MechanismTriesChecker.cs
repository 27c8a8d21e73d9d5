/*
 * Counts consecutive failures and fires the failure callback each time the count reaches the
 * allowed number, then restarts the count from zero. Success clears the count and fires the
 * success callback only when the previous call was Failed and the failure callback fired since the
 * last Success.
 */
using System;

namespace FENROBEX.Data.Common.Infrastructure
{
    public class MechanismTriesChecker
    {
        private int _allowedFailedTries;
        private Action _failedCallback;
        private Action _successfullCallback;

        private readonly SafeEntityLockerSlim<int> _currentTries;
        private bool _isLastFailed;
        private bool _IsFailedCallbackInvoked = false;

        public MechanismTriesChecker(int allowedFailedTries, Action successfullCallback, Action failedCallback)
        {
            _allowedFailedTries = allowedFailedTries;
            _successfullCallback = successfullCallback;
            _currentTries = new SafeEntityLockerSlim<int>(0);
            _failedCallback = failedCallback;
            _IsFailedCallbackInvoked = _isLastFailed = false;
        }

        public void Failed()
        {
            _currentTries.Value++;
            // With 3 allowed, the third and sixth consecutive Failed calls fire the callback; with
            // 0 or less, every Failed call fires it.
            if (_currentTries.Value >= _allowedFailedTries)
            {
                _currentTries.Value = 0;
                _failedCallback?.Invoke();
                _IsFailedCallbackInvoked = true;
            }
            _isLastFailed = true;
        }

        public void Success()
        {
            if (_isLastFailed && _IsFailedCallbackInvoked)
            {
                _successfullCallback?.Invoke();
            }
            _currentTries.Value = 0;
            _isLastFailed = false;
            _IsFailedCallbackInvoked = false;
        }
    }
}
