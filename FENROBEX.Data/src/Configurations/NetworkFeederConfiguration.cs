using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Configurations
{
    /// <summary>
    /// Network and Feeder Configuration class.
    /// </summary>
    public class NetworkFeederConfiguration : StandardConfiguration
    {
        private const string NETWORK_POSTFIX = "_NET_";

        private const string FEEDER_POSTFIX = "_FEEDER_";

        private bool _isNetwork;

        /// <summary>
        /// Constructor of Network Feeder Configuration.
        /// </summary>
        /// <param name="standardEnum">Enumeration of Standard Configuration.</param>
        /// <param name="type">Parameter's data type.</param>
        /// <param name="networkFeederID">Network or Feeder Number.</param>
        /// <param name="isNetwork">should be True if this configuration parameter is related to a network, False if it is related to feeder.</param>
        public NetworkFeederConfiguration(StandardConfigurationEnum standardEnum, FENROBEXType type, uint networkFeederID, bool isNetwork) : base(standardEnum, type)
        {
            this.NetworkFeederID = networkFeederID;
            // Whether this is a network or a feeder parameter is fixed at construction and has no
            // setter.
            this._isNetwork = isNetwork;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">Standard Configuration object.</param>
        /// <param name="networkFeederID">Network or Feeder number.</param>
        /// <param name="isNetwork">True if this configuration is related to a Network, False if it is related to a Feeder.</param>
        public NetworkFeederConfiguration(StandardConfiguration configuration, uint networkFeederID, bool isNetwork) : base(configuration.ParameterEnum, configuration.ParameterType, configuration.Details)
        {
            // Unlike the event constructor, this one keeps the source configuration's Details.
            this.NetworkFeederID = networkFeederID;
            this._isNetwork = isNetwork;
        }

        /// <summary>
        /// Network or Feeder ID.
        /// </summary>
        public uint NetworkFeederID { get; private set; }

        /// <summary>
        /// True if this configuration is related to a Network, False if it is related to a Feeder.
        /// </summary>
        public bool IsNetworkConfig => this._isNetwork;

        /// <summary>
        /// Used for debug.
        /// </summary>
        /// <returns>Name of Configuration.</returns>
        public override string ToString()
        {
            string postfix = NETWORK_POSTFIX;
            if (!this._isNetwork)
            {
                postfix = FEEDER_POSTFIX;
            }

            // Example: parameter X, feeder 2 gives "X_FEEDER_2"; the same id as a network gives
            // "X_NET_2".
            return this.ParameterEnum.ToString() + postfix + NetworkFeederID.ToString();
        }

        /// <summary>
        /// Equals override.
        /// </summary>
        /// <param name="obj">Another object to compare with.</param>
        /// <returns>true if the network or feeder and the parameter are the same.</returns>
        public override bool Equals(object obj)
        {
            NetworkFeederConfiguration toCompare = obj as NetworkFeederConfiguration;
            if (toCompare == null)
            {
                return false;
            }

            // A network and a feeder with the same number and enum are different parameters; both
            // the id and the kind must match.
            if (!toCompare.NetworkFeederID.Equals(this.NetworkFeederID))
            {
                return false;
            }

            if (!toCompare._isNetwork.Equals(this._isNetwork))
            {
                return false;
            }
            // Passing obj on keeps the base enum check; the base accepts any
            // StandardConfiguration, but the cast above already demands this type on the other
            // side.
            return base.Equals(obj);

        }

        /// <summary>Hash code override.</summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // The base hash is combined with the id and kind, so equal objects still hash equally
            // as long as the base hash depends only on what base equality compares.
            return this.NetworkFeederID.GetHashCode() ^ base.GetHashCode() ^ _isNetwork.GetHashCode();
        }

    }
}
