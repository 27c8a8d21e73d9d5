namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// The feeder entries that stand for no particular feeder. A component whose feeder is not
    /// known is keyed by feeder 0, as (component, 0).
    /// </summary>
    public static class FeederAndNetworkNameTable
    {
        public static readonly FeederAndNetworkName Unknown = new FeederAndNetworkName(0, "Unknown");
    }

    /// <summary>
    /// A feeder id with its name.
    /// </summary>
    public class FeederAndNetworkName
    {
        public FeederAndNetworkName(uint id, string name)
        {
            Id = id;
            Name = name;
        }

        public uint Id { get; private set; }

        public string Name { get; private set; }
    }
}
