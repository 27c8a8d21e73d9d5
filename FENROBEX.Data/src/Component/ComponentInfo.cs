namespace FENROBEX.Data.Component
{
    using System;

    /// <summary>
    /// The class, that store the information, sended from Component to the device with handling new FTP account feature.
    /// </summary>
    public class ComponentInfo
    {
        /// <summary>
        ///  Gets the virtual name of the component.
        /// </summary>
        /// <value>
        /// The name of the component virtual.
        /// </value>
        public string ComponentVirtualName { get; private set; }

        /// <summary>
        /// Gets the version of the component.
        /// </summary>
        /// <value>
        /// The component version.
        /// </value>
        public Version ComponentVersion { get; private set; }

        /// <summary>
        /// Gets the unique identifier of the component.
        /// </summary>
        /// <value>
        /// The component unique identifier.
        /// </value>
        public Guid ComponentGuid { get; private set; }

        /// <summary>
        /// Gets or sets the database path.
        /// </summary>
        /// <value>
        /// The database path.
        /// </value>
        public string DBPath { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentInfo"/> class.
        /// </summary>
        /// <param name="componentVirtualName">Name of the component virtual.</param>
        /// <param name="componentVersion">The component version.</param>
        /// <param name="componentGuid">The component unique identifier.</param>
        public ComponentInfo(string componentVirtualName, Version componentVersion, Guid componentGuid)
        {
            this.ComponentVirtualName = componentVirtualName;
            this.ComponentVersion = componentVersion;
            this.ComponentGuid = componentGuid;
            // Empty rather than null, so serializers can skip the path with string.IsNullOrEmpty.
            this.DBPath = string.Empty;
        }
    }
}
