/*
 * Byte-backed choice between LocalComp (0) and PhysicalComp (1).
 */
namespace FENROBEX.Data.Configurations.Enums
{
	public enum VirtualChannelConfigurationTypeEnum : byte
	{
		LocalComp = 0,

		PhysicalComp = 1
	}
}
