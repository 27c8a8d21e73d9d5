namespace FENROBEX.Server.Common.Threading
{
    /// <summary>
    /// Struct that holds background service and its data
    /// </summary>
    public struct BackgroundServiceData
    {
        /// <summary>
        /// Readonly, so a copy of the struct always keeps the handler it was created with.
        /// </summary>
        public readonly BackgroundServiceHandler Service;

        /// <summary>
        /// Initializes a new instance of the BackgroundServiceData struct.
        /// </summary>
        /// <param name="Service"></param>
        public BackgroundServiceData(BackgroundServiceHandler Service)
        {
            this.Service = Service;
        }
    }
}
