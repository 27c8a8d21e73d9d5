/*
 * Base for signal identifiers: it stores the half-cycle flag and defines equality, hashing and
 * text on that flag alone. Subclasses add their own fields, check them first, and then call Equals
 * here. Each subclass must supply Clone and CloneWithHalfCycleFalse.
 */
using System;

namespace FENROBEX.Server.MathProcessor.Data
{
    public abstract class SignalIdentifier
    {
        protected bool _isHalfCycle;

        public SignalIdentifier(bool isHalfCycle)
        {
            _isHalfCycle = isHalfCycle;
        }

        public bool IsHalfCycle { get { return _isHalfCycle; } }
        


        /// <summary>
        /// Accepts any SignalIdentifier, so on its own it treats identifiers of different kinds as
        /// equal when only the flag matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SignalIdentifier;

            if (other == null)
            {
                return false;
            }

            if (!_isHalfCycle.Equals(other.IsHalfCycle))
            {
                return false;
            }


            return true;
        }

        public override int GetHashCode()
        {
            return _isHalfCycle.GetHashCode();
        }


        public override string ToString()
        {
            return "Is half cycle : " + IsHalfCycle.ToString();
        }

        public abstract SignalIdentifier Clone();

        public abstract SignalIdentifier CloneWithHalfCycleFalse();

    }
}
