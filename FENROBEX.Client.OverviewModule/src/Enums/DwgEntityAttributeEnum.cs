/*
 * Acts as a string enumeration of attribute names for DWG entities, with each named property
 * wrapping one fixed text value. Every read of a property builds a new instance, so compare Value
 * rather than references.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public class DwgEntityAttributeEnum
    {
        private DwgEntityAttributeEnum(string value) { Value = value; }

        public string Value { get; set; }

        public static DwgEntityAttributeEnum ComponentDisplayName { get { return new DwgEntityAttributeEnum("COMP_NAME"); } }
        public static DwgEntityAttributeEnum ComponentGuid { get { return new DwgEntityAttributeEnum("COMP_GUID"); } }
        public static DwgEntityAttributeEnum ComponentFeederID { get { return new DwgEntityAttributeEnum("COMP_FEEDER_ID"); } }
    }
}
