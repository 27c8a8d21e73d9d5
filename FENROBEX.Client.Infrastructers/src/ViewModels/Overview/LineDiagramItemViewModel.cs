/*
 * Named list item that wraps a diagram component of type T together with its file extension type,
 * with its identity taken from the diagram's ID.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.ElectricalDiagram;
using System;
using FENROBEX.Data.Diagram;
using System.Runtime.InteropServices;
using FENROBEX.Client.Infrastructers.Enums.Overview;

namespace FENROBEX.Client.Infrastructers.ViewModels.Overview
{
    [ComVisible(true)]
    public class LineDiagramItemViewModel<T>: BaseNamedViewModel where T : IDiagramComponent
    {
        public LineDiagramItemViewModel(string name, T diagram, FileExtensionType ft) : base(name)
        {
            this.Diagram = diagram;
            this.FileType = ft;
        }
        public T Diagram
        {
            get;
            set;
        }
        public FileExtensionType FileType
        {
            get;
            private set;
        }

        /// <summary>
        /// Equal only to another LineDiagramItemViewModel of the same T whose Diagram has an equal
        /// ID; name and FileType are ignored. Diagram must be non-null on both sides, or a
        /// NullReferenceException is thrown.
        /// </summary>
        public override bool Equals(object obj)
        {
            LineDiagramItemViewModel<T> item = obj as LineDiagramItemViewModel<T>;
            if (item != null)
            {
                return this.Diagram.ID.Equals(item.Diagram.ID);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Uses the same ID as Equals, so equal items hash alike. Replacing Diagram after
            // adding the item to a hashed collection changes its hash.
            return this.Diagram.ID.GetHashCode();
        }

    }
}
