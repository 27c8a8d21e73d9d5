// Written from its caller (ucPropertyReportParametersGrid and the report wizard's parameters page; the original
// control is not in the sources): a grid of named properties above a description of the focused one. The
// derived grid builds the rows from Properties (code -> definition) in PopuplatePropertyGrid, gives the
// value cells their editors and describes the clicked row.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace FENROBEX.Client.Winform.UIElements.Main.PropertyGrid
{
    public abstract class ucPropertyGridBase : ucBase
    {
        protected SplitContainerControl splitContainerControl1;
        protected GridControl propertyGrid;
        protected GridView gvProperties;
        protected LabelControl lblDescriptionTitle;
        protected LabelControl lblDescription;

        /// <summary>The properties shown, by code.</summary>
        protected Dictionary<string, object> _Properties = new Dictionary<string, object>();

        /// <summary>The properties whose value is picked from a list, by code.</summary>
        protected Dictionary<string, object> _PropertiesAsLists = new Dictionary<string, object>();

        protected ucPropertyGridBase()
        {
            splitContainerControl1 = new SplitContainerControl();
            splitContainerControl1.Dock = DockStyle.Fill;
            splitContainerControl1.Horizontal = false;
            propertyGrid = new GridControl();
            propertyGrid.Dock = DockStyle.Fill;
            gvProperties = new GridView();
            propertyGrid.MainView = gvProperties;
            lblDescriptionTitle = new LabelControl();
            lblDescriptionTitle.Dock = DockStyle.Top;
            lblDescription = new LabelControl();
            lblDescription.Dock = DockStyle.Fill;
            splitContainerControl1.Panel1.Controls.Add(propertyGrid);
            splitContainerControl1.Panel2.Controls.Add(lblDescription);
            splitContainerControl1.Panel2.Controls.Add(lblDescriptionTitle);
            Controls.Add(splitContainerControl1);

            gvProperties.RowClick += (s, e) => OnGridRowClicked(e);
            gvProperties.ShowingEditor += (s, e) => OnShowingEditor(e);
            gvProperties.CustomDrawCell += (s, e) => OnCustomDrawCell(e);
            gvProperties.CustomRowCellEdit += new CustomRowCellEditEventHandler(gvProperties_CustomRowCellEdit);
        }

        public Dictionary<string, object> Properties
        {
            get { return _Properties; }
            set
            {
                _Properties = value ?? new Dictionary<string, object>();
                InitPropertyGrid();
            }
        }

        /// <summary>
        /// Rebuilds the rows from Properties.
        /// </summary>
        public void InitPropertyGrid()
        {
            PopuplatePropertyGrid();
        }

        /// <summary>
        /// The definitions of the mandatory properties that have no value.
        /// </summary>
        protected List<object> ValidateProperties()
        {
            List<object> result = new List<object>();
            DataView view = gvProperties.DataSource as DataView;
            if (view == null) return result;

            foreach (DataRow row in view.Table.Rows)
            {
                if (!(row["IsMandatory"] is bool) || !(bool)row["IsMandatory"]) continue;

                object value = row[2];
                if (value == null || value == DBNull.Value || value.ToString().Length == 0)
                {
                    object definition;
                    if (_Properties.TryGetValue((string)row["PropertyCode"], out definition))
                        result.Add(definition);
                }
            }
            return result;
        }

        public abstract void LoadValuesIntoPropertyGrig(Dictionary<string, object> propertiesValues);

        protected abstract void PopuplatePropertyGrid();

        protected virtual void OnGridRowClicked(RowClickEventArgs e)
        {
        }

        protected virtual void OnShowingEditor(CancelEventArgs e)
        {
        }

        protected virtual void OnCustomDrawCell(RowCellCustomDrawEventArgs e)
        {
        }

        protected virtual void gvProperties_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
        }
    }
}
