/*
 * Shows one binary signal or one event in a read-only tree so its decoded fields and raw samples
 * can be inspected. A constructor stores either a BinarySignal or an EventBase and builds the
 * columns. Filling is deferred until the window handle exists, so the HandleCreated handler can
 * call FillSignalData, which marshals to the UI thread. The fill then picks a layout from the
 * runtime type of whichever object was stored. While it fills, the form raises eProgressChanged
 * with a whole percentage, and it raises eLoadFinished once the tree is built.
 */
namespace FENROBEX.PQZIP.Viewer
{
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;
    using FENROBEX.Node.Common.Data;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Data.Event;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Tool window holding a DevExpress TreeList and a Close button; each instance displays the
    /// single signal or event passed to its constructor.
    /// </summary>
    public class frmSignalData : Form
    {
        /// <summary>
        /// Parameterless constructor used by both data constructors; it only builds the controls,
        /// so on its own it leaves the tree without columns or data.
        /// </summary>
        public frmSignalData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Leaves _Event null, so FillSignalData__thread chooses one of the signal branches.
        /// Filling is tied to HandleCreated because Invoke needs a window handle to exist.
        /// </summary>
        public frmSignalData(BinarySignal signal)
            : this()
        {
            _Signal = signal;
            CreateColumns();
            HandleCreated += new EventHandler(frmSignalData_HandleCreated);
        }

        /// <summary>
        /// Leaves _Signal null, so none of the signal type checks match and the event branches
        /// decide the layout.
        /// </summary>
        public frmSignalData(FENROBEX.Server.Common.Data.Event.EventBase ev)
            : this()
        {
            _Event = ev;
            CreateColumns();
            HandleCreated += new EventHandler(frmSignalData_HandleCreated);
        }

        /// <summary>
        /// Empty override that does not call base.OnLoad, so any handler attached to this form's
        /// Load event is never raised.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
        }

        /// <summary>
        /// Standard designer disposal: owned components are disposed only on an explicit Dispose,
        /// and never during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: the tree fills the client area, and the Close button doubles as
        /// the CancelButton, so Esc closes the form. Columns are not created here; CreateColumns
        /// adds them later.
        /// </summary>
        private void InitializeComponent()
        {
            signalTreeList = new TreeList();
            btnClose = new DevExpress.XtraEditors.SimpleButton();
            ((ISupportInitialize)signalTreeList).BeginInit();
            SuspendLayout();
            // 
            // signalTreeList
            // 
            signalTreeList.Dock = DockStyle.Fill;
            signalTreeList.LookAndFeel.SkinName = "Blue";
            signalTreeList.LookAndFeel.UseDefaultLookAndFeel = false;
            signalTreeList.Location = new Point(0, 0);
            signalTreeList.Name = "signalTreeList";
            signalTreeList.Size = new Size(523, 464);
            signalTreeList.TabIndex = 1;
            signalTreeList.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(signalTreeList_CustomDrawNodeCell);
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(448, 461);
            btnClose.LookAndFeel.SkinName = "Blue";
            btnClose.LookAndFeel.UseDefaultLookAndFeel = false;
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 2;
            btnClose.Text = "Close";
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // frmSignalData
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnClose;
            ClientSize = new Size(523, 464);
            Controls.Add(signalTreeList);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "frmSignalData";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Signal Data";
            ((ISupportInitialize)signalTreeList).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the four columns in a fixed order: PQZIPItems, blank, Value, Translation.
        /// AppendNode fills cells by column position, so the two-element arrays used later put the
        /// label in PQZIPItems and the second entry in the hidden blank column.
        /// </summary>
        private void CreateColumns()
        {
            // Clearing first means a repeated call does not pile up duplicate columns.
            signalTreeList.Columns.Clear();
            TreeListColumn treeListColumn = signalTreeList.Columns.Add();
            treeListColumn.OptionsColumn.ReadOnly = true;
            treeListColumn.OptionsColumn.AllowEdit = false;
            treeListColumn.Name = ColumnHeaders.PQZIPItems.ToString();
            treeListColumn.Caption = "PQZIP Items";
            treeListColumn.FieldName = ColumnHeaders.PQZIPItems.ToString();
            treeListColumn.Visible = true;
            // Count is read after Add, so the first column gets VisibleIndex 1. Value later gets 3
            // and Translation gets 4, which keeps the visible order the same as the order they
            // were added.
            treeListColumn.VisibleIndex = signalTreeList.Columns.Count;
            treeListColumn.OptionsColumn.AllowSize = true;
            treeListColumn.Width = 70;
            treeListColumn.OptionsColumn.AllowMove = false;
            treeListColumn.OptionsColumn.AllowSort = false;

            // Second position, which receives the second element of every AppendNode array. It
            // stays invisible, so that text is stored but never shown.
            TreeListColumn blankColumn = signalTreeList.Columns.Add();
            blankColumn.OptionsColumn.ReadOnly = true;
            blankColumn.OptionsColumn.AllowEdit = false;
            blankColumn.Name = "blank";
            blankColumn.Width = 5;
            blankColumn.Caption = "blank";
            blankColumn.FieldName = "blank";
            blankColumn.Visible = false;
            treeListColumn.OptionsColumn.AllowMove = false;

            TreeListColumn valueColumn = signalTreeList.Columns.Add();
            valueColumn.OptionsColumn.ReadOnly = true;
            valueColumn.OptionsColumn.AllowEdit = false;
            valueColumn.Name = ColumnHeaders.Value.ToString();
            valueColumn.Caption = "Value";
            valueColumn.FieldName = ColumnHeaders.Value.ToString();
            valueColumn.Visible = true;
            valueColumn.VisibleIndex = signalTreeList.Columns.Count;
            valueColumn.OptionsColumn.AllowSize = true;
            valueColumn.Width = 70;
            valueColumn.OptionsColumn.AllowMove = false;
            valueColumn.OptionsColumn.AllowSort = false;


            // Shows the converted float for harmonic Real and Image rows; every other row leaves
            // this column empty.
            TreeListColumn translationColumn = signalTreeList.Columns.Add();
            translationColumn.OptionsColumn.ReadOnly = true;
            translationColumn.OptionsColumn.AllowEdit = false;
            translationColumn.Name = ColumnHeaders.Translation.ToString();
            translationColumn.Caption = "Translation";
            translationColumn.FieldName = ColumnHeaders.Translation.ToString();
            translationColumn.Visible = true;
            translationColumn.VisibleIndex = signalTreeList.Columns.Count;
            translationColumn.OptionsColumn.AllowSize = true;
            translationColumn.Width = 70;
            translationColumn.OptionsColumn.AllowMove = false;
            translationColumn.OptionsColumn.AllowSort = false;
        }

        /// <summary>
        /// Writes one cell and can be called from any thread. Off the UI thread it blocks in Invoke
        /// until the write is done, so rows always get their values in the order they are appended.
        /// </summary>
        private void UpdateValue(TreeListNode node, ColumnHeaders columnName, object value)
        {
            if (InvokeRequired)
            {
                UpdateValue__delegate d = new UpdateValue__delegate(UpdateValue__thread);
                Invoke(d, new object[] { node, columnName, value });
            }
            else
            {
                UpdateValue__thread(node, columnName, value);
            }
        }

        /// <summary>
        /// Besides setting the cell, it replaces the node's Tag with the same value. On a Real row,
        /// for example, Tag first holds the raw ushort and then the translated float, because
        /// UpdateValue runs twice on that node.
        /// </summary>
        private void UpdateValue__thread(TreeListNode node, ColumnHeaders columnName, object value)
        {
            node.SetValue(columnName.ToString(), value);
            node.Tag = value;
        }

        /// <summary>
        /// Entry point for building the tree. It uses the same InvokeRequired marshalling as
        /// UpdateValue, so the whole fill runs on the UI thread.
        /// </summary>
        private void FillSignalData()
        {
            if (InvokeRequired)
            {
                Invoke(new FillSignalData__delegate(FillSignalData__thread));
            }
            else
            {
                FillSignalData__thread();
            }
        }

        /// <summary>
        /// Checks are tested in order, signal types first and then event types, and the first match
        /// builds one expanded root node. If nothing matches, the tree stays empty, but progress
        /// still ends at 100.
        /// </summary>
        private void FillSignalData__thread()
        {
            if (_Signal is BinaryCurrentVoltageSignal)
            {
                TreeListNode node = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinaryCurrentVoltageSignal signal = _Signal as BinaryCurrentVoltageSignal;

                TreeListNode rowNode = signalTreeList.AppendNode(new object[] { "Compression", "Compression" }, node);
                // The value cell gets the object as is, so the grid shows whatever text that
                // property's type renders to.
                UpdateValue(rowNode, ColumnHeaders.Value, signal.CompressionType);

                rowNode = signalTreeList.AppendNode(new object[] { "Maximum Harmony", "Maximum Harmony" }, node);
                UpdateValue(rowNode, ColumnHeaders.Value, signal.MaxHarmonic);

                rowNode = signalTreeList.AppendNode(new object[] { "Multiplier", "Multiplier" }, node);
                UpdateValue(rowNode, ColumnHeaders.Value, signal.Multiplier);

                rowNode = signalTreeList.AppendNode(new object[] { "Nominal", "Nominal" }, node);
                UpdateValue(rowNode, ColumnHeaders.Value, signal.Nominal);

                rowNode = signalTreeList.AppendNode(new object[] { "Number of Cycles", "Number of Cycles" }, node);
                UpdateValue(rowNode, ColumnHeaders.Value, _Signal.NumberOfCycles);

                rowNode = signalTreeList.AppendNode(new object[] { "Phase", "Phase" }, node);
                UpdateValue(rowNode, ColumnHeaders.Value, signal.Phase);

                rowNode = signalTreeList.AppendNode(new object[] { "Tolerance", "Tolerance" }, node);
                UpdateValue(rowNode, ColumnHeaders.Value, signal.Tolerance);

                // Each harmonic becomes a child node named "Harmony <key>", filled from its Data
                // array. Progress moves by 100 divided by the harmonic count per entry, so 4
                // harmonics report 25, 50, 75 and 100.
                if (signal.HarmonicsList.Length > 0)
                {
                    // Capture the Cycles value of the first harmonic the enumerator returns; the
                    // flag stops later entries from overwriting it.
                    Dictionary<int, Harmonic>.Enumerator enumerator = signal.GetHarmonicEnumarator();
                    bool flag = true;
                    int num = 0;
                    int harmonicCount = signal.Harmonics.Count;
                    double percentPerHarmonic = (1.0 / ((double)harmonicCount)) * 100.0;
                    double progress = 0.0;
                    while (enumerator.MoveNext())
                    {
                        if (flag)
                        {
                            num = enumerator.Current.Value.Cycles;
                            flag = false;
                        }
                        TreeListNode harmonicNode = signalTreeList.AppendNode(new object[] { "Harmony " + enumerator.Current.Key.ToString(), "Harmony" }, node);
                        // Data is read in groups of three, with i moving forward inside the body:
                        // Cycles, Real, Image. With Data of length 6, the groups are indices 0, 1,
                        // 2 and then 3, 4, 5.
                        for (int i = 0; i < enumerator.Current.Value.Data.Length; i++)
                        {
                            rowNode = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, harmonicNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, enumerator.Current.Value.Data[i]);

                            rowNode = signalTreeList.AppendNode(new object[] { "Real", "Real" }, harmonicNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, enumerator.Current.Value.Data[++i]);
                            ushort value = enumerator.Current.Value.Data[i];
                            // Each Real and Image row shows the raw ushort in Value and the
                            // converter's float in Translation, in the same row.
                            float convertedValue = FENROBEXConverters.Convert511ToFloat(value);
                            UpdateValue(rowNode, ColumnHeaders.Translation, convertedValue);

                            rowNode = signalTreeList.AppendNode(new object[] { "Image", "Image" }, harmonicNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, enumerator.Current.Value.Data[++i]);
                            value = enumerator.Current.Value.Data[i];
                            convertedValue = FENROBEXConverters.Convert511ToFloat(value);
                            UpdateValue(rowNode, ColumnHeaders.Translation, convertedValue);
                        }
                        int harmonicGap = 0;
                        if ((enumerator.Current.Key - 1) <= 0)
                        {
                            harmonicGap = 1;
                        }
                        else
                        {
                            harmonicGap = enumerator.Current.Key - (enumerator.Current.Key - 1) - 1;
                        }
                        while (harmonicGap > 255)
                        {
                            harmonicNode = signalTreeList.AppendNode(new object[] { "Harmony 255", "Harmony" }, node);
                            rowNode = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, harmonicNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, num);

                            rowNode = signalTreeList.AppendNode(new object[] { "Real", "Real" }, harmonicNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, 0);

                            rowNode = signalTreeList.AppendNode(new object[] { "Image", "Image" }, harmonicNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, 0);

                            harmonicGap -= 255;
                        }
                        progress += percentPerHarmonic;
                        NotifyProgressChanged((int)progress);
                        // Lets pending window messages, including repaints, run between harmonics
                        // so the UI can respond during a long fill.
                        Application.DoEvents();
                    }
                }
                node.Expanded = true;
            }
            else if (_Signal is BinaryFrequencySignal)
            {
                TreeListNode signalNode = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinaryFrequencySignal binaryFrequencySignal = _Signal as BinaryFrequencySignal;

                TreeListNode rowNode = signalTreeList.AppendNode(new object[] { "Nominal", "Nominal" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binaryFrequencySignal.Nominal);

                rowNode = signalTreeList.AppendNode(new object[] { "Tolerance", "Tolerance" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binaryFrequencySignal.Tolerance);

                rowNode = signalTreeList.AppendNode(new object[] { "Is 64Bit", "Is 64bit" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binaryFrequencySignal.IsValues64Bit);

                // When CycleVector has entries, each cycle is paired with Values at the same
                // index. Otherwise the flat OriginalData array is read as alternating cycle and
                // value entries.
                if ((binaryFrequencySignal.CycleVector != null) && (binaryFrequencySignal.CycleVector.Length > 0))
                {
                    int length = binaryFrequencySignal.CycleVector.Length;
                    double percentPerValue = (1.0 / ((double)length)) * 100.0;
                    double progress = 0.0;
                    TreeListNode valuesNode = signalTreeList.AppendNode(new object[] { "FrequencyValues", "Frequency Values" }, signalNode);
                    for (int j = 0; j < binaryFrequencySignal.CycleVector.Length; j++)
                    {
                        rowNode = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, valuesNode);
                        UpdateValue(rowNode, ColumnHeaders.Value, binaryFrequencySignal.CycleVector[j]);

                        rowNode = signalTreeList.AppendNode(new object[] { "Value", "Value" }, valuesNode);
                        // Values are scaled by Nominal before display. For example, 1.002 with
                        // Nominal 50 is shown as 50.1.
                        UpdateValue(rowNode, ColumnHeaders.Value, binaryFrequencySignal.Values[j] * binaryFrequencySignal.Nominal);

                        progress += percentPerValue;
                        NotifyProgressChanged((int)progress);
                    }
                }
                else
                {
                    int dataLength = binaryFrequencySignal.OriginalData.Length;
                    double percentPerValue = (1.0 / ((double)dataLength)) * 100.0;
                    double progress = 0.0;
                    TreeListNode valuesNode = signalTreeList.AppendNode(new object[] { "FrequencyValues", "Frequency Values" }, signalNode);
                    // The index moves twice per pass, once inside the first read, so OriginalData
                    // [c0, v0, c1, v1] gives two Cycles/Value row pairs built from indices 0 to 1
                    // and 2 to 3.
                    for (int k = 0; k < binaryFrequencySignal.OriginalData.Length; k++)
                    {
                        rowNode = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, valuesNode);
                        UpdateValue(rowNode, ColumnHeaders.Value, binaryFrequencySignal.OriginalData[k++]);

                        rowNode = signalTreeList.AppendNode(new object[] { "Value", "Value" }, valuesNode);
                        UpdateValue(rowNode, ColumnHeaders.Value, binaryFrequencySignal.OriginalData[k]);

                        progress += percentPerValue;
                        NotifyProgressChanged((int)progress);
                    }
                }
                signalNode.Expanded = true;
            }
            else if (_Signal is BinaryIODigitalSignal)
            {
                TreeListNode signalNode = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinaryIODigitalSignal binaryIODigitalSignal = _Signal as BinaryIODigitalSignal;

                TreeListNode rowNode = signalTreeList.AppendNode(new object[] { "Paramater", "Paramater" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binaryIODigitalSignal.Paramater);

                rowNode = signalTreeList.AppendNode(new object[] { "SignalType", "SignalType" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binaryIODigitalSignal.SignalType);

                rowNode = signalTreeList.AppendNode(new object[] { "Number of Cycles", "Number of Cycles" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binaryIODigitalSignal.NumberOfCycles);

                rowNode = signalTreeList.AppendNode(new object[] { "Number of Channels", "NumberOfChannels" }, signalNode);
                // A null Channels collection is shown as 0 channels instead of being read.
                UpdateValue(rowNode, ColumnHeaders.Value, (binaryIODigitalSignal.Channels != null) ? binaryIODigitalSignal.Channels.Count : 0);

                if ((binaryIODigitalSignal.Channels != null) && (binaryIODigitalSignal.Channels.Count > 0))
                {
                    int channelCount = binaryIODigitalSignal.Channels.Count;
                    double percentPerChannel = (1.0 / ((double)channelCount)) * 100.0;
                    double progress = 0.0;
                    TreeListNode valuesNode = signalTreeList.AppendNode(new object[] { "DigitalValues", "Digital Values" }, signalNode);
                    // Channels keep the enumeration order of the collection here, without sorting.
                    // The node label adds one to the key, so key 0 appears as "Channel 1".
                    List<int> list = binaryIODigitalSignal.Channels.ToList<int>();
                    for (int m = 0; m < list.Count; m++)
                    {
                        BinaryIODigitalSignal.BinaryIODigitalChannel channel = binaryIODigitalSignal.GetChannel(list[m]);
                        TreeListNode channelNode = signalTreeList.AppendNode(new object[] { "Channel " + (list[m] + 1).ToString(), "Channel" }, valuesNode);
                        // Data is read as cycle and value pairs. The break drops a final unpaired
                        // element, so with length 5 the pairs come from (0,1) and (2,3), and index
                        // 4 is never shown.
                        for (int n = 0; n < channel.Data.Length; n++)
                        {
                            if ((n + 1) == channel.Data.Length)
                            {
                                break;
                            }
                            rowNode = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, channelNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, channel.Data[n++]);

                            rowNode = signalTreeList.AppendNode(new object[] { "Value", "Value" }, channelNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, channel.Data[n]);
                        }
                    }
                    // This progress step comes after the channel loop, so it runs once for the
                    // whole signal rather than once per channel.
                    progress += percentPerChannel;
                    NotifyProgressChanged((int)progress);
                }
                signalNode.Expanded = true;
            }
            else if (_Signal is BinarySimpleParameterSignal)
            {
                TreeListNode signalNode = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinarySimpleParameterSignal binarySimpleParameterSignal = _Signal as BinarySimpleParameterSignal;

                TreeListNode rowNode = signalTreeList.AppendNode(new object[] { "Paramater", "Paramater" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binarySimpleParameterSignal.Paramater);

                rowNode = signalTreeList.AppendNode(new object[] { "SignalType", "SignalType" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binarySimpleParameterSignal.SignalType);

                rowNode = signalTreeList.AppendNode(new object[] { "Number of Cycles", "Number of Cycles" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, binarySimpleParameterSignal.NumberOfCycles);

                rowNode = signalTreeList.AppendNode(new object[] { "Number of Channels", "NumberOfChannels" }, signalNode);
                UpdateValue(rowNode, ColumnHeaders.Value, (binarySimpleParameterSignal.Channels != null) ? binarySimpleParameterSignal.Channels.Count : 0);

                if ((binarySimpleParameterSignal.Channels != null) && (binarySimpleParameterSignal.Channels.Count > 0))
                {
                    int channelCount = binarySimpleParameterSignal.Channels.Count;
                    double percentPerChannel = (1.0 / ((double)channelCount)) * 100.0;
                    double progress = 0.0;
                    TreeListNode valuesNode = signalTreeList.AppendNode(new object[] { "AnalogValues", "Analog Values" }, signalNode);
                    // Unlike the digital branch, keys are sorted and shown unchanged, so key 0
                    // appears as "Channel 0".
                    List<int> channelKeys = binarySimpleParameterSignal.Channels.ToList<int>();
                    channelKeys.Sort();
                    for (int channelIndex = 0; channelIndex < channelKeys.Count; channelIndex++)
                    {
                        TreeListNode channelNode = signalTreeList.AppendNode(new object[] { "Channel " + channelKeys[channelIndex].ToString(), "Channel" }, valuesNode);

                        TreeListNode parameterTypeNode = signalTreeList.AppendNode(new object[] { "Parameter Type", "ParameterType" }, channelNode);
                        UpdateValue(parameterTypeNode, ColumnHeaders.Value, binarySimpleParameterSignal[channelKeys[channelIndex]].ParameterType);

                        // Cycles and Values are read with the same index, and the loop length
                        // comes from Cycles only.
                        ushort[] cycles = binarySimpleParameterSignal[channelKeys[channelIndex]].Cycles;
                        double[] values = binarySimpleParameterSignal[channelKeys[channelIndex]].Values;
                        for (int cycleIndex = 0; cycleIndex < cycles.Length; cycleIndex++)
                        {
                            rowNode = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, channelNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, cycles[cycleIndex]);

                            rowNode = signalTreeList.AppendNode(new object[] { "Value", "Value" }, channelNode);
                            UpdateValue(rowNode, ColumnHeaders.Value, values[cycleIndex]);
                        }
                    }
                    progress += percentPerChannel;
                    NotifyProgressChanged((int)progress);
                }
                signalNode.Expanded = true;
            }
            else if (_Event is SystemEvent)
            {
                TreeListNode eventNode = signalTreeList.AppendNode(new object[] { "Event", "Event" }, null);
                SystemEvent systemEvent = _Event as SystemEvent;

                TreeListNode rowNode = signalTreeList.AppendNode(new object[] { "Code", "Code" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, systemEvent.Code);

                rowNode = signalTreeList.AppendNode(new object[] { "ID", "ID" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, systemEvent.ID);

                rowNode = signalTreeList.AppendNode(new object[] { "Severity", "Severity" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, systemEvent.Severity);

                rowNode = signalTreeList.AppendNode(new object[] { "Start Time", "StartTime" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, systemEvent.StartTime);

                rowNode = signalTreeList.AppendNode(new object[] { "End Time", "EndTime" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, systemEvent.EndTime);

                rowNode = signalTreeList.AppendNode(new object[] { "Duration", "Duration" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, systemEvent.Duration);

                rowNode = signalTreeList.AppendNode(new object[] { "Device MAC Address", "DeviceMACAddress" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, systemEvent.DeviceMACAdress);

                eventNode.Expanded = true;
            }
            else if (_Event is PQEvent)
            {
                TreeListNode eventNode = signalTreeList.AppendNode(new object[] { "Event", "Event" }, null);
                PQEvent pqEvent = _Event as PQEvent;
                TreeListNode rowNode = signalTreeList.AppendNode(new object[] { "Code", "Code" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, pqEvent.Code);

                rowNode = signalTreeList.AppendNode(new object[] { "Severity", "Severity" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, pqEvent.Severity);

                rowNode = signalTreeList.AppendNode(new object[] { "Start Time", "StartTime" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, pqEvent.StartTime);

                rowNode = signalTreeList.AppendNode(new object[] { "End Time", "EndTime" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, pqEvent.EndTime);

                rowNode = signalTreeList.AppendNode(new object[] { "Duration", "Duration" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, pqEvent.Duration);

                rowNode = signalTreeList.AppendNode(new object[] { "Device MAC Address", "DeviceMACAddress" }, eventNode);
                UpdateValue(rowNode, ColumnHeaders.Value, pqEvent.DeviceMACAdress);

                eventNode.Expanded = true;
            }
            // Sent whatever branch ran, so listeners always get a final 100 before eLoadFinished.
            NotifyProgressChanged(100);
        }

        /// <summary>
        /// Runs on the UI thread once the handle exists, so Invoke inside FillSignalData can work.
        /// eLoadFinished is raised only after the fill call returns.
        /// </summary>
        private void frmSignalData_HandleCreated(object sender, EventArgs e)
        {
            FillSignalData();
            NotifyLoadFinished();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Raised on the thread doing the fill, with an int that has been truncated from a double,
        /// for example 33.33 becomes 33.
        /// </summary>
        public event NotifyProgressChanged__delegate eProgressChanged = null;

        private void NotifyProgressChanged(int progress)
        {
            if (eProgressChanged != null)
            {
                eProgressChanged(progress);
            }
        }

        public event NotifyLoadFinished__delegate eLoadFinished = null;

        /// <summary>
        /// Raised once per handle creation, after FillSignalData, with no arguments.
        /// </summary>
        private void NotifyLoadFinished()
        {
            if (eLoadFinished != null)
            {
                eLoadFinished();
            }
        }

        /// <summary>
        /// Colours a cell by its value when that value is a string. Label text in any column is
        /// matched exactly for "Cycles", "Value", "Real" and "Image". Labels with numbers, such as
        /// "Harmony 3" or "Channel 2", are caught by the prefix test instead. Non-string values,
        /// such as numbers in the Value column, keep their default look.
        /// </summary>
        private void signalTreeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.CellValue == null)
            {
                return;
            }
            if (!(e.CellValue is string))
            {
                return;
            }
            if ((string)e.CellValue == "Cycles")
            {
                e.Appearance.BackColor = Color.Yellow;
            }
            else if ((string)e.CellValue == "Value")
            {
                e.Appearance.BackColor = Color.Orange;
            }
            else if ((string)e.CellValue == "Real")
            {
                e.Appearance.BackColor = Color.Orange;
            }
            else if ((string)e.CellValue == "Image")
            {
                e.Appearance.BackColor = Color.Red;
            }
            else if (e.CellText.StartsWith("Harmony") || e.CellText.StartsWith("Channel"))
            {
                e.Appearance.BackColor = Color.LightBlue;
            }
        }

        private IContainer components = null;
        private TreeList signalTreeList;
        private DevExpress.XtraEditors.SimpleButton btnClose;
        /// <summary>
        /// Set only by the signal constructor; null when the form shows an event.
        /// </summary>
        private BinarySignal _Signal;
        /// <summary>
        /// Set only by the event constructor; it is tested only after every signal type check has
        /// failed.
        /// </summary>
        private EventBase _Event;

        /// <summary>
        /// Member names are turned into strings with ToString and used as column Name and
        /// FieldName, and also as keys in SetValue, so renaming a member changes how cells are
        /// looked up.
        /// </summary>
        private enum ColumnHeaders
        {
            PQZIPItems,
            Value,
            Translation
        }

        /// <summary>
        /// Callback signature for eProgressChanged; progress runs from 0 to 100 as a whole number.
        /// </summary>
        public delegate void NotifyProgressChanged__delegate(int progress);

        public delegate void NotifyLoadFinished__delegate();

        private delegate void FillSignalData__delegate();

        /// <summary>
        /// Matches UpdateValue__thread so Invoke can forward the node, the column and the value
        /// unchanged.
        /// </summary>
        private delegate void UpdateValue__delegate(TreeListNode node, ColumnHeaders columnName, object value);
    }
}
