namespace FENROBEX.Server.Common.Threading
{
    /// <summary>
    /// Operations of every background service, reported to OnException. They are negative so they
    /// never take the number of an operation of a service's own operations enum.
    /// </summary>
    public enum BackgroundServiceBasicOperations
    {
        ThreadCreation = -1,
        OnBeforeThreadStart = -2,
        OnStart = -3,
        OnPausing = -4,
        OnResume = -5,
        OnStopping = -6,
        OnIdle = -7,
        OnProcessStarted = -8,
        OnProcessFinished = -9,
        OnStatusChanged = -10,
        OnDispose = -11,
        OpUnknown = -12
    }
}
