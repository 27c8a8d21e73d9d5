/*
 * Describes one component chosen in the UI: its server keys, feeder, display data and an optional
 * add-or-remove flag. Equality and hashing use only ComponentCompositeKey, built from the
 * component ID and the feeder ID. Two selections of the same component on the same feeder
 * therefore count as one, even if their other fields differ.
 */
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Tasks.ExportDataTask;
using System;

namespace FENROBEX.CommonUI.Data
{
    public class SelectedComponent
    {
        /// <summary>
        /// The server we return Synch event from.
        /// </summary>
        public ServerCompositeKeyCUI ParentServerKey { get; private set; }
        public ServerCompositeKeyCUI RootServerKey { get; private set; }
        public Guid ComponentID { get; private set; }
        public ComponentMeasurementPoint ComponentCompositeKey { get; set; }
        public bool? DoAddComponentOrRemove { get; set; }
        public string DisplayName { get; private set; }
        public uint FeederID { get; set; }
        public string UnitType { get; set; }
        public TreeItemViewModelCUI TreeItem { get; set; }

        public SelectedComponent(ServerCompositeKeyCUI parentServerKey, ServerCompositeKeyCUI rootServerKey, Guid componentID, string displayName, uint feederID, string unitType, bool? doAddComponentOrRemove = null)
        {
            this.ParentServerKey = parentServerKey;
            this.RootServerKey = rootServerKey;
            this.ComponentID = componentID;
            this.DoAddComponentOrRemove = doAddComponentOrRemove;
            this.DisplayName = displayName;
            this.FeederID = feederID;
            this.UnitType = unitType;
            // Built from componentID and the FeederID just assigned. Setting FeederID later leaves
            // this key, and so equality, as it was built here.
            this.ComponentCompositeKey = new ComponentMeasurementPoint(componentID, FeederID);
        }

        /// <summary>
        /// ComponentCompositeKey has a public setter, so it must stay unchanged while the instance
        /// is in a hash set or used as a dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ComponentCompositeKey.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SelectedComponent other = obj as SelectedComponent;
            if (other == null)
            {
                return false;
            }
            return other.ComponentCompositeKey.Equals(this.ComponentCompositeKey);
        }
        
    }
}
