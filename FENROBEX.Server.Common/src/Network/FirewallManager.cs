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

    /// <summary>
    /// Opens, closes and checks ports in the Windows Firewall (its COM interface HNetCfg.FwMgr, the
    /// globally open ports of the current profile). Failures are raised as the exceptions above; where
    /// no Windows Firewall is registered every call fails that way.
    /// </summary>
    public static class FirewallManager
    {
        /// <summary>
        /// The values are the firewall's IP protocol numbers.
        /// </summary>
        public enum Protocol
        {
            TCP = 6,
            UDP = 17
        }

        public static bool IsPortOpen(int port, Protocol protocol)
        {
            try
            {
                foreach (object openPort in (System.Collections.IEnumerable)GetGloballyOpenPorts())
                {
                    if (Convert.ToInt32(Get(openPort, "Port")) == port && Convert.ToInt32(Get(openPort, "Protocol")) == (int)protocol &&
                        Convert.ToBoolean(Get(openPort, "Enabled")))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new IsPortOpenException("Could not check port " + port + " (" + protocol + ") in the firewall", ex);
            }
        }

        public static void OpenPort(int port, Protocol protocol, string name)
        {
            try
            {
                Type openPortType = Type.GetTypeFromProgID("HNetCfg.FWOpenPort");
                if (openPortType == null)
                {
                    throw new PlatformNotSupportedException("Windows Firewall is not available");
                }

                object openPort = Activator.CreateInstance(openPortType);
                Set(openPort, "Name", name);
                Set(openPort, "Port", port);
                Set(openPort, "Protocol", (int)protocol);
                Set(openPort, "Enabled", true);
                Call(GetGloballyOpenPorts(), "Add", openPort);
            }
            catch (Exception ex)
            {
                throw new OpenPortException("Could not open port " + port + " (" + protocol + ") in the firewall", ex);
            }
        }

        public static void ClosePort(int port, Protocol protocol)
        {
            try
            {
                Call(GetGloballyOpenPorts(), "Remove", port, (int)protocol);
            }
            catch (Exception ex)
            {
                throw new ClosePortException("Could not close port " + port + " (" + protocol + ") in the firewall", ex);
            }
        }

        private static object GetGloballyOpenPorts()
        {
            Type managerType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            if (managerType == null)
            {
                throw new PlatformNotSupportedException("Windows Firewall is not available");
            }

            object manager = Activator.CreateInstance(managerType);
            return Get(Get(Get(manager, "LocalPolicy"), "CurrentProfile"), "GloballyOpenPorts");
        }

        private static object Get(object target, string name)
        {
            return target.GetType().InvokeMember(name, System.Reflection.BindingFlags.GetProperty, null, target, null);
        }

        private static void Set(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, System.Reflection.BindingFlags.SetProperty, null, target, new object[] { value });
        }

        private static object Call(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod, null, target, args);
        }
    }
}
