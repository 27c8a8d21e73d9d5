using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Commands;

namespace FENROBEX.Client.Infrastructers.CustomControls
{
    /// <summary>
    /// This class is a ViewModel class for the rename legend items View.
    /// </summary>
    public class RenameLegendItemsViewModel : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenameLegendItemsViewModel"/> class.
        /// </summary>
        /// <param name="legendItems">The legend items.</param>
        /// <param name="timeRanges">The time ranges.</param>
        /// <param name="TimeRangesDisplayName">The display names of the time ranges.</param>
        public RenameLegendItemsViewModel(List<string> legendItems, List<Tuple<string, string>> timeRanges = null, List<LegendItemDisplayName> TimeRangesDisplayName = null)
        {
            // The rename command is enabled only while every legend and time range name is
            // non-empty.
            this.RenameLegendItemsCommand = new RelayCommand(this.RenameLegendItemsCommandHandler, new Func<bool>(this.IsValid));
            this.CancelCommand = new DelegateCommand(this.Cancel);

            // legendItems must not be null. When it is empty, LegendItems keeps the empty list
            // from its initializer.
            if (legendItems.Count > 0)
            {
                LegendItems = new List<LegendItemDisplayName>();
                foreach (string legend in legendItems)
                {
                    LegendItems.Add(new LegendItemDisplayName(legend, legend, legend));
                }
            }

            // Item1 is the key matched against OriginalLegendName, and Item2 is the text shown.
            // Time ranges are listed only when TimeRangesDisplayName is given; otherwise
            // TimeRangeItems stays empty and the section is hidden.
            if (timeRanges != null && timeRanges.Count > 0)
            {
                TimeRangeItems = new List<LegendItemDisplayName>();
                foreach (Tuple<string, string> timeRange in timeRanges)
                {
                    if (TimeRangesDisplayName != null)
                    {
                        // The first match wins, and an entry with a null OriginalLegendName throws
                        // here.
                        var item = TimeRangesDisplayName.FirstOrDefault(x => x.OriginalLegendName.Equals(timeRange.Item1));
                        if (item == null)
                        {
                            // Unknown ranges are appended to the caller's list as a separate
                            // instance from the one edited in the dialog.
                            TimeRangesDisplayName.Add(new LegendItemDisplayName(timeRange.Item2, timeRange.Item2, timeRange.Item1));
                            TimeRangeItems.Add(new LegendItemDisplayName(timeRange.Item2, timeRange.Item2, timeRange.Item1));
                        }
                        else
                        {
                            // For known ranges the old and new names are reset to Item2 rather
                            // than taken from the stored entry.
                            TimeRangeItems.Add(new LegendItemDisplayName(timeRange.Item2, timeRange.Item2, item.OriginalLegendName));
                        }
                    }
                }
            }

        }

        public List<LegendItemDisplayName> LegendItems
        { get; set; } = new List<LegendItemDisplayName>();

        public List<LegendItemDisplayName> TimeRangeItems
        { get; set; } = new List<LegendItemDisplayName>();

        /// <summary>
        /// Gets the rename legend items command.
        /// </summary>
        /// <value>The rename legend items command.</value>
        public RelayCommand RenameLegendItemsCommand { get; private set; }
        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Close the view.
        /// </summary>
        public void Cancel()
        {
            // Set directly, without a SaveChanges notification, and before closing so RequestClose
            // handlers see false.
            this._saveChanges = false;

            this.Close();
        }

        /// <summary>
        /// Occurs when the view should be closed.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Close the window.
        /// </summary>
        private void Close()
        {
            if (this.RequestClose != null)
                this.RequestClose(this, null);
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        private void PickColorCommandHandler()
        {
            this.Close();
        }

        /// <summary>
        /// Marks the changes to be saved and closes the view.
        /// </summary>
        private void RenameLegendItemsCommandHandler()
        {
            this._saveChanges = true;
            this.Close();
        }

        /// <summary>
        /// Null until Cancel or the rename command runs; only true marks the edits for saving.
        /// </summary>
        private object _saveChanges;

        /// <summary>
        /// Gets or sets whether the changes are saved.
        /// </summary>
        /// <value>Whether the changes are saved.</value>
        public object SaveChanges
        {
            set
            {
                this._saveChanges = value;
                this.RaisePropertyChanged("SaveChanges");
            }

            get
            {
                return this._saveChanges;
            }
        }

        /// <summary>
        /// Gets whether the ViewModel can be closed.
        /// </summary>
        /// <value></value>
        /// <returns>True if the object can be closed.</returns>
        public bool CanClose
        {
            get
            {
                return true;
            }
        }

        public bool IsTimeRangeVisible
        {
            get
            {
                if (TimeRangeItems != null && TimeRangeItems.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public int LegendItemsMaxHeight
        {
            get
            {
                // Legends get 350 when shown alone and 160 when the time range list shares the
                // space.
                if (!IsTimeRangeVisible)
                {
                    return 350;
                }
                return 160;
            }
        }

        public int TimeRangeItemsMaxHeight
        {
            get
            {
                // Fewer legends leave more room: 1 gives 240, 2 gives 220, 0 or 3 give 200, and
                // more than 3 give 160.
                if (LegendItems != null && LegendItems.Count <= 3)
                {
                    switch (LegendItems.Count)
                    {
                        case 1:
                            return 240;
                        case 2:
                            return 220;
                        default:
                            return 200;
                    }
                }
                return 160;
            }
        }

        public bool IsValid()
        {
            // Empty lists count as valid, so a dialog with no items can still be confirmed.
            if (LegendItems != null && LegendItems.Count > 0)
            {
                foreach (var item in LegendItems)
                {
                    if (!item.IsValid())
                    { return false; }
                }
            }

            if (TimeRangeItems != null && TimeRangeItems.Count > 0)
            {
                foreach (var item in TimeRangeItems)
                {
                    if (!item.IsValid())
                    { return false; }
                }
            }
            return true;
        }
    }
}
