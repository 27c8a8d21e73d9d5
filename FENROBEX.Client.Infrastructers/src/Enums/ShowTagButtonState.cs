/*
 * States of a show/hide tags button, each with a resource key and English text. ShowTags and
 * HideTags are toggle labels. NoTagsDefined and NoTagsSelected texts tell the user where tags are
 * configured or selected.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ShowTagButtonState
    {
        [LocalizedDescription("Inf_ShowTagButtonState_NoTagsDefined", "There are no tags defined on server.Please enter Tags tab under server configurations in order to configue server tags")]
        NoTagsDefined,
        [LocalizedDescription("Inf_Tags_ShowTags", "Show tags")]
        ShowTags,
        [LocalizedDescription("Inf_Tags_HideTags", "Hide tags")]
        HideTags,
        [LocalizedDescription("Inf_ShowTagButtonState_NoServerSelected", "")]
        NoServerSelected,
        [LocalizedDescription("Inf_ShowTagButtonState_NoTagsSelected", "There are no tags selected on server.Please enter Tree settings in order to select tags")]
        NoTagsSelected
    }
}
