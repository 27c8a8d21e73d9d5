/*
 * Represents one feeder of a network as a tree node that can be selected. Its selection is
 * recorded in a set of feeder numbers that is held by reference from the caller.
 * SetIsSelectedCommand flips IsSelected, which adds or removes Feeder in that set and raises a
 * change notification. The command can run only while IsEnabled is true.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Translator;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class FeederTreeItemViewModel : TreeItemViewModel
    {
        public bool IsEnabled { get; set; } = true;

        private bool _isSelected;

        /// <summary>
        /// The caller's set itself is stored, not a copy. Selection changes are therefore visible
        /// to its owner and to any other item given the same set.
        /// </summary>
        private HashSet<uint> _selectedFeeders;
        public FeederTreeItemViewModel(ServerCompositeKey rootServer, ServerCompositeKey server, System.Guid compositeKey, uint network, uint feeder, HashSet<uint> selectedFeeders)
        {
            RootServerKey = rootServer;
            Network = network;
            Feeder = feeder;
            ServerKey = server;
            ComponentKey = compositeKey;
            // The caption and the number are joined with no space; for example, "Feeder" and 3
            // give "Feeder3".
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("PQ_FeederCaption", "Feeder") + Feeder.ToString();
            _selectedFeeders = selectedFeeders;
            SetIsSelectedCommand = new DelegateCommand(SetIsSelectedCommandHandler, SetIsSelectedCommandCommandHandler);
        }

        public HashSet<uint> SelectedFeeders
        {
            get
            {
                return _selectedFeeders;
            }
        }

        public uint Network { get; set; }
        public uint Feeder { get; set; }

        public bool IsSelected
        {
            // Returns the stored flag, which starts false even when the set already holds Feeder.
            get
            {
                return _isSelected;
            }
            set
            {
                if (!value)
                {
                    if (_selectedFeeders.Contains(Feeder))
                    {
                        _selectedFeeders.Remove(Feeder);
                    }
                }
                else
                {
                    _selectedFeeders.Add(Feeder);
                }
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private void SetIsSelectedCommandHandler()
        {
            IsSelected = !IsSelected;
        }

        /// <summary>
        /// The command can execute only while IsEnabled is true; the value is read each time the
        /// command is asked.
        /// </summary>
        private bool SetIsSelectedCommandCommandHandler()
        {
            return IsEnabled;
        }

        public ServerCompositeKey ServerKey { get; set; }
        public DelegateCommand SetIsSelectedCommand { get; private set; }
        public System.Guid ComponentKey { get; set; }
    }
}
