using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Investigation.ViewModels.Wizard;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// holds and controlls data in change of the channel selection
    /// </summary>
    public class SelectedComponentsDataSource
    {
        /// <summary>
        /// Entries are compared by value, so adding an entry that is already present does nothing.
        /// </summary>
        private HashSet<Tuple<string, Guid>> _selectedComponents; // stores RootURL and componentID

        /// <summary>
        /// Locking works by id only and applies under every root URL; ids are added by SetData but
        /// never removed.
        /// </summary>
        private HashSet<Guid> _disabledComponentsSet; // keeps the guids of the components that cannot be selected/unselected

        public SelectedComponentsDataSource(IEnumerable<Tuple<string, Guid>> selectedComponents = null, bool isSelectedComponentsDisabled = false)
        {
            _disabledComponentsSet = new HashSet<Guid>();
            // An empty input takes the else branch and creates an empty set, since SetData returns
            // early on empty input.
            if (selectedComponents != null && selectedComponents.Count() > 0)
            {
                this.SetData(selectedComponents, isSelectedComponentsDisabled);
            }
            else
            {
                this._selectedComponents = new HashSet<Tuple<string, Guid>>();
            }
        }

        public HashSet<Tuple<string, Guid>> GetSelectedComponents()
        {
            // Returns a copy so callers cannot change the selection without going through the
            // events.
            return new HashSet<Tuple<string, Guid>>(_selectedComponents);
        }

        public bool IsEmpty()
        {
            return this._selectedComponents.Count == 0;
        }

        public int Count
        {
            get
            {
                return this._selectedComponents.Count;
            }
        }

        public bool IsComponentInSelection(string rootServerURL, Guid compID)
        {
            Tuple<string, Guid> rooktlurlCompidTuple = new Tuple<string, Guid>(rootServerURL, compID);
            return this._selectedComponents.Contains(rooktlurlCompidTuple);
        }

        public bool IsComponentDisabled(Guid compID)
        {
            return _disabledComponentsSet.Contains(compID);
        }

        public event EventHandler<ComponentsSelectionChangedEventArgs> ComponentsSelectionChanged;

        private void RaiseComponentsSelectionChangedEvent(ComponentsSelectionChangedEventArgs args)
        {
            ComponentsSelectionChanged?.Invoke(this, args);
        }

        /// <summary>
        /// test if selectedComponents already keeps info about component, if it does - it will invoke an event to update the representation in the treeview
        /// </summary>
        /// <param name="compTreeVM"></param>
        /// <param name="sourceType"></param>
        public void TestAndAddComponentSelection(SelectComponentsComponentTreeItemViewModel compTreeVM, SelectComponentsSourceType sourceType)
        {
            Tuple<string, Guid> rooktlurlCompidTuple = new Tuple<string, Guid>(compTreeVM.RootServerKey.RootURL, compTreeVM.ComponentKey);
            if (this._selectedComponents.Contains(rooktlurlCompidTuple))
            {
                // The item is checked quietly and one event is raised for it, so other tree items
                // showing the same component follow.
                compTreeVM.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(true);
                List<Tuple<string, Guid, bool>> changedComponentsConfig = new List<Tuple<string, Guid, bool>>() { new Tuple<string, Guid, bool>(rooktlurlCompidTuple.Item1, rooktlurlCompidTuple.Item2, true) };
                ComponentsSelectionChangedEventArgs args = new ComponentsSelectionChangedEventArgs(changedComponentsConfig, sourceType);
                RaiseComponentsSelectionChangedEvent(args); // raise the event - so that other treeitemviewmodels can check if need to act on it
            }
        }

        /// <summary>
        /// replaces the current selection, deselecting the previous components and selecting the new ones
        /// </summary>
        /// <param name="selectetComponents"></param>
        /// <param name="isSelectedComponentsDisabled"></param>
        public void SetData(IEnumerable<Tuple<string, Guid>> selectetComponents, bool isSelectedComponentsDisabled = false)
        {
            // Null or empty input keeps the current selection; it cannot be used to clear it.
            if (selectetComponents == null || selectetComponents.Count() == 0)
            {
                return;
            }

            //unselect currents first
            if (this._selectedComponents != null && this._selectedComponents.Count > 0)
            {
                List<Tuple<string, Guid, bool>> oldComponentsConfig = new List<Tuple<string, Guid, bool>>();
                foreach (var rooktlurlCompidTuple in _selectedComponents)
                {
                    // Locked components get no deselect entry, so their tree items stay checked in
                    // the view.
                    if (!this._disabledComponentsSet.Contains(rooktlurlCompidTuple.Item2))
                    {
                        oldComponentsConfig.Add(new Tuple<string, Guid, bool>(rooktlurlCompidTuple.Item1, rooktlurlCompidTuple.Item2, false));
                    }
                }

                ComponentsSelectionChangedEventArgs argsOld = new ComponentsSelectionChangedEventArgs(oldComponentsConfig, SelectComponentsSourceType.DataSource);
                // The deselect event must come before the new set is assigned, so listeners still
                // see the old entries.
                RaiseComponentsSelectionChangedEvent(argsOld); // raise the event - to deselect all previous chnanges
            }

            this._selectedComponents = new HashSet<Tuple<string, Guid>>(selectetComponents);

            //select new
            List<Tuple<string, Guid, bool>> newCompsConfig = new List<Tuple<string, Guid, bool>>();
            foreach (var rooktlurlCompidTuple in _selectedComponents)
            {
                newCompsConfig.Add(new Tuple<string, Guid, bool>(rooktlurlCompidTuple.Item1, rooktlurlCompidTuple.Item2, true));
                // Lock flags add up over calls; an earlier locked set stays locked even if it is
                // not in the new selection.
                if (isSelectedComponentsDisabled)
                {
                    this._disabledComponentsSet.Add(rooktlurlCompidTuple.Item2);
                }
            }

            ComponentsSelectionChangedEventArgs argsNew = new ComponentsSelectionChangedEventArgs(newCompsConfig, SelectComponentsSourceType.DataSource);
            RaiseComponentsSelectionChangedEvent(argsNew); // raise the event - to mark the new list selcted
        }

        public void SelectUnselectComponents(IEnumerable<Tuple<string, Guid, bool>> compsIDsWithValues, SelectComponentsSourceType sourceType)
        {
            // Entries apply in order, so for a key listed twice the last value wins; the event
            // still carries the full input, duplicates included.
            foreach (
                Tuple<string, Guid, bool> rooktlurlCompidBoolTuple in compsIDsWithValues)
            {
                if (rooktlurlCompidBoolTuple.Item3)
                {
                    this._selectedComponents.Add(new Tuple<string, Guid>(rooktlurlCompidBoolTuple.Item1,
                        rooktlurlCompidBoolTuple.Item2));
                }
                else
                {
                    this._selectedComponents.Remove(new Tuple<string, Guid>(rooktlurlCompidBoolTuple.Item1,
                        rooktlurlCompidBoolTuple.Item2));
                }
            }

            ComponentsSelectionChangedEventArgs args = new ComponentsSelectionChangedEventArgs(compsIDsWithValues,
                sourceType);
            // Raised even when nothing changed, for example when an unchecked component is
            // unchecked again.
            RaiseComponentsSelectionChangedEvent(args); // raise the event - so that other treeitemviewmodels can check if need to act on it
        }
    }
}
