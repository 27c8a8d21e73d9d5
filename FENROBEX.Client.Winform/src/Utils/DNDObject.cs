// Written from its callers (ucMainTreeList's drop handler, FENROBEXRepository.MoveComponentToRemote*; the
// original file is not in the sources): where a dragged component comes from and where it is dropped.
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Client.Winform.Utils
{
    public class DNDObject
    {
        public string SourceServerPhysicalName;
        public string SourceParentPhysicalName;
        public string SourcePhysicalName;
        public SolsaVelType sourceType;
        public string TargetServerPhysicalName;
        public string TargetParentPhysicalName;
        public string TargetPhysicalName;
        public SolsaVelType targetType;
        public FENROBEXSiteComponentData ComponentData;
        public int Progress;
    }
}
