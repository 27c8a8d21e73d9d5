using System;

namespace FENROBEX.Server.Common
{
    /// <summary>
    /// Typed weak reference: holds its target without keeping it alive. Converts implicitly from and
    /// to the target type; converting a dead reference gives null.
    /// </summary>
    public class WeakReference<T> : System.WeakReference where T : class
    {
        public WeakReference(T Target)
            : base(Target)
        {
        }

        public new T Target
        {
            get { return (T)base.Target; }
            set { base.Target = value; }
        }

        public static implicit operator WeakReference<T>(T Target)
        {
            return new WeakReference<T>(Target);
        }

        public static implicit operator T(WeakReference<T> Reference)
        {
            return Reference == null ? null : Reference.Target;
        }
    }
}
