using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Node.Common.Data;
using FENROBEX.PQZIP;
using FENROBEX.PQZIP.Records;
using FENROBEX.PQZIP.Viewer;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using Xunit;

namespace FENROBEX.PQZIPViewer.Tests
{
    /// <summary>
    /// The viewer's jobs on PQZIP files written here with FENROBEX.PQZIP's writer; the windows run on
    /// one UI thread, where a timer answers the message boxes and dialogs they open.
    /// </summary>
    public class PQZIPViewerTests
    {
        static readonly DateTime March = new DateTime(2021, 3, 4, 10, 0, 0);

        [Fact]
        public void ScanListsThePQZIPFilesOfAFolderAndSkipsTheFileThatIsNotOne()
        {
            string folder = WriteFolder();
            OnUiThread(seen =>
            {
                using (frmMain main = new frmMain(folder))
                {
                    Dictionary<string, string> errors = null;
                    main.Show();
                    Find<ucPQZIPFilesScan>(main).ePQZIPFilesAnalysisComplete += (files, errs) => errors = errs;
                    Wait(() => errors != null);

                    DataTable listed = (DataTable)Find<GridControl>(main).DataSource;
                    Assert.Equal(new[] { "Feeder7_April.PQZip Binaries,Events", "Feeder7_March.PQZip Binaries,Events" },
                        listed.Rows.Cast<DataRow>().Select(r => r["Filename"] + " " + r["AvailableRecordTypes"]).OrderBy(s => s));
                    Assert.Equal("Incorrect file format... Skipped file.", errors[Path.Combine(folder, "Notes.PQZip")]);
                    // The list's columns are fitted to their texts.
                    GridControl grid = Find<GridControl>(main);
                    Assert.True(((DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView).Columns["Filename"].Width >= TextRenderer.MeasureText("Feeder7_March.PQZip", grid.Font).Width);
                }
            });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheTreeShowsTheRecordsOfTheOpenedFile()
        {
            string folder = WriteFolder();
            string headerOnly = Path.Combine(folder, "HeaderOnly.PQZip");
            using (PQZIPStreamWriter writer = new PQZIPStreamWriter(new FileStream(headerOnly, FileMode.Create)))
            {
                writer.WriteHeader();
                writer.GlobalStartTime = writer.GlobalEndTime = March.Ticks;
            }
            OnUiThread(seen =>
            {
                using (frmMain main = new frmMain())
                {
                    main.Show();
                    TreeList tree = Open(main, Path.Combine(folder, "Feeder7_March.PQZip"));
                    Assert.Equal(new[] { "FileHeader", "InfoRecord", "BinaryRecord", "BinaryRecord", "BinaryRecord", "SystemEvent", "PQEvent", "InfoRecord" },
                        tree.Nodes[0].Nodes.Select(n => n.GetValue("PQZIP Items")));
                    Assert.Contains("Site Name=North substation", Rows(tree.Nodes[0].Nodes[1]));
                    Assert.Contains("Severity=3", Rows(tree.Nodes[0].Nodes[6]));

                    // A file that ends after its header has no info record: the package's missing one shows as an error.
                    tree = Open(main, headerOnly);
                    Assert.Equal(new[] { "FileHeader", "Error" }, tree.Nodes[0].Nodes.Select(n => n.GetValue("PQZIP Items")));
                }
            });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DoubleClickingASignalShowsItsData()
        {
            string folder = WriteFolder();
            OnUiThread(seen =>
            {
                using (frmMain main = new frmMain())
                {
                    main.Show();
                    TreeList tree = Open(main, Path.Combine(folder, "Feeder7_March.PQZip"));
                    TreeListNode data = All(tree.Nodes[0]).First(n => n.Tag is BinaryFrequencySignal);
                    for (TreeListNode n = data.ParentNode; n != null; n = n.ParentNode)
                        n.Expanded = true;
                    DataGridViewRow row = tree.Rows.Cast<DataGridViewRow>().First(r => r.Tag == data);
                    tree.FirstDisplayedScrollingRowIndex = row.Index;
                    Application.DoEvents();
                    System.Drawing.Rectangle cell = tree.GetCellDisplayRectangle(0, row.Index, false);
                    typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 2, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0) });

                    Assert.Equal("Signal Data: Signal= Nominal=50 Tolerance=NaN Is 64Bit=True FrequencyValues= Cycles=20 Value=2501 Cycles=30 Value=2498.5", seen.Single());
                }
            });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FindDuplicatesMarksTheBinaryRecordThatStartsWithTheOneBefore()
        {
            string folder = WriteFolder();
            OnUiThread(seen =>
            {
                using (frmMain main = new frmMain())
                {
                    main.Show();
                    TreeList tree = Open(main, Path.Combine(folder, "Feeder7_March.PQZip"));
                    Button find = (Button)main.Controls.Find("cmdFindDuplicates", true)[0];
                    Wait(() => find.Enabled);
                    find.PerformClick();
                    Wait(() => seen.Count == 2);

                    Assert.Equal(new[] { "This operation might take a long time depending on the size of the file. Do you want to continue?",
                        "Duplicate Binary Records search complete." + Environment.NewLine + "Found 1 duplicate records." }, seen);
                    Assert.Equal(new[] { "BinaryRecord", "BinaryRecord_dup", "BinaryRecord_dup" },
                        tree.Nodes[0].Nodes.Select(n => (string)n.GetValue("PQZIP Items")).Where(s => s.StartsWith("Binary")));
                }
            });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SaveWritesTheFileBytesAsText()
        {
            string folder = WriteFolder();
            string notes = Path.Combine(folder, "Notes.PQZip"), text = notes + ".Exported";
            OnUiThread(seen =>
            {
                using (frmMain main = new frmMain())
                {
                    main.Show();
                    Find<ucPQZIPFileData>(main).ExportToFile(notes, text);
                    Assert.Equal("Export complete.", seen.Last());
                }
            });
            Assert.Equal(string.Concat(File.ReadAllBytes(notes).Select(b => b + ",")), File.ReadAllText(text));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Two PQZIP files of three binary records (the March one's last two start at the same
        /// second), a system and a PQ event each, and a text file named like a PQZIP file.
        /// </summary>
        static string WriteFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "PQZIPViewer_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (DateTime start in new[] { March, March.AddMonths(1) })
            {
                InfoRecord info = new InfoRecord(new InfoRecord.InfoArgs { SiteName = "North substation", ConnectionPoint = "Feeder 7", AnalyzerProductName = "G4500",
                    AnalyzerHWVersion = "1.2", AnalyzerSWVersion = "4.5.6", AnalyzerDeviceSerialNumber = "00-11-22-33", UserName = "operator",
                    CompanyName = "Utility", Topology = NetworkTopology.Wye, NetworkNominal = 230 });
                info.DescriptorTypes = new List<BinaryParameter> { BinaryParameter.Frequency };
                string file = Path.Combine(folder, start == March ? "Feeder7_March.PQZip" : "Feeder7_April.PQZip");
                using (PQZIPStreamWriter writer = new PQZIPStreamWriter(new FileStream(file, FileMode.Create)))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        DateTime t = start.AddSeconds(start == March && i == 2 ? 1 : i);
                        DataRecord data = new DataRecord(t.Ticks, t.AddSeconds(1).Ticks, info);
                        data.AddBinarySignal(BinaryParameter.Frequency, new BinaryFrequencySignal(new[] { 50.02 + i, 49.97 }, new ushort[] { 20, 30 }));
                        writer.Write(data);
                    }
                    writer.Write(new SystemEventRecord(EventCode.G4K_STARTUP) { StartTime = start.Ticks, EndTime = start.Ticks, AditionalBinaryData = new byte[] { 1, 2, 3, 4 } });
                    writer.Write(new PQEventRecord(EventCode.G4K_PQ_VOLT_DIP) { StartTime = start.AddMinutes(5).Ticks, EndTime = start.AddMinutes(5).AddSeconds(2).Ticks,
                        Severity = 3, Value = 182.5f, Deviation = 20f, Phase = 2 });
                }
            }
            File.WriteAllText(Path.Combine(folder, "Notes.PQZip"), "These are meeting notes, not a PQZIP recording.\n");
            return folder;
        }

        /// <summary>Loads a file as the selector's link does and waits until its tree is built.</summary>
        static TreeList Open(frmMain main, string file)
        {
            ucPQZIPFileData fileData = Find<ucPQZIPFileData>(main);
            bool loaded = false;
            ucPQZIPFileData.NotifyLoadingFinished__delegate done = c => loaded = true;
            fileData.eNotifyLoadingFinished += done;
            fileData.LoadData(file, false);
            Wait(() => loaded);
            fileData.eNotifyLoadingFinished -= done;
            return Find<TreeList>(fileData);
        }

        static IEnumerable<TreeListNode> All(TreeListNode node)
        {
            return node.Nodes.SelectMany(n => new[] { n }.Concat(All(n)));
        }

        static IEnumerable<string> Rows(TreeListNode node)
        {
            return All(node).Select(n => n.GetValue(0) + "=" + n.GetValue("Value"));
        }

        static T Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        static void Wait(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>
        /// Runs a test on the one thread that holds the Windows Forms message loop (Mono posts every
        /// BackgroundWorker completion to the thread that first made a synchronization context).
        /// Message boxes are answered Yes (else OK) and their texts collected; the duplicate search's
        /// selection is started as it stands; a signal data window is read into one line and closed.
        /// </summary>
        static void OnUiThread(Action<List<string>> test)
        {
            Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            UiWork.Add(() =>
            {
                List<string> seen = new List<string>();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            seen.Add((string)text.GetValue(form));
                            Button[] buttons = form.Controls.OfType<Button>().ToArray();
                            (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? buttons.First()).PerformClick();
                        }
                        else if (form is frmFindDuplicateRecordsSelection)
                            ((Button)form.Controls.Find("cmdFindDuplicates", true)[0]).PerformClick();
                        else if (form is frmSignalData)
                        {
                            seen.Add(form.Text + ": " + string.Join(" ", Find<TreeList>(form).Nodes.SelectMany(n => new[] { n }.Concat(All(n)))
                                .Select(n => n.GetValue(0) + "=" + n.GetValue("Value"))));
                            form.Close();
                        }
                    }
                };
                timer.Start();
                try { test(seen); }
                catch (Exception ex) { failure = ex; }
                finally { timer.Dispose(); done.Set(); }
            });
            done.WaitOne();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        static readonly BlockingCollection<Action> UiWork = StartUiThread();

        static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }
    }
}
