/*
 * Runs a shutdown callback once both of two boolean switches are off. Either switch can be turned
 * on without taking _sync. Every turn-off path clears its switch under _sync, then checks both
 * switches, invokes the callback when neither is set, and returns whether it ran. ShutDown clears
 * switch 1 and touches switch 2 only when that alone did not finish the job.
 */
using System;

namespace FENROBEX.Data.Common.Switches
{
    public class DoubleSwitch
    {
        #region Private Fields

        private Action _callbackShutDown;

        private readonly object _sync = new object();

        private SafeEntityLockerSlim<bool> _switch1;

        private SafeEntityLockerSlim<bool> _switch2;

        #endregion Private Fields

        #region Ctors

        /// <summary>
        /// callbackShutDown is invoked without a null check, so it must be set.
        /// </summary>
        public DoubleSwitch(Action callbackShutDown)
        {
            _callbackShutDown = callbackShutDown;
            _switch1 = new SafeEntityLockerSlim<bool>(false);
            _switch2 = new SafeEntityLockerSlim<bool>(false);
        }

        #endregion Ctors

        #region Public

        public SafeEntityLockerSlim<bool> Switch1
        {
            get
            {
                return _switch1;
            }
        }

        public SafeEntityLockerSlim<bool> Switch2
        {
            get
            {
                return _switch2;
            }
        }

        public void TurnOnSwitch1()
        {
            _switch1.Value = true;
        }

        public void TurnOnSwitch2()
        {
            _switch2.Value = true;
        }

        public bool TurnOffSwitch1()
        {
            lock (_sync)
            {
                _switch1.Value = false;
                // The callback runs on every turn-off that finds both switches off, so turning a
                // switch off again after shutdown invokes it again.
                return RaiseShutDownCallback();
            }
        }

        public bool TurnOffSwitch2()
        {
            lock (_sync)
            {
                _switch2.Value = false;
                return RaiseShutDownCallback();
            }
        }

        /// <summary>
        /// Shut down all devices
        /// </summary>
        public bool ShutDown()
        {
            // Monitor locks are re-entrant for the same thread, so the nested lock taken inside
            // TurnOffSwitch1 and TurnOffSwitch2 does not block here.
            lock (_sync)
            {
                // Turning off switch 1 alone may already run the callback; switch 2 is then
                // already off, so it is only turned off when that did not happen.
                if (TurnOffSwitch1())
                {
                    return true;
                }
                return TurnOffSwitch2();
            }
        }

        #endregion Public

        #region Private

        private bool RaiseShutDownCallback()
        {
            if (_switch1.Value == false && _switch2.Value == false)
            {
                _callbackShutDown.Invoke();
                return true;
            }

            return false;
        }

        #endregion Private
    }
}
