using System;

namespace FENROBEX.Compression.LZO
{
    /// <summary>
    /// Holds the LZO work memory buffer that every compression variant shares; each access takes
    /// the holder's lock.
    /// </summary>
    internal class ThreadSafeMemory : IDisposable
    {
        private readonly object _sync = new object();
        private byte[] _value;

        public bool HasValue()
        {
            lock (_sync)
            {
                return _value != null;
            }
        }

        public byte[] GetValue()
        {
            lock (_sync)
            {
                return _value;
            }
        }

        public void SetValue(byte[] value)
        {
            lock (_sync)
            {
                _value = value;
            }
        }

        public void ClearValue()
        {
            SetValue(null);
        }

        public void Dispose()
        {
            ClearValue();
        }
    }
}
