using System;

namespace FENROBEX.Data.Common.Switches
{
    /// <summary>
    /// Runs the shutdown callback when both switches end up off after either one is turned off.
    /// </summary>
    public class DoubleSwitch
    {
        #region Private Fields

        private Action _callbackShutDown;

        private SafeEntityLockerSlim<bool> _switch1;

        private SafeEntityLockerSlim<bool> _switch2;

        #endregion Private Fields

        #region Ctors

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
            _switch1.Value = false;
            // Returns true only when this call saw both switches off and ran the callback.
            return RaiseShutDownCallback();
        }

        public bool TurnOffSwitch2()
        {
            _switch2.Value = false;
            return RaiseShutDownCallback();
        }

        /// <summary>
        /// Shut down all devices
        /// </summary>
        public bool ShutDown()
        {
            // Turning off switch 1 alone may already run the callback, so a full ShutDown from
            // both on runs it once, but from one-on it can run twice.
            TurnOffSwitch1();
            return TurnOffSwitch2();
        }

        #endregion Public

        #region Private

        private bool RaiseShutDownCallback()
        {
            if (_switch1.Value == false && _switch2.Value == false)
            {
                // Throws NullReferenceException if no callback was given.
                _callbackShutDown.Invoke();
                return true;
            }

            return false;
        }

        #endregion Private
    }
}
