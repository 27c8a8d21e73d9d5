/*
 * Builds a DevExpress print report for one maintenance run from a per-component result dictionary
 * and a ReportInfo. The constructor stores both inputs, sets the side margins and the printable
 * width, and may place a header image in the top margin. It then fills the task-information
 * labels, registers the shared styles, and appends up to four result tables to the Detail band.
 * Each table builder starts with a page break and a title, adds a header row and one row per
 * dictionary value, and returns the Y position below the table, which the next builder takes as
 * its starting point. _pageWidth, _reportData, _reportInfo and the Detail band's control list are
 * the shared state.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonTask;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
{
	/// <summary>
	/// Printable report of one maintenance run. The task details come first, then up to four result
	/// tables (firmware upgrade, configuration update, certificate, CA certificate). Each table is
	/// built only when its file name in ReportInfo is non-empty.
	/// </summary>
	public class UnitMaintenanceXtraReport : XtraReport
	{
		#region Fields

		/// <summary>
		/// The path is relative to the folder of the assembly that holds UnitMaintenanceTask.
		/// </summary>
		private const string IMAGES_FOLDER_NAME = @"Images\Header";
		/// <summary>
		/// InitMargins writes this value to both Margins.Left and Margins.Right, replacing the
		/// designer values of 100 and 49, and subtracts both from PageWidth to get _pageWidth.
		/// </summary>
		private const int SIDE_MARGIN = 40;
		/// <summary>
		/// Used only as the TopMargin band height when no header image is found. With an image, the
		/// band height comes from the picture instead.
		/// </summary>
		private const int TOP_MARGIN = 40;

		/// <summary>
		/// Set once in InitMargins. The task-info title, the header picture, the section titles and
		/// every table are sized to this width, so it must be computed before any of them is built.
		/// </summary>
		protected int _pageWidth;

		/// <summary>
		/// Only the Values are read, once per table, so every table lists the same components in
		/// the same enumeration order. The Guid keys are not used in this class.
		/// </summary>
		private Dictionary<Guid, UpgradeAndUpdateReportObject> _reportData;
		/// <summary>
		/// Read by AddTaskInfo for label text and by the constructor to decide which tables to
		/// build, so it must be assigned before either runs.
		/// </summary>
		private ReportInfo _reportInfo;

		/// <summary>
		/// InitializeComponent never assigns this container, so the null check in Dispose skips it
		/// here.
		/// </summary>
		private IContainer components = null;
		private DevExpress.XtraReports.UI.DetailBand Detail;
		private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
		private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
		private DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
		private XRLabel xrLabelTaskInfoTitle;
		private XRLabel xrReportTaskNameValue;
		private XRLabel xrReportTaskVersionValue;
		private XRLabel xrUnitTypeValue;
		private XRLabel xrReportRunTimeValue;
		private XRLabel xrTaskRunTimeTitle;
		private XRLabel xrUnitTypeTitle;
		private XRLabel xrTaskVersionTitle;
		private XRLabel xrTaskNameTitle;
		private XRLabel xrUpdateFileNameTitle;
		private XRLabel xrUpdateFileNameValue;
		private XRLabel xrUpgradeFileNameValue;
		private XRLabel xrUpgradeFileNameTitle;
		private XRLabel xrCertificateFileNameValue;
		private XRLabel xrCertificateFileNameTitle;
		private XRLabel xrCaFileNameValue;
		private XRLabel xrCaFileNameTitle;
		#endregion

		/// <summary>
		/// reportData is keyed by Guid, and each value supplies one row in every table that is
		/// built. reportInfo decides which tables appear and fills the task-information labels.
		/// </summary>
		public UnitMaintenanceXtraReport(Dictionary<Guid, UpgradeAndUpdateReportObject> reportData, ReportInfo reportInfo)
		{
			// Creates the bands and all seventeen task-info labels. Every later step uses these
			// fields, and they would be null if this call were moved below them.
			InitializeComponent();

			// The catch block only rethrows with a bare throw, which keeps the original stack
			// trace, so any exception reaches the caller exactly as if there were no try.
			try
			{
				// Both arguments go into fields before any builder runs, because the builders read
				// the fields rather than taking the data as parameters.
				_reportData = reportData;
				_reportInfo = reportInfo;

				// This must run before AddHeaderPicture and the table builders, because they size
				// their controls from _pageWidth, which is set here.
				InitMargins();

				// Also reads _pageWidth, to stretch the picture across the printable width.
				AddHeaderPicture();

				// This needs _reportInfo assigned above. A null ReportInfo throws here and skips
				// the rest of the constructor.
				AddTaskInfo();

				// The table builders look up their header and row styles directly in
				// CustomStyles.ControlStyleContainer. This call adds the same style objects to
				// this report's StyleSheet.
				AddStyles();

				// This is the Y offset in the Detail band where the first table starts. 120 equals
				// the ReportHeader band height set in InitializeComponent, and each of the eight
				// labels is about 23 high. That gives roughly 120 + 8 * 23 = 304.
				var posY = 120 + xrLabelTaskInfoTitle.HeightF +
							xrTaskNameTitle.HeightF +
							xrTaskVersionTitle.HeightF +
							xrTaskRunTimeTitle.HeightF +
							xrUnitTypeTitle.HeightF +
							xrUpgradeFileNameTitle.HeightF +
							xrCertificateFileNameTitle.HeightF +
							xrCaFileNameTitle.HeightF;

				// The tables are chained through posY in this fixed order: upgrade, update,
				// certificate, CA. Each call returns the bottom of what it added, so reordering
				// these blocks reorders the tables on the page.
				if (!string.IsNullOrEmpty(_reportInfo.UpgradeFileName))
				{
					// Each builder receives the running posY and returns the new bottom. For
					// example, starting at 304, a page break, a 23-high title and the table are
					// stacked, and their total height is added to give the next start.
					posY = CreateUpgradeFirmwareTable(posY);
				}

				if (!string.IsNullOrEmpty(_reportInfo.UpdateFileName))
				{
					// Reached only when an update file name was given. Its page break then lands
					// directly below the upgrade table when that table exists, or at the initial
					// offset when it does not.
					posY = CreateUpdateConfigurationsTable(posY);
				}

				if (!string.IsNullOrEmpty(_reportInfo.CertificateFileName))
				{
					posY = CreateCertificateTable(posY);
				}

				if (!string.IsNullOrEmpty(_reportInfo.CAFileName))
				{
					posY = CreateCATable(posY);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Registers every shared style in the report's StyleSheet, so the header and row styles
		/// assigned to table rows below belong to this report.
		/// </summary>
		private void AddStyles()
		{
			// Every value in the shared container is added, in the container's enumeration order.
			// Nothing here filters by StyleTypeEnum key.
			foreach (var xrStyle in CustomStyles.ControlStyleContainer.Values)
			{
				this.StyleSheet.Add(xrStyle);
			}
		}

		/// <summary>
		/// Sets only the left and right margins. The designer's top and bottom margin values stay
		/// as set in InitializeComponent.
		/// </summary>
		private void InitMargins()
		{
			// The same constant goes on both sides, so content is horizontally centred within
			// PageWidth.
			this.Margins.Left = SIDE_MARGIN;
			this.Margins.Right = SIDE_MARGIN;

			// This is the printable width between the side margins. For example, a PageWidth of
			// 850 gives 850 - (40 + 40) = 770.
			_pageWidth = this.PageWidth - (this.Margins.Left + this.Margins.Right);

			// Replaces the designer width of about 701 so that the task-info banner matches the
			// tables below it. The designer height of 23 is kept.
			xrLabelTaskInfoTitle.SizeF = new SizeF(_pageWidth, 23);
		}

		private void AddTaskInfo()
		{
			// Each title gets translated text, with an English default when no translation exists.
			// This overwrites the designer text, so "Unit Type:" and "Run Time:" from the designer
			// are replaced by these defaults or their translations. xrLabelTaskInfoTitle is not
			// set here and keeps its designer text.
			xrTaskNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_TaskName_Title", "Task Name:");
			xrTaskVersionTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_TaskVersion_Title", "Task Version:");
			xrUnitTypeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_UnitType_Title", "UnitType:");
			xrUpdateFileNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_UpdateFileName_Title", "Update File Name:");
			xrUpgradeFileNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_UpgradeFileName_Title", "Upgrade File Name:");
			xrCertificateFileNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_CertificateFileName_Title", "Certificate File Name:");
			xrCaFileNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_CaFileName_Title", "CA Certificate File Name:");
			xrTaskRunTimeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_TaskRunTime_Title", "Task Run Time:");
			// Values are copied from ReportInfo as they are, with no formatting. RunDate is
			// assigned straight to Text, so it arrives already as a string.
			xrReportTaskNameValue.Text = _reportInfo.TaskName;
			xrReportTaskVersionValue.Text = _reportInfo.TaskVersion;
			xrUnitTypeValue.Text = _reportInfo.UnitType;
			xrUpdateFileNameValue.Text = _reportInfo.UpdateFileName;
			xrUpgradeFileNameValue.Text = _reportInfo.UpgradeFileName;
			xrCertificateFileNameValue.Text = _reportInfo.CertificateFileName;
			xrCaFileNameValue.Text = _reportInfo.CAFileName;
			xrReportRunTimeValue.Text = _reportInfo.RunDate;

			// Each file-name title and value pair is dropped when its file name is null or empty.
			// The remaining labels keep their designer positions, so a removed pair leaves its row
			// blank rather than closing the gap.
			if (string.IsNullOrEmpty(_reportInfo.UpdateFileName))
			{
				// The label objects are only taken out of Detail's control list, so their HeightF
				// is unchanged. The constructor's posY sum therefore still counts them, and the
				// first table's start does not move when pairs are removed.
				Detail.Controls.Remove(xrUpdateFileNameValue);
				Detail.Controls.Remove(xrUpdateFileNameTitle);
			}

			if (string.IsNullOrEmpty(_reportInfo.UpgradeFileName))
			{
				Detail.Controls.Remove(xrUpgradeFileNameValue);
				Detail.Controls.Remove(xrUpgradeFileNameTitle);
			}

			if (string.IsNullOrEmpty(_reportInfo.CertificateFileName))
			{
				Detail.Controls.Remove(xrCertificateFileNameValue);
				Detail.Controls.Remove(xrCertificateFileNameTitle);
			}

			if (string.IsNullOrEmpty(_reportInfo.CAFileName))
			{
				Detail.Controls.Remove(xrCaFileNameValue);
				Detail.Controls.Remove(xrCaFileNameTitle);
			}
		}

		private void AddHeaderPicture()
		{
			// Stays empty when the folder is missing or holds no files, and that selects the
			// no-image branch below.
			string imagePath = string.Empty;

			// The folder is resolved next to the assembly that holds UnitMaintenanceTask. Its
			// CodeBase is a URI, so it goes through Uri.LocalPath to get a file system path.
			var startPath = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(UnitMaintenanceTask)).CodeBase).LocalPath);
			// IMAGES_FOLDER_NAME is a relative path with a backslash, so it resolves to the
			// Images\Header subfolder under the assembly folder.
			var path = Path.Combine(startPath, IMAGES_FOLDER_NAME);

			// A missing folder raises no error here and simply leads to the no-image branch.
			if (Directory.Exists(path))
			{
				// With no search pattern, every file directly in the folder is returned, and
				// subfolders are not searched.
				var pics = Directory.GetFiles(path);

				if (pics != null && pics.Length != 0)
				{
					// Only one file is used: the first entry returned for the folder, whatever its
					// type. Directory.GetFiles does not guarantee any particular order.
					imagePath = pics.First();
				}
			}

			// The top margin is set to TOP_MARGIN only when no image was found. When an image
			// exists, the top margin is made tall enough to hold the picture.
			if (string.IsNullOrEmpty(imagePath))
			{
				// The return skips picture creation, so TopMargin holds no controls in this case.
				TopMargin.HeightF = TOP_MARGIN;
				return;
			}

			var xrPicture = CreateXRPictureBox(imagePath);

			// The band is sized to reach the picture's bottom edge. With the picture at Y 4 and
			// 120 high, this gives 4 + 120 = 124.
			TopMargin.HeightF = xrPicture.TopF + xrPicture.HeightF;
			TopMargin.Controls.Add(xrPicture);
		}

		private XRPictureBox CreateXRPictureBox(string imageURL)
		{
			// Sized from _pageWidth, so InitMargins must already have run.
			var picture = new XRPictureBox();
			// The picture is given the file path, not loaded image data.
			picture.ImageUrl = imageURL;
			// Four units below the top of the TopMargin band. That offset is part of the band
			// height computed by the caller.
			picture.LocationF = new PointF(0, 4);
			// The picture is stretched to the full printable width at a fixed height of 120, so
			// the image's aspect ratio is not kept.
			picture.SizeF = new SizeF(_pageWidth, 120);
			picture.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;

			return picture;
		}

		/// <summary>
		/// Places a page break at posY so that the next title and table start on a new page.
		/// Returns the position just below the break.
		/// </summary>
		private float CreatePageBreaker(float posY)
		{
			// Each table builder calls this first, so every table, including the first one, starts
			// on a new page after the task information.
			var pageBreaker = new XRPageBreak();
			pageBreaker.LocationF = new PointF(0, posY);

			Detail.Controls.Add(pageBreaker);

			// The break's own height is added, so the title that follows is placed just below it.
			return posY + pageBreaker.HeightF;
		}

		/// <summary>
		/// Generic blue-on-gray section title at full page width. StylePriority flags are false so
		/// these explicit settings override any stylesheet style.
		/// </summary>
		private float CreateLabelTitle(string titleName, string titleText, float posY)
		{
			// Used by the certificate and CA tables. The update and upgrade tables use their own
			// title methods, which produce the same look with fixed names and translation keys.
			var xrLabel = new XRLabel
			{
				BackColor = Color.LightGray,
				Font = new Font("Times New Roman", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
				ForeColor = Color.Blue,
				LocationFloat = new DevExpress.Utils.PointFloat(0F, posY),
				Name = titleName,
				Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F),
				StylePriority =
				{
					UseBackColor = false,
					UseFont = false,
					UseForeColor = false,
					UseTextAlignment = false
				},
				Text = titleText,
				TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
				SizeF = new SizeF(_pageWidth, 23)
			};

			// Adding the label to Detail is what places it on the page. The returned value only
			// tells the caller where to continue.
			Detail.Controls.Add(xrLabel);

			// For example, a title placed at 304 with height 23 returns 327, where the table's
			// header row starts.
			return posY + xrLabel.HeightF;
		}

		/// <summary>
		/// Same appearance as CreateLabelTitle, but with the name "xrLabelUpdateTitle" and a fixed
		/// translation key for the configuration-update section.
		/// </summary>
		private float CreateLabelUpdateTitle(float posY)
		{
			var xrLabelUpdateTitle = new XRLabel
			{
				BackColor = Color.LightGray,
				Font = new Font("Times New Roman", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
				ForeColor = Color.Blue,
				LocationFloat = new DevExpress.Utils.PointFloat(0F, posY),
				Name = "xrLabelUpdateTitle",
				Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F),
				StylePriority =
				{
					UseBackColor = false,
					UseFont = false,
					UseForeColor = false,
					UseTextAlignment = false
				},
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_UpdateConfigurationsReport_TableTitle", "Update Configurations Report"),
				TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
				SizeF = new SizeF(_pageWidth, 23)
			};

			Detail.Controls.Add(xrLabelUpdateTitle);

			return posY + xrLabelUpdateTitle.HeightF;
		}

		/// <summary>
		/// Same appearance as CreateLabelTitle, but with the name "xrLabelUpgradeTitle" and a fixed
		/// translation key for the firmware-upgrade section.
		/// </summary>
		private float CreateLabelUpgradeTitle(float posY)
		{
			var xrLabelUpgradeTitle = new XRLabel
			{
				BackColor = Color.LightGray,
				Font = new Font("Times New Roman", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
				ForeColor = Color.Blue,
				LocationFloat = new DevExpress.Utils.PointFloat(0F, posY),
				Name = "xrLabelUpgradeTitle",
				Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F),
				SizeF = new SizeF(_pageWidth, 23),
				StylePriority =
				{
					UseBackColor = false,
					UseFont = false,
					UseForeColor = false,
					UseTextAlignment = false
				},
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_UpgradeFirmwareReport_TableTitle", "Upgrade Firmware Report"),
				TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
			};

			Detail.Controls.Add(xrLabelUpgradeTitle);

			return posY + xrLabelUpgradeTitle.HeightF;
		}

		/// <summary>
		/// Shows ConfigurationUpdateStatus and ConfigurationUpdateStatusString for each component.
		/// The header cells here are built inline rather than through CreateTableHeadersAndStyle.
		/// </summary>
		private float CreateUpdateConfigurationsTable(float posY)
		{
			posY = CreatePageBreaker(posY);
			posY = CreateLabelUpdateTitle(posY);

			var compNameCell = new XRTableCell
			{
				Name = "CompNameConfigXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ComponentName_ColumnTitle", "Component Name")
			};

			var resultCellConfig = new XRTableCell
			{
				Name = "ResultConfigXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_Result_ColumnTitle", "Result")
			};

			var errMsgCell = new XRTableCell
			{
				Name = "ErrorMessageConfigXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ErrorMessage_ColumnTitle", "Message")
			};

			var headerRow = new XRTableRow();
			// The header cell order of name, result and message must match the order in which data
			// cells are added to each row below.
			headerRow.Cells.AddRange(new[] { compNameCell, resultCellConfig, errMsgCell });
			headerRow.Name = "xrUpdateTableHeaderRow";
			headerRow.Weight = 1D;


			// When the container has no header style, the header row keeps the default look and no
			// error is raised.
			if (CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out XRControlStyle tableHeaderStyle))
			{
				headerRow.Styles.Style = tableHeaderStyle;
			}

			var updateTable = new XRTable();
			// BeginInit is paired with EndInit after all rows are added and the size is adjusted.
			updateTable.BeginInit();
			updateTable.Borders = BorderSide.All;
			updateTable.LocationFloat = new DevExpress.Utils.PointFloat(0F, posY);
			updateTable.Name = "ConfigsXrTable";
			updateTable.Rows.Add(headerRow);
			updateTable.WidthF = _pageWidth;

			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out XRControlStyle even);
			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out XRControlStyle odd);

			// Used only to choose the even or odd style. For three components, rows 0 and 2 get
			// the even style and row 1 gets the odd style.
			int rowCount = 0;

			// One data row is added per dictionary entry, in the dictionary's enumeration order.
			// An empty dictionary yields a table with only the header row.
			foreach (var updateReportObject in _reportData.Values)
			{
				var xrTableRow = new XRTableRow();

				// Cells are added to the row in the same order as the header cells, so each value
				// lines up under its column title.
				var NameConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = updateReportObject.CompName
				};
				xrTableRow.Cells.Add(NameConfigXrTableCell);

				var ResultConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
				};

				// Both Success and NotNeeded count as a good outcome and are shown in green. Every
				// other status is shown in red, with its Description() text either way.
				if (updateReportObject.ConfigurationUpdateStatus == MaintenanceStatus.Success || updateReportObject.ConfigurationUpdateStatus == MaintenanceStatus.NotNeeded)
				{
					// The cell shows the text produced by the Description() extension on the
					// status value, and only the colour depends on the branch.
					ResultConfigXrTableCell.Text = updateReportObject.ConfigurationUpdateStatus.Description();
					ResultConfigXrTableCell.ForeColor = System.Drawing.Color.Green;
				}
				else
				{
					ResultConfigXrTableCell.Text = updateReportObject.ConfigurationUpdateStatus.Description();
					ResultConfigXrTableCell.ForeColor = System.Drawing.Color.Red;
				}
				xrTableRow.Cells.Add(ResultConfigXrTableCell);

				// Shows the free-text status message for the configuration step, next to the
				// enumerated result.
				var MsgConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = updateReportObject.ConfigurationUpdateStatusString
				};
				xrTableRow.Cells.Add(MsgConfigXrTableCell);

				// Rows alternate styles starting with the even style for the first data row, at
				// rowCount 0. If a style key is missing from the container, TryGetValue leaves
				// even or odd null, and the row gets no style.
				if (rowCount % 2 == 0)
				{
					xrTableRow.Styles.Style = even;
				}
				else
				{
					xrTableRow.Styles.Style = odd;
				}

				updateTable.Rows.Add(xrTableRow);

				rowCount++;
			}

			// AdjustSize recalculates the table size from its rows. The width is then set to
			// _pageWidth again so that the table spans the printable area, and HeightF, read
			// below, reflects all rows.
			updateTable.AdjustSize();
			updateTable.EndInit();
			updateTable.WidthF = _pageWidth;

			// Without this call the table is built but never rendered, although posY below would
			// still advance by its height.
			Detail.Controls.Add(updateTable);

			// The returned position is the bottom of this table and becomes the starting point for
			// the next section.
			posY += updateTable.HeightF;

			return posY;
		}

		/// <summary>
		/// Builds the firmware table with five columns: name, previous version, current version,
		/// result and message. It is laid out below a page break and a title, like the other
		/// tables.
		/// </summary>
		private float CreateUpgradeFirmwareTable(float posY)
		{
			// Uses the same page break and title sequence as the other tables, so this table also
			// starts on a new page.
			posY = CreatePageBreaker(posY);
			posY = CreateLabelUpgradeTitle(posY);

			var compNameCell = new XRTableCell
			{
				Name = "CompNameUpgradeXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ComponentName_ColumnTitle", "Component Name")
			};

			var upgradeCell = new XRTableCell
			{
				Name = "PrevVersionXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_PreviousVersion_ColumnTitle", "Previous Version")
			};

			var currFirmVersCell = new XRTableCell
			{
				Name = "CurrVersionXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_CurrentVersion_ColumnTitle", "Current Version")
			};

			var resultCell = new XRTableCell
			{
				Name = "ResultUpgradeXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_Result_ColumnTitle", "Result")
			};

			var errMsgCell = new XRTableCell
			{
				Name = "MessageUpgradeXrTableCell",
				Text = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ErrorMessage_ColumnTitle", "Message")
			};

			var headerRow = new XRTableRow();
			// Five header cells. Each data row below must add its five cells in the same order:
			// name, previous version, current version, result and message.
			headerRow.Cells.AddRange(new[] { compNameCell, upgradeCell, currFirmVersCell, resultCell, errMsgCell });
			headerRow.Name = "xrUpgradeTableHeaderRow";
			headerRow.Weight = 1D;

			// Uses the same shared header style as the other tables, and is likewise skipped when
			// the key is absent.
			if (CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out XRControlStyle tableHeaderStyle))
			{
				headerRow.Styles.Style = tableHeaderStyle;
			}

			var upgradeTable = new XRTable();
			upgradeTable.Borders = BorderSide.All;
			upgradeTable.LocationFloat = new DevExpress.Utils.PointFloat(0F, posY);
			upgradeTable.Name = "UpgradesXrTable";
			upgradeTable.Rows.AddRange(new[] { headerRow });
			upgradeTable.WidthF = _pageWidth;
			// Here BeginInit follows the header row, position and width settings. EndInit after
			// AdjustSize closes it.
			upgradeTable.BeginInit();

			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out XRControlStyle even);
			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out XRControlStyle odd);

			int rowCount = 0;

			// The same dictionary values are read as for the other tables, so components appear in
			// the same order in every table.
			foreach (var upgradeReportObject in _reportData.Values)
			{
				var xrTableRow = new XRTableRow();

				var NameUpgradeXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = upgradeReportObject.CompName
				};
				xrTableRow.Cells.Add(NameUpgradeXrTableCell);

				// Previous and current versions are shown as the strings supplied by the report
				// object.
				var PrevVersUpgradeXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = upgradeReportObject.PreviousVersionString
				};
				xrTableRow.Cells.Add(PrevVersUpgradeXrTableCell);

				var CurrVersUpgradeXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = upgradeReportObject.CurrentVersionString
				};
				xrTableRow.Cells.Add(CurrVersUpgradeXrTableCell);

				var ResultUpgradeXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
				};

				// Uses the same green and red rule as the other tables, applied to UpgradeStatus.
				if (upgradeReportObject.UpgradeStatus == MaintenanceStatus.Success || upgradeReportObject.UpgradeStatus == MaintenanceStatus.NotNeeded)
				{
					ResultUpgradeXrTableCell.Text = upgradeReportObject.UpgradeStatus.Description();
					ResultUpgradeXrTableCell.ForeColor = System.Drawing.Color.Green;
				}
				else
				{
					ResultUpgradeXrTableCell.Text = upgradeReportObject.UpgradeStatus.Description();
					ResultUpgradeXrTableCell.ForeColor = System.Drawing.Color.Red;
				}
				xrTableRow.Cells.Add(ResultUpgradeXrTableCell);

				// Shows UpgradeStatusString, the free-text message for the firmware step.
				var MessageUpgradeXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = upgradeReportObject.UpgradeStatusString
				};
				xrTableRow.Cells.Add(MessageUpgradeXrTableCell);

				// Uses the same alternation as the other tables: the first data row gets the even
				// style.
				if (rowCount % 2 == 0)
				{
					xrTableRow.Styles.Style = even;
				}
				else
				{
					xrTableRow.Styles.Style = odd;
				}

				upgradeTable.Rows.Add(xrTableRow);
				rowCount++;
			}

			// Same finishing sequence as the update table: size from rows, end initialisation,
			// then restore full printable width before reading HeightF.
			upgradeTable.AdjustSize();
			upgradeTable.EndInit();
			upgradeTable.WidthF = _pageWidth;

			Detail.Controls.Add(upgradeTable);

			// The table's height after AdjustSize moves posY past every row, so the next section
			// starts below this table.
			posY += upgradeTable.HeightF;

			return posY;
		}

		/// <summary>
		/// Shared header setup for the certificate and CA tables. It does nothing when the table,
		/// name or pairs argument is null. Each pair becomes a header cell, with Key as the cell
		/// name and Value as the text. For example, tableName "Certificate" gives row
		/// "xrCertificateHeaderRaw" and table "CertificateXrTable".
		/// </summary>
		private void CreateTableHeadersAndStyle(
				float posY,
				XRTable xrTable,
				string tableName,
				params KeyValuePair<string, string>[] cellsNameTextPairs)
		{
			// On an early return the table gets no header row, no position and no width from here,
			// and BeginInit is not called. The caller then goes on to add data rows to it.
			if(tableName == null || xrTable == null || cellsNameTextPairs == null)
			{
				return;
			}

			// One header cell is made per pair, in the order given, so the caller's pair order
			// sets the column order.
			var headerCells = new List<XRTableCell>();

			foreach (var cellNameTextPair in cellsNameTextPairs)
			{
				var headerCell = new XRTableCell
				{
					Name = cellNameTextPair.Key,
					Text = cellNameTextPair.Value
				};

				headerCells.Add(headerCell);
			}

			var headerRow = new XRTableRow();
			headerRow.Cells.AddRange(headerCells.ToArray());
			// The header row name is derived from tableName, so each table gets a distinct row
			// name.
			headerRow.Name = "xr" + tableName + "HeaderRaw";
			// A weight of 1 gives the header row the same relative height as default rows.
			headerRow.Weight = 1D;

			// Applied only when the key exists, as in the inline header code of the other tables.
			if (CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.TableHeaderStyle, out XRControlStyle tableHeaderStyle))
			{
				headerRow.Styles.Style = tableHeaderStyle;
			}

			// This BeginInit has no matching EndInit in this method. The caller calls EndInit
			// after adding its data rows and calling AdjustSize.
			xrTable.BeginInit();
			xrTable.Borders = BorderSide.All;
			xrTable.LocationFloat = new DevExpress.Utils.PointFloat(0F, posY);
			// For example, tableName "CACertificate" gives the table name "CACertificateXrTable".
			xrTable.Name = tableName + "XrTable";
			xrTable.Rows.Add(headerRow);
			xrTable.WidthF = _pageWidth;
		}

		/// <summary>
		/// Builds the certificate table with three columns: name, result and message. The header
		/// comes from CreateTableHeadersAndStyle instead of inline code.
		/// </summary>
		private float CreateCertificateTable(float posY)
		{
			// The break comes before the title, so the title and its table open the new page
			// together.
			posY = CreatePageBreaker(posY);

			var titleText = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_CertificateReport_TableTitle", "Certificate Report");
			posY = CreateLabelTitle("xrLabelCertificateTitle", titleText, posY);

			// Starts empty. The helper below gives it its header row, position and width, and
			// starts its initialisation.
			var certTable = new XRTable();

			var cellsNameTextList = new List<KeyValuePair<string, string>>();
			// The cell names repeat those used in the configuration table. Only the text is
			// translated.
			cellsNameTextList.Add(new KeyValuePair<string, string>("CompNameConfigXrTableCell", TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ComponentName_ColumnTitle", "Component Name")));
			cellsNameTextList.Add(new KeyValuePair<string, string>("ResultConfigXrTableCell", TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_Result_ColumnTitle", "Result")));
			cellsNameTextList.Add(new KeyValuePair<string, string>("ErrorMessageConfigXrTableCell", TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ErrorMessage_ColumnTitle", "Message")));

			// certTable must be passed before any data rows are added, so that the header row
			// stays the first row.
			CreateTableHeadersAndStyle(posY, certTable, "Certificate", cellsNameTextList.ToArray());

			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out XRControlStyle even);
			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out XRControlStyle odd);

			int rowCount = 0;

			// The loop adds data rows after the header row already added by the helper.
			foreach (var certReportObject in _reportData.Values)
			{
				var xrTableRow = new XRTableRow();

				var NameConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = certReportObject.CompName
				};

				xrTableRow.Cells.Add(NameConfigXrTableCell);

				var ResultConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
				};

				// Success and NotNeeded are shown in green, and any other CertificateStatus is
				// shown in red.
				if (certReportObject.CertificateStatus == MaintenanceStatus.Success || certReportObject.CertificateStatus == MaintenanceStatus.NotNeeded)
				{
					ResultConfigXrTableCell.Text = certReportObject.CertificateStatus.Description();
					ResultConfigXrTableCell.ForeColor = System.Drawing.Color.Green;
				}
				else
				{
					ResultConfigXrTableCell.Text = certReportObject.CertificateStatus.Description();
					ResultConfigXrTableCell.ForeColor = System.Drawing.Color.Red;
				}
				xrTableRow.Cells.Add(ResultConfigXrTableCell);

				var MsgConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = certReportObject.CertificateStatusString
				};
				// The message cell is added last, matching the third header pair.
				xrTableRow.Cells.Add(MsgConfigXrTableCell);

				if (rowCount % 2 == 0)
				{
					xrTableRow.Styles.Style = even;
				}
				else
				{
					xrTableRow.Styles.Style = odd;
				}

				certTable.Rows.Add(xrTableRow);

				rowCount++;
			}

			// EndInit here closes the BeginInit started inside CreateTableHeadersAndStyle.
			certTable.AdjustSize();
			certTable.EndInit();
			certTable.WidthF = _pageWidth;

			Detail.Controls.Add(certTable);

			// The returned bottom feeds the CA table when it is built.
			posY += certTable.HeightF;

			return posY;
		}

		/// <summary>
		/// Same layout as the certificate table, but it reads the CA status fields of each report
		/// object.
		/// </summary>
		private float CreateCATable(float posY)
		{
			// Because it is called last, this table's page break lands below whichever earlier
			// table was built last, or at the initial offset when none was built.
			posY = CreatePageBreaker(posY);

			var titleText = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_CAReport_TableTitle", "CA Certificate Upload Report");
			posY = CreateLabelTitle("xrLabelCATitle", titleText, posY);

			// Like the certificate table, it starts empty and is set up by the shared header
			// helper.
			var caTable = new XRTable();

			var cellsNameTextList = new List<KeyValuePair<string, string>>();
			cellsNameTextList.Add(new KeyValuePair<string, string>("CompNameConfigXrTableCell", TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ComponentName_ColumnTitle", "Component Name")));
			cellsNameTextList.Add(new KeyValuePair<string, string>("ResultConfigXrTableCell", TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_Result_ColumnTitle", "Result")));
			cellsNameTextList.Add(new KeyValuePair<string, string>("ErrorMessageConfigXrTableCell", TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_Report_ErrorMessage_ColumnTitle", "Message")));

			// The tableName "CACertificate" gives the header row "xrCACertificateHeaderRaw" and
			// the table "CACertificateXrTable".
			CreateTableHeadersAndStyle(posY, caTable, "CACertificate", cellsNameTextList.ToArray());

			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.EvenRowsStyle, out XRControlStyle even);
			CustomStyles.ControlStyleContainer.TryGetValue(StyleTypeEnum.OddRowsStyle, out XRControlStyle odd);

			int rowCount = 0;

			// Reads CAStatus and CAStatusString from each report object and applies the same green
			// and red rule.
			foreach (var caReportObject in _reportData.Values)
			{
				var xrTableRow = new XRTableRow();

				var NameConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = caReportObject.CompName
				};
				xrTableRow.Cells.Add(NameConfigXrTableCell);

				var ResultConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
				};

				if (caReportObject.CAStatus == MaintenanceStatus.Success || caReportObject.CAStatus == MaintenanceStatus.NotNeeded)
				{
					ResultConfigXrTableCell.Text = caReportObject.CAStatus.Description();
					ResultConfigXrTableCell.ForeColor = System.Drawing.Color.Green;
				}
				else
				{
					ResultConfigXrTableCell.Text = caReportObject.CAStatus.Description();
					ResultConfigXrTableCell.ForeColor = System.Drawing.Color.Red;
				}
				xrTableRow.Cells.Add(ResultConfigXrTableCell);

				var MsgConfigXrTableCell = new XRTableCell
				{
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
					Text = caReportObject.CAStatusString
				};
				xrTableRow.Cells.Add(MsgConfigXrTableCell);

				// The alternation starts again at the even style for this table's first data row,
				// because rowCount is local to each builder.
				if (rowCount % 2 == 0)
				{
					xrTableRow.Styles.Style = even;
				}
				else
				{
					xrTableRow.Styles.Style = odd;
				}

				caTable.Rows.Add(xrTableRow);

				rowCount++;
			}

			// Same finishing sequence as the certificate table, closing the BeginInit started in
			// the helper.
			caTable.AdjustSize();
			caTable.EndInit();
			caTable.WidthF = _pageWidth;

			Detail.Controls.Add(caTable);

			// Becomes the return value.
			posY += caTable.HeightF;

			return posY;
		}

		

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only when it exists and managed disposal was
			// requested. The base report is then disposed in every case.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The designer lays out the task-info block in Detail as a title banner at Y 0, then eight
		/// rows 23 high from Y 23 to Y 184. Title labels sit at X 0 and are about 201 wide, and
		/// value labels sit at X 201.0417 and are about 500 wide. It also sets TopMargin to 0 high
		/// and ReportHeader to 120 high, and sets the Margins that InitMargins later overrides on
		/// the left and right.
		/// </summary>
		private void InitializeComponent()
		{
			this.Detail = new DevExpress.XtraReports.UI.DetailBand();
			this.xrLabelTaskInfoTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrReportTaskNameValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrReportTaskVersionValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrUnitTypeValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrReportRunTimeValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrTaskRunTimeTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrUnitTypeTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrTaskVersionTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrTaskNameTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrUpdateFileNameTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrUpdateFileNameValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrUpgradeFileNameValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrUpgradeFileNameTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrCertificateFileNameValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrCertificateFileNameTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.xrCaFileNameValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrCaFileNameTitle = new DevExpress.XtraReports.UI.XRLabel();
			this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
			this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
			this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// Detail
			// 
			this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrLabelTaskInfoTitle,
            this.xrReportTaskNameValue,
            this.xrReportTaskVersionValue,
            this.xrUnitTypeValue,
            this.xrReportRunTimeValue,
            this.xrTaskRunTimeTitle,
            this.xrUnitTypeTitle,
            this.xrTaskVersionTitle,
            this.xrTaskNameTitle,
            this.xrUpdateFileNameTitle,
            this.xrUpdateFileNameValue,
            this.xrUpgradeFileNameValue,
            this.xrUpgradeFileNameTitle,
            this.xrCertificateFileNameValue,
            this.xrCertificateFileNameTitle,
            this.xrCaFileNameValue,
            this.xrCaFileNameTitle});
			this.Detail.HeightF = 521.625F;
			this.Detail.Name = "Detail";
			this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
			// 
			// xrLabelTaskInfoTitle
			// 
			this.xrLabelTaskInfoTitle.BackColor = System.Drawing.Color.LightGray;
			this.xrLabelTaskInfoTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrLabelTaskInfoTitle.ForeColor = System.Drawing.Color.Blue;
			this.xrLabelTaskInfoTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);
			this.xrLabelTaskInfoTitle.Name = "xrLabelTaskInfoTitle";
			this.xrLabelTaskInfoTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrLabelTaskInfoTitle.SizeF = new System.Drawing.SizeF(700.9999F, 22.99998F);
			this.xrLabelTaskInfoTitle.StylePriority.UseBackColor = false;
			this.xrLabelTaskInfoTitle.StylePriority.UseFont = false;
			this.xrLabelTaskInfoTitle.StylePriority.UseForeColor = false;
			this.xrLabelTaskInfoTitle.StylePriority.UseTextAlignment = false;
			this.xrLabelTaskInfoTitle.Text = "Task Information:";
			this.xrLabelTaskInfoTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrReportTaskNameValue
			// 
			this.xrReportTaskNameValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrReportTaskNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrReportTaskNameValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 22.99999F);
			this.xrReportTaskNameValue.Name = "xrReportTaskNameValue";
			this.xrReportTaskNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrReportTaskNameValue.SizeF = new System.Drawing.SizeF(499.9583F, 23F);
			this.xrReportTaskNameValue.StylePriority.UseBorderColor = false;
			this.xrReportTaskNameValue.StylePriority.UseFont = false;
			this.xrReportTaskNameValue.StylePriority.UseTextAlignment = false;
			this.xrReportTaskNameValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrReportTaskVersionValue
			// 
			this.xrReportTaskVersionValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrReportTaskVersionValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrReportTaskVersionValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 46F);
			this.xrReportTaskVersionValue.Name = "xrReportTaskVersionValue";
			this.xrReportTaskVersionValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrReportTaskVersionValue.SizeF = new System.Drawing.SizeF(499.9582F, 23F);
			this.xrReportTaskVersionValue.StylePriority.UseBorderColor = false;
			this.xrReportTaskVersionValue.StylePriority.UseFont = false;
			this.xrReportTaskVersionValue.StylePriority.UseTextAlignment = false;
			this.xrReportTaskVersionValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrUnitTypeValue
			// 
			this.xrUnitTypeValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrUnitTypeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrUnitTypeValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 92.00001F);
			this.xrUnitTypeValue.Name = "xrUnitTypeValue";
			this.xrUnitTypeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrUnitTypeValue.SizeF = new System.Drawing.SizeF(499.9581F, 23F);
			this.xrUnitTypeValue.StylePriority.UseBorderColor = false;
			this.xrUnitTypeValue.StylePriority.UseFont = false;
			this.xrUnitTypeValue.StylePriority.UseTextAlignment = false;
			this.xrUnitTypeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrReportRunTimeValue
			// 
			this.xrReportRunTimeValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrReportRunTimeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrReportRunTimeValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 68.99999F);
			this.xrReportRunTimeValue.Name = "xrReportRunTimeValue";
			this.xrReportRunTimeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrReportRunTimeValue.SizeF = new System.Drawing.SizeF(499.9581F, 23F);
			this.xrReportRunTimeValue.StylePriority.UseBorderColor = false;
			this.xrReportRunTimeValue.StylePriority.UseFont = false;
			this.xrReportRunTimeValue.StylePriority.UseTextAlignment = false;
			this.xrReportRunTimeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrTaskRunTimeTitle
			// 
			this.xrTaskRunTimeTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrTaskRunTimeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrTaskRunTimeTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 68.99999F);
			this.xrTaskRunTimeTitle.Name = "xrTaskRunTimeTitle";
			this.xrTaskRunTimeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrTaskRunTimeTitle.SizeF = new System.Drawing.SizeF(201.0417F, 23.00001F);
			this.xrTaskRunTimeTitle.StylePriority.UseBorderColor = false;
			this.xrTaskRunTimeTitle.StylePriority.UseFont = false;
			this.xrTaskRunTimeTitle.StylePriority.UseTextAlignment = false;
			this.xrTaskRunTimeTitle.Text = "Run Time:";
			this.xrTaskRunTimeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrUnitTypeTitle
			// 
			this.xrUnitTypeTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrUnitTypeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrUnitTypeTitle.LocationFloat = new DevExpress.Utils.PointFloat(1.041603F, 92.00001F);
			this.xrUnitTypeTitle.Name = "xrUnitTypeTitle";
			this.xrUnitTypeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrUnitTypeTitle.SizeF = new System.Drawing.SizeF(200.0001F, 23F);
			this.xrUnitTypeTitle.StylePriority.UseBorderColor = false;
			this.xrUnitTypeTitle.StylePriority.UseFont = false;
			this.xrUnitTypeTitle.StylePriority.UseTextAlignment = false;
			this.xrUnitTypeTitle.Text = "Unit Type:";
			this.xrUnitTypeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrTaskVersionTitle
			// 
			this.xrTaskVersionTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrTaskVersionTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrTaskVersionTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 46F);
			this.xrTaskVersionTitle.Name = "xrTaskVersionTitle";
			this.xrTaskVersionTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrTaskVersionTitle.SizeF = new System.Drawing.SizeF(201.0417F, 23F);
			this.xrTaskVersionTitle.StylePriority.UseBorderColor = false;
			this.xrTaskVersionTitle.StylePriority.UseFont = false;
			this.xrTaskVersionTitle.StylePriority.UseTextAlignment = false;
			this.xrTaskVersionTitle.Text = "Task Version:";
			this.xrTaskVersionTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrTaskNameTitle
			// 
			this.xrTaskNameTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrTaskNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrTaskNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 22.99999F);
			this.xrTaskNameTitle.Name = "xrTaskNameTitle";
			this.xrTaskNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrTaskNameTitle.SizeF = new System.Drawing.SizeF(201.0417F, 23F);
			this.xrTaskNameTitle.StylePriority.UseBorderColor = false;
			this.xrTaskNameTitle.StylePriority.UseFont = false;
			this.xrTaskNameTitle.StylePriority.UseTextAlignment = false;
			this.xrTaskNameTitle.Text = "Task Name:";
			this.xrTaskNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrUpdateFileNameTitle
			// 
			this.xrUpdateFileNameTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrUpdateFileNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrUpdateFileNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 115F);
			this.xrUpdateFileNameTitle.Name = "xrUpdateFileNameTitle";
			this.xrUpdateFileNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrUpdateFileNameTitle.SizeF = new System.Drawing.SizeF(201.0417F, 23.00001F);
			this.xrUpdateFileNameTitle.StylePriority.UseBorderColor = false;
			this.xrUpdateFileNameTitle.StylePriority.UseFont = false;
			this.xrUpdateFileNameTitle.StylePriority.UseTextAlignment = false;
			this.xrUpdateFileNameTitle.Text = "Update File Name:";
			this.xrUpdateFileNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrUpdateFileNameValue
			// 
			this.xrUpdateFileNameValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrUpdateFileNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrUpdateFileNameValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 115F);
			this.xrUpdateFileNameValue.Name = "xrUpdateFileNameValue";
			this.xrUpdateFileNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrUpdateFileNameValue.SizeF = new System.Drawing.SizeF(499.9582F, 23.00001F);
			this.xrUpdateFileNameValue.StylePriority.UseBorderColor = false;
			this.xrUpdateFileNameValue.StylePriority.UseFont = false;
			this.xrUpdateFileNameValue.StylePriority.UseTextAlignment = false;
			this.xrUpdateFileNameValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrUpgradeFileNameValue
			// 
			this.xrUpgradeFileNameValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrUpgradeFileNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrUpgradeFileNameValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 138F);
			this.xrUpgradeFileNameValue.Name = "xrUpgradeFileNameValue";
			this.xrUpgradeFileNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrUpgradeFileNameValue.SizeF = new System.Drawing.SizeF(499.9582F, 23F);
			this.xrUpgradeFileNameValue.StylePriority.UseBorderColor = false;
			this.xrUpgradeFileNameValue.StylePriority.UseFont = false;
			this.xrUpgradeFileNameValue.StylePriority.UseTextAlignment = false;
			this.xrUpgradeFileNameValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrUpgradeFileNameTitle
			// 
			this.xrUpgradeFileNameTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrUpgradeFileNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrUpgradeFileNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 138F);
			this.xrUpgradeFileNameTitle.Name = "xrUpgradeFileNameTitle";
			this.xrUpgradeFileNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrUpgradeFileNameTitle.SizeF = new System.Drawing.SizeF(201.0417F, 23F);
			this.xrUpgradeFileNameTitle.StylePriority.UseBorderColor = false;
			this.xrUpgradeFileNameTitle.StylePriority.UseFont = false;
			this.xrUpgradeFileNameTitle.StylePriority.UseTextAlignment = false;
			this.xrUpgradeFileNameTitle.Text = "Upgrade File Name:";
			this.xrUpgradeFileNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrCertificateFileNameTitle
			// 
			this.xrCertificateFileNameTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrCertificateFileNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrCertificateFileNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 161F);
			this.xrCertificateFileNameTitle.Name = "xrCertificateFileNameTitle";
			this.xrCertificateFileNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrCertificateFileNameTitle.SizeF = new System.Drawing.SizeF(201.0417F, 23F);
			this.xrCertificateFileNameTitle.StylePriority.UseBorderColor = false;
			this.xrCertificateFileNameTitle.StylePriority.UseFont = false;
			this.xrCertificateFileNameTitle.StylePriority.UseTextAlignment = false;
			this.xrCertificateFileNameTitle.Text = "Certificate File Name:";
			this.xrCertificateFileNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrCertificateFileNameValue
			// 
			this.xrCertificateFileNameValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrCertificateFileNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrCertificateFileNameValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 161F);
			this.xrCertificateFileNameValue.Name = "xrCertificateFileNameValue";
			this.xrCertificateFileNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrCertificateFileNameValue.SizeF = new System.Drawing.SizeF(499.9582F, 23.00001F);
			this.xrCertificateFileNameValue.StylePriority.UseBorderColor = false;
			this.xrCertificateFileNameValue.StylePriority.UseFont = false;
			this.xrCertificateFileNameValue.StylePriority.UseTextAlignment = false;
			this.xrCertificateFileNameValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrCaFileNameTitle
			// 
			this.xrCaFileNameTitle.BorderColor = System.Drawing.Color.Transparent;
			this.xrCaFileNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrCaFileNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 184F);
			this.xrCaFileNameTitle.Name = "xrCaFileNameTitle";
			this.xrCaFileNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrCaFileNameTitle.SizeF = new System.Drawing.SizeF(201.0417F, 23F);
			this.xrCaFileNameTitle.StylePriority.UseBorderColor = false;
			this.xrCaFileNameTitle.StylePriority.UseFont = false;
			this.xrCaFileNameTitle.StylePriority.UseTextAlignment = false;
			this.xrCaFileNameTitle.Text = "CA Certificate File Name:";
			this.xrCaFileNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrCaFileNameValue
			// 
			this.xrCaFileNameValue.BorderColor = System.Drawing.Color.Transparent;
			this.xrCaFileNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.xrCaFileNameValue.LocationFloat = new DevExpress.Utils.PointFloat(201.0417F, 184F);
			this.xrCaFileNameValue.Name = "xrCaFileNameValue";
			this.xrCaFileNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrCaFileNameValue.SizeF = new System.Drawing.SizeF(499.9582F, 23.00001F);
			this.xrCaFileNameValue.StylePriority.UseBorderColor = false;
			this.xrCaFileNameValue.StylePriority.UseFont = false;
			this.xrCaFileNameValue.StylePriority.UseTextAlignment = false;
			this.xrCaFileNameValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// TopMargin
			// 
			this.TopMargin.HeightF = 0F;
			this.TopMargin.Name = "TopMargin";
			this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
			// 
			// BottomMargin
			// 
			this.BottomMargin.HeightF = 212F;
			this.BottomMargin.Name = "BottomMargin";
			this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
			// 
			// ReportHeader
			// 
			this.ReportHeader.HeightF = 120F;
			this.ReportHeader.Name = "ReportHeader";
			// 
			// UnitMaintenanceXtraReport
			// 
			this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin,
            this.ReportHeader});
			this.Margins = new System.Drawing.Printing.Margins(100, 49, 0, 212);
			this.Version = "17.1";
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

	}
}
