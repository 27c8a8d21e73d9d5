/*
 * Contracts for a selectable unit configuration flag and for a tag source that replaces one tag
 * with another and lists the available tags.
 */
using FENROBEX.Data.Configurations.Enums;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Preset
{
    public interface ISelecteableUnitConfiguration
    {
        bool IsSelected { get; set; }
    }

    public interface ITagSource
    {
        void UpdateTag(TagConfigEnum oldValue, TagConfigEnum newValue);

        IEnumerable<TagConfigEnum> GetAvailableTags(TagConfigEnum Tag);
    }
}
