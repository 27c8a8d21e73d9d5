/*
 * Tree node that carries a typed value alongside the common node data, and adds that value to both
 * the published check event and the node code.
 */
using System;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class InvestigationValueTreeItem<T> : CommonInvestigationTreeViewModel
    {
        #region ========  Constructors region  ========

        public InvestigationValueTreeItem(string serverURL, Guid compID, Guid chartID, Guid viewID, InvestigationTreeItemType type, T value, string displayName, CommonInvestigationTreeViewModel parent, IsCheckSettings ischeckSettings = null)
            : base(serverURL, compID, chartID, viewID, type, displayName, parent,ischeckSettings)
        {
            Value = value;
        }

        #endregion


        #region ========  Properties region  ========

        public T Value { get; private set; }

        #endregion

        #region ========  Methods  ========

        /// <summary>
        /// Adds the value and the parent's type to the payload. Parent.Type is read here, so the
        /// node needs a parent whenever IsChecked is set.
        /// </summary>
        protected override void PublishEventOnChecked()
        {
            _eventAggregator.GetEvent<ChartManipulationEvent>().Publish(new FilterChartByTreeEventArgs
            {
                InvestigationViewID = _viewID,
                ChartID = _chartID,
                ServerKey = ServerURL,
                ComponentID = CompID,
                TreeItemType = Type,
                EventType = Parent.Type,
                Value = Value,
                IsChecked = _isChecked
            });
        }

        public override string GetCode()
        {
            // The code is the type name, an underscore and the value's ToString, so items of the
            // same type are told apart by their value.
            return this.Type.ToString() + '_' + this.Value.ToString();
        }
        #endregion
    }
}
