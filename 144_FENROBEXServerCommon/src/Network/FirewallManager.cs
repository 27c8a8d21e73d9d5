using System;

namespace FENROBEX.Server.Common.Network
{
    /// <summary>
    /// Base class for all exceptions thrown by <see cref="FirewallManager"/> methods.
    /// </summary>
    abstract class FirewallManagerException : Exception
    {
        /// <summary>
        /// Abstract, so this constructor runs only through a derived class. Catching this base type
        /// handles open, close and check failures alike.
        /// </summary>
        public FirewallManagerException(string message, Exception innerException) : base(message, innerException)
        {

        }

        public FirewallManagerException(string message) : base(message)
        {

        }
    }

    /// <summary>
    /// Thrown when <see cref="FirewallManager.OpenPort"/> failed to open a specified port in the firewall.
    /// </summary>
    class OpenPortException : FirewallManagerException
    {
        /// <summary>
        /// Keeps the underlying firewall error as the inner exception, so whoever catches this can
        /// still inspect the original cause.
        /// </summary>
        public OpenPortException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when <see cref="FirewallManager.ClosePort"/> failed to close a specified port in the firewall.
    /// </summary>
    class ClosePortException : FirewallManagerException
    {
        public ClosePortException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }

    /// <summary>
    /// Thrown when <see cref="FirewallManager.IsPortOpen"/> failed because of some unknown exception.
    /// </summary>
    class IsPortOpenException : FirewallManagerException
    {
        public IsPortOpenException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
