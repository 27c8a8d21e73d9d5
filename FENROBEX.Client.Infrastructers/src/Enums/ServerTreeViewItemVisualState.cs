/*
 * Ways of arranging a server tree. Only the first two members carry a resource key and English
 * text. SimpleComponentHierarchy is labelled as alphabetic A–Z ordering.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ServerTreeViewItemVisualState
    {
        [LocalizedDescription("Inf_ServerTreeViewItemVisualState_TagHierarchy", "Tag hierarchy")]
        TagHierarchy,
        [LocalizedDescription("Inf_ServerTreeViewItemVisualState_SimpleComponentHierarchy", "Alphabetic order [A-Z]")]
        SimpleComponentHierarchy,
        // Names the server and other parts use.
        Simple,
        Tag,
        SimpleHierarchy,
        SimpleHierarchyMode,
        TagHierarchyMode,
        Details,
        Minimized
    }
}
