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
    /// Tool window that lists one signal or event as a tree of labelled rows, filled once its
    /// handle exists, and reports fill progress to its caller.
    /// </summary>
    public class frmSignalData : Form
    {
        public frmSignalData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only one of _Signal and _Event is set per instance; columns must exist before the handle
        /// is created, because that starts the fill.
        /// </summary>
        public frmSignalData(BinarySignal signal)
            : this()
        {
            _Signal = signal;
            CreateColumns();
            HandleCreated += new EventHandler(frmSignalData_HandleCreated);
        }

        public frmSignalData(FENROBEX.Server.Common.Data.Event.EventBase ev)
            : this()
        {
            _Event = ev;
            CreateColumns();
            HandleCreated += new EventHandler(frmSignalData_HandleCreated);
        }

        /// <summary>
        /// base.OnLoad is not called, so the Load event is never raised for this form. Filling is
        /// driven by HandleCreated instead.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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

        private void CreateColumns()
        {
            // Starts from an empty column set; the node arrays below rely on this exact column
            // order.
            signalTreeList.Columns.Clear();
            TreeListColumn treeListColumn = signalTreeList.Columns.Add();
            treeListColumn.OptionsColumn.ReadOnly = true;
            treeListColumn.OptionsColumn.AllowEdit = false;
            treeListColumn.Name = ColumnHeaders.PQZIPItems.ToString();
            treeListColumn.Caption = "PQZIP Items";
            treeListColumn.FieldName = ColumnHeaders.PQZIPItems.ToString();
            treeListColumn.Visible = true;
            // VisibleIndex is taken after Add, giving 1 here and 3 and 4 below, so the visible
            // order follows the order the columns are created.
            treeListColumn.VisibleIndex = signalTreeList.Columns.Count;
            treeListColumn.OptionsColumn.AllowSize = true;
            treeListColumn.Width = 70;
            treeListColumn.OptionsColumn.AllowMove = false;
            treeListColumn.OptionsColumn.AllowSort = false;

            // Hidden column at position 1. AppendNode fills columns by position, so the second
            // element of every node array lands here and is never shown; Value and Translation
            // stay empty until UpdateValue sets them by field name. Adding or reordering columns
            // shifts where those array elements go.
            TreeListColumn treeListColumn3 = signalTreeList.Columns.Add();
            treeListColumn3.OptionsColumn.ReadOnly = true;
            treeListColumn3.OptionsColumn.AllowEdit = false;
            treeListColumn3.Name = "blank";
            treeListColumn3.Width = 5;
            treeListColumn3.Caption = "blank";
            treeListColumn3.FieldName = "blank";
            treeListColumn3.Visible = false;
            treeListColumn.OptionsColumn.AllowMove = false;

            TreeListColumn treeListColumn2 = signalTreeList.Columns.Add();
            treeListColumn2.OptionsColumn.ReadOnly = true;
            treeListColumn2.OptionsColumn.AllowEdit = false;
            treeListColumn2.Name = ColumnHeaders.Value.ToString();
            treeListColumn2.Caption = "Value";
            treeListColumn2.FieldName = ColumnHeaders.Value.ToString();
            treeListColumn2.Visible = true;
            treeListColumn2.VisibleIndex = signalTreeList.Columns.Count;
            treeListColumn2.OptionsColumn.AllowSize = true;
            treeListColumn2.Width = 70;
            treeListColumn2.OptionsColumn.AllowMove = false;
            treeListColumn2.OptionsColumn.AllowSort = false;


            TreeListColumn treeListColumn1 = signalTreeList.Columns.Add();
            treeListColumn1.OptionsColumn.ReadOnly = true;
            treeListColumn1.OptionsColumn.AllowEdit = false;
            treeListColumn1.Name = ColumnHeaders.Translation.ToString();
            treeListColumn1.Caption = "Translation";
            treeListColumn1.FieldName = ColumnHeaders.Translation.ToString();
            treeListColumn1.Visible = true;
            treeListColumn1.VisibleIndex = signalTreeList.Columns.Count;
            treeListColumn1.OptionsColumn.AllowSize = true;
            treeListColumn1.Width = 70;
            treeListColumn1.OptionsColumn.AllowMove = false;
            treeListColumn1.OptionsColumn.AllowSort = false;
        }

        /// <summary>
        /// Invoke blocks until the UI thread has applied the value, so rows are complete in order
        /// by the time the caller continues.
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
        /// The column is found by the enum member's name, which CreateColumns also uses as
        /// FieldName. Tag is overwritten by each call, so a Real or Image node ends up tagged with
        /// its converted float, not the raw word.
        /// </summary>
        private void UpdateValue__thread(TreeListNode node, ColumnHeaders columnName, object value)
        {
            node.SetValue(columnName.ToString(), value);
            node.Tag = value;
        }

        private void FillSignalData()
        {
            // Runs on the UI thread when called from HandleCreated; the Invoke path covers callers
            // on other threads.
            if (InvokeRequired)
            {
                Invoke(new FillSignalData__delegate(FillSignalData__thread));
            }
            else
            {
                FillSignalData__thread();
            }
        }

        private void FillSignalData__thread()
        {
            // Signal types are checked before events. With the event constructor _Signal is null,
            // so these tests fail and the event branches run. A signal of any other type adds no
            // rows.
            if (_Signal is BinaryCurrentVoltageSignal)
            {
                TreeListNode node = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinaryCurrentVoltageSignal signal = _Signal as BinaryCurrentVoltageSignal;

                TreeListNode node2 = signalTreeList.AppendNode(new object[] { "Compression", "Compression" }, node);
                UpdateValue(node2, ColumnHeaders.Value, signal.CompressionType);

                node2 = signalTreeList.AppendNode(new object[] { "Maximum Harmony", "Maximum Harmony" }, node);
                UpdateValue(node2, ColumnHeaders.Value, signal.MaxHarmonic);

                node2 = signalTreeList.AppendNode(new object[] { "Multiplier", "Multiplier" }, node);
                UpdateValue(node2, ColumnHeaders.Value, signal.Multiplier);

                node2 = signalTreeList.AppendNode(new object[] { "Nominal", "Nominal" }, node);
                UpdateValue(node2, ColumnHeaders.Value, signal.Nominal);

                node2 = signalTreeList.AppendNode(new object[] { "Number of Cycles", "Number of Cycles" }, node);
                UpdateValue(node2, ColumnHeaders.Value, _Signal.NumberOfCycles);

                node2 = signalTreeList.AppendNode(new object[] { "Phase", "Phase" }, node);
                UpdateValue(node2, ColumnHeaders.Value, signal.Phase);

                node2 = signalTreeList.AppendNode(new object[] { "Tolerance", "Tolerance" }, node);
                UpdateValue(node2, ColumnHeaders.Value, signal.Tolerance);

                if (signal.HarmonicsList.Length > 0)
                {
                    // Dictionary enumeration order is not defined as key order, so harmony nodes
                    // appear in whatever order the enumerator yields.
                    Dictionary<int, Harmonic>.Enumerator enumerator = signal.GetHarmonicEnumarator();
                    bool flag = true;
                    int num = 0;
                    int num2 = signal.Harmonics.Count;
                    // Percent per harmonic. For example, 4 harmonics give 25 and reports of 25,
                    // 50, 75, 100. With 3, the truncated sums can stop at 99, which the final
                    // report below covers.
                    double num3 = (1.0 / ((double)num2)) * 100.0;
                    double num4 = 0.0;
                    while (enumerator.MoveNext())
                    {
                        if (flag)
                        {
                            num = enumerator.Current.Value.Cycles;
                            flag = false;
                        }
                        TreeListNode node3 = signalTreeList.AppendNode(new object[] { "Harmony " + enumerator.Current.Key.ToString(), "Harmony" }, node);
                        // Data holds triples of cycles, real and image words. The two ++i plus the
                        // loop's i++ advance by three per pass, so the length must be a multiple
                        // of three to stay in range.
                        for (int i = 0; i < enumerator.Current.Value.Data.Length; i++)
                        {
                            node2 = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, node3);
                            UpdateValue(node2, ColumnHeaders.Value, enumerator.Current.Value.Data[i]);

                            node2 = signalTreeList.AppendNode(new object[] { "Real", "Real" }, node3);
                            UpdateValue(node2, ColumnHeaders.Value, enumerator.Current.Value.Data[++i]);
                            ushort value = enumerator.Current.Value.Data[i];
                            // Translation shows the converted float next to the raw word in Value.
                            float num7 = FENROBEXConverters.Convert511ToFloat(value);
                            UpdateValue(node2, ColumnHeaders.Translation, num7);

                            node2 = signalTreeList.AppendNode(new object[] { "Image", "Image" }, node3);
                            UpdateValue(node2, ColumnHeaders.Value, enumerator.Current.Value.Data[++i]);
                            value = enumerator.Current.Value.Data[i];
                            num7 = FENROBEXConverters.Convert511ToFloat(value);
                            UpdateValue(node2, ColumnHeaders.Translation, num7);
                        }
                        int num5 = 0;
                        if ((enumerator.Current.Key - 1) <= 0)
                        {
                            num5 = 1;
                        }
                        else
                        {
                            num5 = enumerator.Current.Key - (enumerator.Current.Key - 1) - 1;
                        }
                        while (num5 > 255)
                        {
                            node3 = signalTreeList.AppendNode(new object[] { "Harmony 255", "Harmony" }, node);
                            node2 = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, node3);
                            UpdateValue(node2, ColumnHeaders.Value, num);

                            node2 = signalTreeList.AppendNode(new object[] { "Real", "Real" }, node3);
                            UpdateValue(node2, ColumnHeaders.Value, 0);

                            node2 = signalTreeList.AppendNode(new object[] { "Image", "Image" }, node3);
                            UpdateValue(node2, ColumnHeaders.Value, 0);

                            num5 -= 255;
                        }
                        num4 += num3;
                        NotifyProgressChanged((int)num4);
                        // Pumps pending window messages between harmonics so the tree and any
                        // progress display repaint during a long fill.
                        Application.DoEvents();
                    }
                }
                node.Expanded = true;
            }
            else if (_Signal is BinaryFrequencySignal)
            {
                TreeListNode node4 = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinaryFrequencySignal binaryFrequencySignal = _Signal as BinaryFrequencySignal;

                TreeListNode node5 = signalTreeList.AppendNode(new object[] { "Nominal", "Nominal" }, node4);
                UpdateValue(node5, ColumnHeaders.Value, binaryFrequencySignal.Nominal);

                node5 = signalTreeList.AppendNode(new object[] { "Tolerance", "Tolerance" }, node4);
                UpdateValue(node5, ColumnHeaders.Value, binaryFrequencySignal.Tolerance);

                node5 = signalTreeList.AppendNode(new object[] { "Is 64Bit", "Is 64bit" }, node4);
                UpdateValue(node5, ColumnHeaders.Value, binaryFrequencySignal.IsValues64Bit);

                if ((binaryFrequencySignal.CycleVector != null) && (binaryFrequencySignal.CycleVector.Length > 0))
                {
                    int length = binaryFrequencySignal.CycleVector.Length;
                    double num10 = (1.0 / ((double)length)) * 100.0;
                    double num11 = 0.0;
                    TreeListNode node6 = signalTreeList.AppendNode(new object[] { "FrequencyValues", "Frequency Values" }, node4);
                    for (int j = 0; j < binaryFrequencySignal.CycleVector.Length; j++)
                    {
                        node5 = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, node6);
                        UpdateValue(node5, ColumnHeaders.Value, binaryFrequencySignal.CycleVector[j]);

                        node5 = signalTreeList.AppendNode(new object[] { "Value", "Value" }, node6);
                        // Values are scaled by Nominal. For example, 1.002 with a nominal of 50
                        // shows 50.1. Values must be at least as long as CycleVector.
                        double num13 = binaryFrequencySignal.Values[j] * binaryFrequencySignal.Nominal;
                        UpdateValue(node5, ColumnHeaders.Value, num13);

                        num11 += num10;
                        NotifyProgressChanged((int)num11);
                    }
                }
                else
                {
                    int num14 = binaryFrequencySignal.OriginalData.Length;
                    double num15 = (1.0 / ((double)num14)) * 100.0;
                    double num16 = 0.0;
                    TreeListNode node7 = signalTreeList.AppendNode(new object[] { "FrequencyValues", "Frequency Values" }, node4);
                    // OriginalData alternates cycle and value entries. Each pass reads two, one
                    // through k++ and one through the loop's own increment.
                    for (int k = 0; k < binaryFrequencySignal.OriginalData.Length; k++)
                    {
                        node5 = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, node7);
                        UpdateValue(node5, ColumnHeaders.Value, binaryFrequencySignal.OriginalData[k++]);

                        node5 = signalTreeList.AppendNode(new object[] { "Value", "Value" }, node7);
                        UpdateValue(node5, ColumnHeaders.Value, binaryFrequencySignal.OriginalData[k]);

                        num16 += num15;
                        NotifyProgressChanged((int)num16);
                    }
                }
                node4.Expanded = true;
            }
            else if (_Signal is BinaryIODigitalSignal)
            {
                TreeListNode node8 = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinaryIODigitalSignal binaryIODigitalSignal = _Signal as BinaryIODigitalSignal;

                TreeListNode node9 = signalTreeList.AppendNode(new object[] { "Paramater", "Paramater" }, node8);
                UpdateValue(node9, ColumnHeaders.Value, binaryIODigitalSignal.Paramater);

                node9 = signalTreeList.AppendNode(new object[] { "SignalType", "SignalType" }, node8);
                UpdateValue(node9, ColumnHeaders.Value, binaryIODigitalSignal.SignalType);

                node9 = signalTreeList.AppendNode(new object[] { "Number of Cycles", "Number of Cycles" }, node8);
                UpdateValue(node9, ColumnHeaders.Value, binaryIODigitalSignal.NumberOfCycles);

                node9 = signalTreeList.AppendNode(new object[] { "Number of Channels", "NumberOfChannels" }, node8);
                UpdateValue(node9, ColumnHeaders.Value, (binaryIODigitalSignal.Channels != null) ? binaryIODigitalSignal.Channels.Count : 0);

                if ((binaryIODigitalSignal.Channels != null) && (binaryIODigitalSignal.Channels.Count > 0))
                {
                    int num17 = binaryIODigitalSignal.Channels.Count;
                    double num18 = (1.0 / ((double)num17)) * 100.0;
                    double num19 = 0.0;
                    TreeListNode node10 = signalTreeList.AppendNode(new object[] { "DigitalValues", "Digital Values" }, node8);
                    List<int> list = binaryIODigitalSignal.Channels.ToList<int>();
                    for (int m = 0; m < list.Count; m++)
                    {
                        BinaryIODigitalSignal.BinaryIODigitalChannel channel = binaryIODigitalSignal.GetChannel(list[m]);
                        // Channel keys are shown one-based here, so key 0 appears as "Channel 1",
                        // and in the set's own order.
                        TreeListNode node11 = signalTreeList.AppendNode(new object[] { "Channel " + (list[m] + 1).ToString(), "Channel" }, node10);
                        for (int n = 0; n < channel.Data.Length; n++)
                        {
                            // Reads (cycles, value) pairs. An odd trailing entry is dropped: with
                            // length 5, indexes 0 to 3 are shown and index 4 is skipped.
                            if ((n + 1) == channel.Data.Length)
                            {
                                break;
                            }
                            node9 = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, node11);
                            UpdateValue(node9, ColumnHeaders.Value, channel.Data[n++]);

                            node9 = signalTreeList.AppendNode(new object[] { "Value", "Value" }, node11);
                            UpdateValue(node9, ColumnHeaders.Value, channel.Data[n]);
                        }
                    }
                    num19 += num18;
                    NotifyProgressChanged((int)num19);
                }
                node8.Expanded = true;
            }
            else if (_Signal is BinarySimpleParameterSignal)
            {
                TreeListNode node12 = signalTreeList.AppendNode(new object[] { "Signal", "Signal" }, null);
                BinarySimpleParameterSignal binarySimpleParameterSignal = _Signal as BinarySimpleParameterSignal;

                TreeListNode node13 = signalTreeList.AppendNode(new object[] { "Paramater", "Paramater" }, node12);
                UpdateValue(node13, ColumnHeaders.Value, binarySimpleParameterSignal.Paramater);

                node13 = signalTreeList.AppendNode(new object[] { "SignalType", "SignalType" }, node12);
                UpdateValue(node13, ColumnHeaders.Value, binarySimpleParameterSignal.SignalType);

                node13 = signalTreeList.AppendNode(new object[] { "Number of Cycles", "Number of Cycles" }, node12);
                UpdateValue(node13, ColumnHeaders.Value, binarySimpleParameterSignal.NumberOfCycles);

                node13 = signalTreeList.AppendNode(new object[] { "Number of Channels", "NumberOfChannels" }, node12);
                UpdateValue(node13, ColumnHeaders.Value, (binarySimpleParameterSignal.Channels != null) ? binarySimpleParameterSignal.Channels.Count : 0);

                if ((binarySimpleParameterSignal.Channels != null) && (binarySimpleParameterSignal.Channels.Count > 0))
                {
                    int num22 = binarySimpleParameterSignal.Channels.Count;
                    double num23 = (1.0 / ((double)num22)) * 100.0;
                    double num24 = 0.0;
                    TreeListNode node14 = signalTreeList.AppendNode(new object[] { "AnalogValues", "Analog Values" }, node12);
                    List<int> list2 = binarySimpleParameterSignal.Channels.ToList<int>();
                    // Channels are listed in ascending key order and labelled with the key as-is,
                    // unlike the digital branch.
                    list2.Sort();
                    for (int num25 = 0; num25 < list2.Count; num25++)
                    {
                        TreeListNode node15 = signalTreeList.AppendNode(new object[] { "Channel " + list2[num25].ToString(), "Channel" }, node14);

                        TreeListNode node16 = signalTreeList.AppendNode(new object[] { "Parameter Type", "ParameterType" }, node15);
                        UpdateValue(node16, ColumnHeaders.Value, binarySimpleParameterSignal[list2[num25]].ParameterType);

                        ushort[] cycles = binarySimpleParameterSignal[list2[num25]].Cycles;
                        double[] values = binarySimpleParameterSignal[list2[num25]].Values;
                        // cycles and values are parallel arrays; values must be at least as long
                        // as cycles.
                        for (int num26 = 0; num26 < cycles.Length; num26++)
                        {
                            node13 = signalTreeList.AppendNode(new object[] { "Cycles", "Cycles" }, node15);
                            UpdateValue(node13, ColumnHeaders.Value, cycles[num26]);

                            node13 = signalTreeList.AppendNode(new object[] { "Value", "Value" }, node15);
                            UpdateValue(node13, ColumnHeaders.Value, values[num26]);
                        }
                    }
                    num24 += num23;
                    NotifyProgressChanged((int)num24);
                }
                node12.Expanded = true;
            }
            else if (_Event is SystemEvent)
            {
                TreeListNode node17 = signalTreeList.AppendNode(new object[] { "Event", "Event" }, null);
                SystemEvent event2 = _Event as SystemEvent;

                TreeListNode node18 = signalTreeList.AppendNode(new object[] { "Code", "Code" }, node17);
                UpdateValue(node18, ColumnHeaders.Value, event2.Code);

                node18 = signalTreeList.AppendNode(new object[] { "ID", "ID" }, node17);
                UpdateValue(node18, ColumnHeaders.Value, event2.ID);

                node18 = signalTreeList.AppendNode(new object[] { "Severity", "Severity" }, node17);
                UpdateValue(node18, ColumnHeaders.Value, event2.Severity);

                node18 = signalTreeList.AppendNode(new object[] { "Start Time", "StartTime" }, node17);
                UpdateValue(node18, ColumnHeaders.Value, event2.StartTime);

                node18 = signalTreeList.AppendNode(new object[] { "End Time", "EndTime" }, node17);
                UpdateValue(node18, ColumnHeaders.Value, event2.EndTime);

                node18 = signalTreeList.AppendNode(new object[] { "Duration", "Duration" }, node17);
                UpdateValue(node18, ColumnHeaders.Value, event2.Duration);

                node18 = signalTreeList.AppendNode(new object[] { "Device MAC Address", "DeviceMACAddress" }, node17);
                UpdateValue(node18, ColumnHeaders.Value, event2.DeviceMACAdress);

                node17.Expanded = true;
            }
            else if (_Event is PQEvent)
            {
                TreeListNode node19 = signalTreeList.AppendNode(new object[] { "Event", "Event" }, null);
                PQEvent event3 = _Event as PQEvent;
                TreeListNode node20 = signalTreeList.AppendNode(new object[] { "Code", "Code" }, node19);
                UpdateValue(node20, ColumnHeaders.Value, event3.Code);

                node20 = signalTreeList.AppendNode(new object[] { "Severity", "Severity" }, node19);
                UpdateValue(node20, ColumnHeaders.Value, event3.Severity);

                node20 = signalTreeList.AppendNode(new object[] { "Start Time", "StartTime" }, node19);
                UpdateValue(node20, ColumnHeaders.Value, event3.StartTime);

                node20 = signalTreeList.AppendNode(new object[] { "End Time", "EndTime" }, node19);
                UpdateValue(node20, ColumnHeaders.Value, event3.EndTime);

                node20 = signalTreeList.AppendNode(new object[] { "Duration", "Duration" }, node19);
                UpdateValue(node20, ColumnHeaders.Value, event3.Duration);

                node20 = signalTreeList.AppendNode(new object[] { "Device MAC Address", "DeviceMACAddress" }, node19);
                UpdateValue(node20, ColumnHeaders.Value, event3.DeviceMACAdress);

                node19.Expanded = true;
            }
            // Always reports completion, including when no branch matched or the truncated running
            // sums stopped short of 100.
            NotifyProgressChanged(100);
        }

        /// <summary>
        /// Filling starts when the window handle is created. The progress and load-finished events
        /// are raised inside this handler, so the caller must subscribe before the form is shown or
        /// it misses them.
        /// </summary>
        private void frmSignalData_HandleCreated(object sender, EventArgs e)
        {
            FillSignalData();
            // FillSignalData has finished by this point, because Invoke is synchronous and the
            // direct path runs inline.
            NotifyLoadFinished();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Raised on the UI thread during the fill, with values from 0 to 100 that do not always
        /// rise evenly. Handlers run before the next row is added.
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

        private void NotifyLoadFinished()
        {
            if (eLoadFinished != null)
            {
                eLoadFinished();
            }
        }

        /// <summary>
        /// Colours label cells by their text. Value-column cells hold numbers, enums or dates and
        /// return early, so only matching labels are coloured.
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
        private BinarySignal _Signal;
        private EventBase _Event;

        /// <summary>
        /// Member names double as column Name and FieldName; renaming one changes both, because
        /// they are linked only through ToString.
        /// </summary>
        private enum ColumnHeaders
        {
            PQZIPItems,
            Value,
            Translation
        }

        public delegate void NotifyProgressChanged__delegate(int progress);

        public delegate void NotifyLoadFinished__delegate();

        private delegate void FillSignalData__delegate();

        private delegate void UpdateValue__delegate(TreeListNode node, ColumnHeaders columnName, object value);
    }
}
