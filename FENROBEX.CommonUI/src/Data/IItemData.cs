/*
 * Cloneable data item that can also reset its contents.
 */
using System;

namespace FENROBEX.CommonUI.Data
{
    public interface IItemData : ICloneable
    {
        void Clear();
    }
}
