namespace FENROBEX.Client.Infrastructers
{
    /// <summary>
    /// Region names
    /// </summary>
    public static class RegionNames
    {
        /// <summary>
        /// Top region
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public const string TopRegion = "TopRegion";
        /// <summary>
        /// Main region
        /// </summary>
        public const string MainRegion = "MainRegion";
        /// <summary>
        /// Name of third main region where user can drag files
        /// </summary>
        public const string DropFilesRegion = "DropFilesRegion";
        /// <summary>
        /// Bottom left region name
        /// </summary>
        public const string BottomLeftRegion = "BottomLeftRegion";
        /// <summary>
        /// Main region
        /// </summary>
        public const string SetupMainRegion = "SetupMainRegion";
        /// <summary>
        /// Top region 
        /// </summary>
        public const string SetupTopRegion = "SetupTopRegion";
		/// <summary>
        /// Bottom region
        /// </summary>
        public const string BottomRegion = "BottomRegion";

    }
}
