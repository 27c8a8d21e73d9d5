/*
 * Maps a configuration topology to the template topology of the same name for the five shared
 * cases.
 */
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.CommonUI.Template
{
    public static class TemplateTopologyUtility
    {
        public static TemplateTopologyEnum ConvertToTemplateTopologyEnum(TopologyEnum topology)
        {
            switch (topology)
            {
                case TopologyEnum.SINGLE_LN:
                    return TemplateTopologyEnum.SINGLE_LN;
                case TopologyEnum.TRSPLIT_LLN:
                    return TemplateTopologyEnum.TRSPLIT_LLN;
                case TopologyEnum.WYE:
                    return TemplateTopologyEnum.WYE;
                case TopologyEnum.SINGLE_LL:
                    return TemplateTopologyEnum.SINGLE_LL;
                case TopologyEnum.DELTA:
                    return TemplateTopologyEnum.DELTA;
                // Any other value, including topologies with no template counterpart, maps to
                // DEFAULT rather than throwing.
                default:
                    return TemplateTopologyEnum.DEFAULT;
            }
        }
    }
}
