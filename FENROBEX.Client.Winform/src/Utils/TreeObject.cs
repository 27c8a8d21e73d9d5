// Written from its callers (the original file is not in the sources): what a tree list node stands for; nodes
// keep it in their Tag.
namespace FENROBEX.Client.Winform.Utils
{
    public static class TreeObject
    {
        public enum TreeNodeType
        {
            Undefined,
            FENROBEXServer,
            FENROBEXSite,
            FENROBEXNode,
            FENROBEXRemoteComponent,
            Component,
            DataCollector,
            SMS,
            JobsFolder,
            Job,
            TemplatesFolder,
            Template
        }
    }
}
