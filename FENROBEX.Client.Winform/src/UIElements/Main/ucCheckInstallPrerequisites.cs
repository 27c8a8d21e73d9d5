/*
 * Shows a grid of Windows prerequisites and checks whether each one is present on this machine.
 * OnLoad fixes the order: LoadPrerequisites picks the list from the cached OS version,
 * CreateGridColumns and PopulateGrid build the grid with one pending row per item, and
 * CheckComponents asks IsComponentInstalled about each row, writes a pass or fail icon and status,
 * and raises eErrorInPrerequisites with the shared failure flag. IsComponentInstalled combines
 * direct checks with a scan of the machine's uninstall registry entries. Clicking a status cell
 * runs hle_OpenLink, which explains that row and, for failed rows, offers to open a download page
 * in the default browser.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using FENROBEX.Server.Common;

using System.Text;
using System.Collections.Generic;
using Microsoft.Win32;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucCheckInstallPrerequisites : UserControl
    {
        /// <summary>
        /// Registry path reference to standard uninstall location
        /// </summary>
        private const string REGISTRY_UNINSTALL_PATH = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        /// <summary>
        /// Registry path reference to Vista PowerShell location
        /// </summary>
        private const string REGISTRY_VISTA_POWERSHELL_PATH = "SOFTWARE\\Microsoft\\PowerShell";

        /// <summary>
        /// Descriptive reference to Windows Installer 4.5 component
        /// </summary>
        private const string WINDOWS_INSTALLER_4_5 = "Windows Installer 4.5";

        /// <summary>
        /// Per-OS display names for the installer row: PopulateGrid and the fallback in
        /// IsComponentInstalled pick V4 for WIN2003, V3 for XP, V2 for VISTA and the plain
        /// WINDOWS_INSTALLER_4_5 name for any other version, such as VISTA_SP2. hle_OpenLink
        /// recognises all four names as the installer row.
        /// </summary>
        private const string WINDOWS_INSTALLER_4_5_V2 = "Windows Installer 4.5 (KB942288-V2)";
        private const string WINDOWS_INSTALLER_4_5_V3 = "Windows Installer 4.5 (KB942288-V3)";
        private const string WINDOWS_INSTALLER_4_5_V4 = "Windows Installer 4.5 (KB942288-V4)";

        /// <summary>
        /// Descriptive reference to Windows Powershell 1.0 component
        /// </summary>
        private const string WINDOWS_POWERSHELL_1_0 = "Windows PowerShell 1.0 (KB926139-V2)";

        /// <summary>
        /// Descriptive reference to Windows Powershell 1.0 component
        /// </summary>
        private const string WINDOWS_POWERSHELL_1_0_VISTA = "Windows PowerShell 1.0 (KB928439)";

        /// <summary>
        /// Descriptive reference to Internet Explorer component
        /// </summary>
        private const string INTERNET_EXPLORER = "Microsoft Internet Explorer 6 SP1 or later";

        /// <summary>
        /// Descriptive reference to NET Framework 3.5 SP1 component
        /// </summary>
        private const string DOTNET_FRAMEWORK_3_5_SP1 = ".Net Framework 3.5 SP1";

        /// <summary>
        /// The names of these members serve as the DataTable column names in PopulateGrid and as
        /// the grid FieldName values in CreateGridColumn, so the two match up by name. Their order
        /// also matches the order of the object array in each added row.
        /// </summary>
        public enum ColumnHeaders {
            Icon, FeatureName, Status, Data
        }

        /// <summary>
        /// Bring enumaration to track prerequistes that have been checked.
        /// </summary>
        public enum Prerequisites
        {
            WindowsInstaller4_5,
            PowerShell,
            IExplorer,
            DotNetFramework3_5_SP1
        }

        /// <summary>
        /// List that will hold out prerequisites to check
        /// </summary>
        private List<Prerequisites> _Prerequisites;

        private bool _IsOneOrMorePrequisitesFailed; // 表示是否有未满足的先决条件
        /// <summary>
        /// CheckComponents sets the flag when any row fails, and no step in CheckComponents clears
        /// it. Only PopulateGrid resets it to false, so running CheckComponents again without
        /// rebuilding the grid keeps an earlier failure.
        /// </summary>
        public bool IsOneOrMorePrequisitesFailed
        {
            get{ return _IsOneOrMorePrequisitesFailed; }
        }

        public bool HasPrerequisites
        {
            // Stays false until LoadPrerequisites has run on one of the four supported OS
            // versions. It is also false on any other version, where the list stays empty.
            get { return (_Prerequisites.Count > 0); }
        }

        private Globals.WindowsVersion? _WinVersion;
        /// <summary>
        /// Calls Globals.GetOperationSystemInfo once and reuses the result on later reads. If the
        /// stored value is null, every equality test against a WindowsVersion value in this class
        /// evaluates to false.
        /// </summary>
        private Globals.WindowsVersion? WinVersion
        {
            get {
                if (!_WinVersion.HasValue) {         
                    _WinVersion = Globals.GetOperationSystemInfo();
                } 
                return _WinVersion;
            }
        }


        /// <summary>
        /// The list is created here rather than in OnLoad, so HasPrerequisites can be read safely
        /// before the control has loaded.
        /// </summary>
        public ucCheckInstallPrerequisites()
        {
            InitializeComponent();
            // Hides the row indicator column at the left of the grid.
            gvPrerequisites.OptionsView.ShowIndicator = false;
            _Prerequisites = new List<Prerequisites>();
        }

        protected override void OnLoad(EventArgs e)
        {
            LoadPrerequisites();
            // With the four items that LoadPrerequisites adds, 100f / 4 gives 25, which is passed
            // as the step size.
            float perStep = 100f / _Prerequisites.Count;
            InitProgressBar(100, (int)perStep);
            // Columns are created before PopulateGrid assigns the DataTable, and CheckComponents
            // reads the rows, so it must come after PopulateGrid.
            CreateGridColumns();
            PopulateGrid();
            CheckComponents();
        }
        
        /// <summary>
        /// Sets only the title. CheckComponents later replaces it with the finished title, so
        /// calling this after the check runs shows the in-progress text again.
        /// </summary>
        public void LoadLanguage(){
            lblTitle.Text = LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Title");
        }
        
        #region Check for Prerequisites

        /// <summary>
        /// Walks the grid rows by position, turns each row's hidden Data cell back into a
        /// Prerequisites value, and asks IsComponentInstalled about it. A pass writes the check
        /// icon and the translated passed text into the row, while a fail writes the error icon and
        /// the failed text and also sets the failure flag. After the loop the title is switched to
        /// the finished text and subscribers are told whether anything failed. With no rows, the
        /// loop is skipped and the event carries the flag exactly as PopulateGrid left it.
        /// </summary>
        public void CheckComponents()
        {
            string displayName = string.Empty;
            string status = string.Empty;
            Image icon = null;
            string compDisplayName = string.Empty;

            for (int i = 0; i < gvPrerequisites.DataRowCount; i++)
            {
                // The Data column is a string column that was filled with the enum value, so it
                // holds the member name as text, which Enum.Parse turns back into the enum.
                Prerequisites componentName = (Prerequisites)Enum.Parse(typeof(Prerequisites), (string)gvPrerequisites.GetRowCellValue(i, ColumnHeaders.Data.ToString()));

                // Rows are left at their pending status unless the OS is XP, WIN2003, VISTA or
                // VISTA_SP2. These are the same four versions for which LoadPrerequisites creates
                // any rows at all.
                if (!(WinVersion == Globals.WindowsVersion.XP || WinVersion == Globals.WindowsVersion.VISTA || WinVersion == Globals.WindowsVersion.WIN2003 || WinVersion == Globals.WindowsVersion.VISTA_SP2))
                {
                    continue;
                }

                // The display name returned through the out parameter is not written back to the
                // grid here, so the FeatureName text set by PopulateGrid stays as it is.
                if (IsComponentInstalled(componentName, out compDisplayName))
                {
                    icon = Properties.Resources.check;
                    status = LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Status_Passed");
                    gvPrerequisites.SetRowCellValue(i, ColumnHeaders.Icon.ToString(), icon);
                    gvPrerequisites.SetRowCellValue(i, ColumnHeaders.Status.ToString(), status);
                }
                else
                { 
                    icon = Properties.Resources.error1;
                    status = LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Status_Failed"); 
                   
                    // Once any row sets this, it stays true for the rest of the loop, so a single
                    // failure among four rows is enough to report an error.
                    _IsOneOrMorePrequisitesFailed = true;
                    gvPrerequisites.SetRowCellValue(i, ColumnHeaders.Icon.ToString(), icon);
                    gvPrerequisites.SetRowCellValue(i, ColumnHeaders.Status.ToString(), status);
                }
            }

            lblTitle.Text = LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Title_Done");
            // Called once after all rows are processed, so subscribers receive a single result for
            // the whole check.
            NotifyErrorInPrerequisites(_IsOneOrMorePrequisitesFailed);
            
        }
        #endregion

        
        

        #region Build Grid

        /// <summary>
        /// Adds one read-only, non-movable, non-sortable and non-filterable column bound by
        /// FieldName to the enum name. The Icon, Status and Data columns then get special handling.
        /// The caption comes from the caller, already translated or empty.
        /// </summary>
        private void CreateGridColumn(ColumnHeaders fieldName, string translation) {
            DevExpress.XtraGrid.Views.Base.ColumnView View =  gvPrerequisites;
            GridColumn c = View.Columns.Add();
            c.Caption = translation;
            c.FieldName = fieldName.ToString();
            c.Name = fieldName.ToString();
            // Columns.Count already includes the new column, so the first column gets index 1 and
            // the next ones 2 and 3. The visible order still follows the order of creation.
            c.VisibleIndex = View.Columns.Count;

            // Customize the appearance of the editor
            c.OptionsColumn.AllowMove = false;
            c.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            c.OptionsFilter.AllowFilter = false;
            c.OptionsColumn.AllowEdit = false;

           // Performing actions based on fiedl type
           if (fieldName == ColumnHeaders.Icon) { 
                // The icon column is 20 pixels wide and has no caption. It shows its cell value
                // through a picture editor that stores Image objects, which holds the check or
                // error image set by CheckComponents.
                c.UnboundType = DevExpress.Data.UnboundColumnType.Object;
                c.Width = 20;
                c.OptionsColumn.ShowCaption = false;
                RepositoryItemPictureEdit riiIconEdit = new RepositoryItemPictureEdit();
                riiIconEdit.Name = "rii";
                riiIconEdit.AutoHeight = false;
                riiIconEdit.PictureStoreMode = DevExpress.XtraEditors.Controls.PictureStoreMode.Image;
                c.ColumnEdit = riiIconEdit;
           }
          if (fieldName == ColumnHeaders.Status) {
                // Status is the only column made editable, and its hyperlink editor sends OpenLink
                // to hle_OpenLink. This is how clicking a status opens the explanation dialog.
                c.OptionsColumn.AllowEdit = true;
                RepositoryItemHyperLinkEdit hle = new RepositoryItemHyperLinkEdit();
                hle.Name = "hleStatus";
                hle.OpenLink += new OpenLinkEventHandler(hle_OpenLink);
                c.ColumnEdit = hle;

            }
            if (fieldName == ColumnHeaders.Data) {
                // The Data column stays bound, so CheckComponents can read the enum name from it,
                // but it is hidden from the user.
                c.Visible = false;
            }
        }
        
        /// <summary>
        /// The order of these calls sets the left-to-right column order. Icon and Data get empty
        /// captions, and the other two take translated captions.
        /// </summary>
        private void CreateGridColumns()
        {
            CreateGridColumn(ColumnHeaders.Icon, string.Empty);
            CreateGridColumn(ColumnHeaders.FeatureName, LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Grid_Column_FeatureName"));
            CreateGridColumn(ColumnHeaders.Status, LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Grid_Column_Status"));
            CreateGridColumn(ColumnHeaders.Data, string.Empty);
        }

        /// <summary>
        /// Builds a DataTable whose columns follow ColumnHeaders and adds one row per prerequisite.
        /// Each row has no icon, the literal status "Pending...", and a display name chosen for the
        /// current OS. The table is then bound to the grid and the columns are fitted. The failure
        /// flag is reset here, because this is where a new check run starts.
        /// </summary>
        private void PopulateGrid()
        {
            _IsOneOrMorePrequisitesFailed = false;

            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn(ColumnHeaders.Icon.ToString(), typeof(Image));
            dt.Columns.Add(dc);
            dc = new DataColumn(ColumnHeaders.FeatureName.ToString(), typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn(ColumnHeaders.Status.ToString(), typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn(ColumnHeaders.Data.ToString(), typeof(string));
            dt.Columns.Add(dc);

            string displayName = string.Empty;
            // This status text is not translated. hle_OpenLink treats any status other than the
            // translated failed text as installed, so a row that is still pending gets the
            // installed message.
            string status = "Pending...";
            Image icon = null;
            string compDisplayName = string.Empty;

            foreach (Prerequisites preReq in _Prerequisites)
            {
                switch (preReq)
                {
                    case Prerequisites.WindowsInstaller4_5:
                        if (WinVersion == Globals.WindowsVersion.WIN2003)
                        {
                            compDisplayName = WINDOWS_INSTALLER_4_5_V4;
                        }
                        else if (WinVersion == Globals.WindowsVersion.XP)
                        {
                            compDisplayName = WINDOWS_INSTALLER_4_5_V3;
                        }
                        else if (WinVersion == Globals.WindowsVersion.VISTA)
                        {
                            compDisplayName = WINDOWS_INSTALLER_4_5_V2;
                        }
                        else
                        {
                            compDisplayName = WINDOWS_INSTALLER_4_5;
                        }
                        break;
                    case Prerequisites.PowerShell:
                        // VISTA and VISTA_SP2 rows show the Vista name, and the other versions
                        // (XP, WIN2003) show WINDOWS_POWERSHELL_1_0. hle_OpenLink recognises both
                        // names.
                        if (WinVersion == Globals.WindowsVersion.VISTA || WinVersion == Globals.WindowsVersion.VISTA_SP2)
                        {
                            compDisplayName = WINDOWS_POWERSHELL_1_0_VISTA;
                        }
                        else
                        {
                            compDisplayName = WINDOWS_POWERSHELL_1_0;
                        }
                        break;

                    case Prerequisites.IExplorer:
                        compDisplayName = INTERNET_EXPLORER;
                        break;

                    case Prerequisites.DotNetFramework3_5_SP1:
                        compDisplayName = DOTNET_FRAMEWORK_3_5_SP1;
                        break;
                }
                // The value order must match the column order above: icon, name, status and then
                // the enum for the Data column.
                dt.Rows.Add(new object[] {icon, compDisplayName, status, preReq});
            }
            grdPrerequisites.DataSource = dt;
            // Sizes the columns to their content after binding, including the long display names
            // chosen above.
            gvPrerequisites.BestFitColumns();
        }
                
        /// <summary>
        /// Works in three stages. First, direct checks can return true early: an Internet Explorer
        /// version above 6.0.2600, VISTA_SP2 for the installer, or .NET 3.5 reported by Globals.
        /// Next, the uninstall registry entries are scanned for the installer or PowerShell.
        /// Finally, the method falls back to setting a display name and returning false. A direct
        /// check that does not pass falls through to the later stages instead of returning false.
        /// </summary>
        private bool IsComponentInstalled(Prerequisites component, out string compDisplayName)
        {
            if (component == Prerequisites.IExplorer)
            {
                compDisplayName = INTERNET_EXPLORER;
                Version version = getInternetExplorerVersion();
                // For example, a value of "6.0.2900.2180" passes, while "5.0.3700.1000" fails on
                // its major version and falls through, in the end returning false. Only a strictly
                // greater version counts, so a version equal to 6.0.2600 also fails.
                if (version > new Version(6, 0, 2600))
                    return true;
            }

            if (component == Prerequisites.WindowsInstaller4_5)
            {
                // Asks Globals for the OS directly instead of using the cached WinVersion. On
                // VISTA_SP2, the installer is counted as present without a registry search.
                var osVersion = Globals.GetOperationSystemInfo();
                compDisplayName = WINDOWS_INSTALLER_4_5;
                if (osVersion == Globals.WindowsVersion.VISTA_SP2)
                    return true;
            }

            if (component == Prerequisites.DotNetFramework3_5_SP1)
            {
                compDisplayName = DOTNET_FRAMEWORK_3_5_SP1;
                if (Globals.IsFrameworkInstalled(Globals.DotNetFramework.V3_5))
                    return true;
            }
            string uninstallKey = REGISTRY_UNINSTALL_PATH;
            RegistryKey rk;
            // Opens each subkey under the machine-wide uninstall path in turn and compares its
            // full name, including the hive prefix, against a fixed path. Both sides are
            // upper-cased with the invariant culture, so the match ignores case. The IExplorer and
            // DotNetFramework3_5_SP1 values have no case in the switch, so for them this scan
            // finds nothing.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
            {
                foreach (string skName in key.GetSubKeyNames())
                {
                    using (rk = key.OpenSubKey(skName))
                    {
                        switch (component)
                        {
                            case Prerequisites.WindowsInstaller4_5:
                                if (WinVersion == Globals.WindowsVersion.XP
                                    && rk.Name.ToUpperInvariant() ==
                                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\KB942288-V3".ToUpperInvariant())
                                {
                                    // On a match, the name reported to the caller is the entry's
                                    // DisplayName value from the registry, not the constant set
                                    // earlier.
                                    compDisplayName = (string)rk.GetValue("DisplayName");
                                    return true;
                                }
                                else if (WinVersion == Globals.WindowsVersion.WIN2003
                                    && rk.Name.ToUpperInvariant() ==
                                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\KB942288-V4".ToUpperInvariant())
                                {
                                    compDisplayName = (string)rk.GetValue("DisplayName");
                                    return true;
                                }
                                else if (WinVersion == Globals.WindowsVersion.VISTA
                                  && rk.Name.ToUpperInvariant() ==
                                  "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\KB942288-V2".ToUpperInvariant())
                                {
                                    compDisplayName = (string)rk.GetValue("DisplayName");
                                    return true;
                                }

                                break;

                            // XP and WIN2003 need a matching uninstall entry. On VISTA and
                            // VISTA_SP2, the presence of the PowerShell key counts as installed.
                            // That test sits inside the per-subkey loop, so it runs on the first
                            // subkey visited and returns from there when the key exists.
                            case Prerequisites.PowerShell:
                                if (WinVersion == Globals.WindowsVersion.WIN2003 || WinVersion == Globals.WindowsVersion.XP)
                                {
                                    if (rk.Name.ToUpperInvariant() ==
                                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\KB926139-V2".ToUpperInvariant())
                                    {
                                        compDisplayName = (string)rk.GetValue("DisplayName");
                                        return true;
                                    }
                                }

                                if (WinVersion == Globals.WindowsVersion.VISTA || WinVersion == Globals.WindowsVersion.VISTA_SP2)
                                {
                                    string powershellKey = REGISTRY_VISTA_POWERSHELL_PATH;

                                    using (RegistryKey rkPowerShell = Registry.LocalMachine.OpenSubKey(powershellKey))
                                    {
                                        if (rkPowerShell != null)
                                        {
                                            compDisplayName = WINDOWS_POWERSHELL_1_0_VISTA;
                                            return true;
                                        }
                                    }
                                }

                                break;


                        }
                    }
                }
            }

            // Reached only when nothing matched. It sets the out name with the same OS rules that
            // PopulateGrid uses, so callers always get a display name along with false.
            switch (component)
            {
                case Prerequisites.WindowsInstaller4_5:
                    if (WinVersion == Globals.WindowsVersion.WIN2003)
                    {
                        compDisplayName = WINDOWS_INSTALLER_4_5_V4;
                    }
                    else if (WinVersion == Globals.WindowsVersion.XP)
                    {
                        compDisplayName = WINDOWS_INSTALLER_4_5_V3;
                    }
                    else if (WinVersion == Globals.WindowsVersion.VISTA)
                    {
                        compDisplayName = WINDOWS_INSTALLER_4_5_V2;
                    }
                    else
                    {
                        compDisplayName = WINDOWS_INSTALLER_4_5;
                    }
                    break;
                case Prerequisites.PowerShell:
                    if (WinVersion == Globals.WindowsVersion.VISTA || WinVersion == Globals.WindowsVersion.VISTA_SP2)
                    {
                        compDisplayName = WINDOWS_POWERSHELL_1_0_VISTA;
                    }
                    else
                    {
                        compDisplayName = WINDOWS_POWERSHELL_1_0;
                    }
                    break;
                case Prerequisites.IExplorer:
                    compDisplayName = INTERNET_EXPLORER;
                    break;
                case Prerequisites.DotNetFramework3_5_SP1:
                    compDisplayName = DOTNET_FRAMEWORK_3_5_SP1;
                    break;
                default:
                    compDisplayName = component.ToString();
                    break;
            }
            return false;
        }

        /// <summary>
        /// Reads the Version string value under the machine-wide Internet Explorer key and parses
        /// it with the Version constructor. If the text cannot be parsed, the constructor throws,
        /// and the exception propagates out of IsComponentInstalled.
        /// </summary>
        private Version getInternetExplorerVersion(){
            string internetExplorerRootKey = @"Software\Microsoft\Internet Explorer\";
            using (RegistryKey ieKey = Registry.LocalMachine.OpenSubKey(internetExplorerRootKey))
            {
                Version ieVersion = new Version((string)ieKey.GetValue("Version"));
                return ieVersion;
            }
        }
        
        #endregion   

        /// <summary>
        /// Only XP, WIN2003, VISTA and VISTA_SP2 get prerequisites, always the same four items in
        /// this order, which becomes the order of the grid rows. On any other version the list
        /// stays empty, so the grid has no rows.
        /// </summary>
        private void LoadPrerequisites()
        {
            _Prerequisites.Clear();           
            switch (WinVersion)
            { 
                case  Globals.WindowsVersion.VISTA:
                case  Globals.WindowsVersion.VISTA_SP2:
                case  Globals.WindowsVersion.XP:
                case  Globals.WindowsVersion.WIN2003:
                    _Prerequisites.Add(Prerequisites.WindowsInstaller4_5);
                    _Prerequisites.Add(Prerequisites.PowerShell);
                    _Prerequisites.Add(Prerequisites.IExplorer);
                    _Prerequisites.Add(Prerequisites.DotNetFramework3_5_SP1);
                    break;
            }       
        }

        private void InitProgressBar(int MaxValue, int Step) { 
             
        }


        /// <summary>
        /// Runs when a status hyperlink is clicked. It works out which prerequisite the focused row
        /// holds by comparing its FeatureName with the display names that PopulateGrid uses. A
        /// failed row gets an error dialog with Yes/No, explanation text and a download link. Any
        /// other status gets an information dialog naming the component. Choosing Yes opens the
        /// link in the default browser.
        /// </summary>
        private void hle_OpenLink(object sender, OpenLinkEventArgs e)
        {
            int iFocusedRowHandle = gvPrerequisites.FocusedRowHandle;
            string iFocusedColumn = gvPrerequisites.FocusedColumn.FieldName;
            string message = string.Empty;
            bool shouldOfferDownload = false;
            string remediationLink=string.Empty;
            // The handler acts only when the focused column is Status. A click that leaves focus
            // on another column does nothing.
            if (iFocusedColumn == ColumnHeaders.Status.ToString()) {


                if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == WINDOWS_INSTALLER_4_5_V2 ||
                   (string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == WINDOWS_INSTALLER_4_5_V3 ||
                  (string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == WINDOWS_INSTALLER_4_5_V4 ||
                     (string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == WINDOWS_INSTALLER_4_5)
                {
                    // Failure is detected by comparing the cell text with the translated failed
                    // status, so this relies on the language pack returning the same text that
                    // CheckComponents wrote.
                    if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.Status.ToString()) ==
                        LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Status_Failed"))
                    {
                        StringBuilder sb = new StringBuilder();
                        // The translated template is filled with the generic installer name,
                        // whatever the per-OS name shown in the row.
                        sb.AppendFormat(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg"), WINDOWS_INSTALLER_4_5);
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg2"));
                        remediationLink = "http://www.microsoft.com/downloads/details.aspx?FamilyID=5a58b56f-60b6-4412-95b9-54d056d6f9f4&displaylang=en";
                        sb.AppendLine(remediationLink);
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg3"));
                        message = sb.ToString();
                        shouldOfferDownload = true;
                    }
                    else
                    {
                        message = string.Format(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Installed_Msg"), WINDOWS_INSTALLER_4_5);
                    }
                }
                else if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == WINDOWS_POWERSHELL_1_0 ||
                    (string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == WINDOWS_POWERSHELL_1_0_VISTA)
                {
                    if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.Status.ToString()) ==
                        LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Status_Failed"))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg"), "Windows PowerShell 1.0");
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg2"));

                        // The download link depends on both the OS bitness and the version. On
                        // 64-bit systems XP and WIN2003 share one link and the Vista versions
                        // share another. On 32-bit systems XP has its own link, while VISTA,
                        // VISTA_SP2 and WIN2003 share one.
                        if (Environment.Is64BitOperatingSystem)
                        {
                            if (WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.XP
                                || WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.WIN2003)
                                remediationLink = "http://www.microsoft.com/downloads/details.aspx?familyid=E9A90E13-C67C-42D7-B391-0E67DD67B83F&displaylang=en";
                            else if (WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.VISTA
                                || WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.VISTA_SP2)
                                remediationLink = "http://www.microsoft.com/downloads/en/details.aspx?FamilyID=AF37D87D-5DE6-4AF1-80F4-740F625CD084";
                        }
                        else
                        {
                            if (WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.XP)
                                remediationLink = "http://www.microsoft.com/downloads/en/details.aspx?FamilyId=6CCB7E0D-8F1D-4B97-A397-47BCC8BA3806&displaylang=en";
                            else if (WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.VISTA
                                || WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.VISTA_SP2
                                || WinVersion == FENROBEX.Client.Winform.Globals.WindowsVersion.WIN2003)
                                remediationLink = "http://www.microsoft.com/downloads/en/details.aspx?FamilyID=C6EF4735-C7DE-46A2-997A-EA58FDFCBA63";
                        }

                        sb.AppendLine(remediationLink);
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg3"));
                        message = sb.ToString();
                        shouldOfferDownload = true;
                    }
                    else
                    {
                        message = string.Format(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Installed_Msg"),
                            "Windows PowerShell 1.0");
                    }

                }
                else if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == INTERNET_EXPLORER)
                {
                    if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.Status.ToString()) ==
                        LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Status_Failed"))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg"), 
                            LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_InternetExplorer_Msg"));
                        
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg2"));
                        // Along with the general hint, this adds a second line that is specific to
                        // the missing component. The .NET branch below reuses the same Internet
                        // Explorer key.
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_InternetExplorer_Msg2"));
                        remediationLink = "http://www.microsoft.com/downloads/en/resultsForProduct.aspx?displaylang=en&ProductID=5a8bb164-5fc3-4be5-95bb-ba73eeed1ca6";
                        sb.AppendLine(remediationLink);
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg3"));
                        message = sb.ToString();
                        shouldOfferDownload = true;
                    }
                    else
                    {
                        message = string.Format(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Installed_Msg"),
                            LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_InternetExplorer_Msg"));
                    }
                }
                else if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.FeatureName.ToString()) == DOTNET_FRAMEWORK_3_5_SP1)
                {
                    if ((string)gvPrerequisites.GetRowCellValue(iFocusedRowHandle, ColumnHeaders.Status.ToString()) ==
                        LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Status_Failed"))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg"), ".NET Framework 3.5 SP1");
                        sb.AppendLine();
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg2"));
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_InternetExplorer_Msg2"));
                        remediationLink = "http://www.microsoft.com/downloads/en/details.aspx?familyid=AB99342F-5D1A-413D-8319-81DA479AB0D7&displaylang=en";
                        sb.AppendLine(remediationLink);
                        sb.AppendLine(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg3"));
                        message = sb.ToString();
                        shouldOfferDownload = true;
                    }
                    else
                    {
                        message = string.Format(LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Installed_Msg"),
                            ".NET Framework 3.5 SP1");
                    }
                }
                DialogResult res;
                // Only failed rows get Yes/No buttons, and all other rows get an OK button. So res
                // can be Yes only when shouldOfferDownload is true and remediationLink has been
                // set.
                if (shouldOfferDownload)
                {
                    res = MessageBox.Show(this, message, LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg_Title"), MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                }
                else
                {
                    res = MessageBox.Show(this, message, LanguagePack.Instance.Translate("SQLPrerequisitesCheck_Prerequisites_Msg_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                if (res == DialogResult.Yes)
                {
                    System.Diagnostics.Process Browser = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo SInfo = new System.Diagnostics.ProcessStartInfo();
                    string browser;
                    browser = Globals.GetDefaultBrowser();
                    SInfo.UseShellExecute = false;
                    // This replaces the instance created above, so the browser is started with the
                    // default settings of the new object. It is passed the path that
                    // Globals.GetDefaultBrowser returns, with the link as its command-line
                    // argument.
                    SInfo = new System.Diagnostics.ProcessStartInfo(browser, remediationLink);
                    Browser.StartInfo = SInfo;
                    Browser.Start();
                }
            }
        }

/// <summary>
        /// This deletegate provide a contralct to be sent back to instanstiating form
        /// </summary>
        public delegate void NotifyErrorInPrerequisites__delegate(bool hasError);

        /// <summary>
        /// Providing declaration of the delegate 
        /// </summary>
        public event NotifyErrorInPrerequisites__delegate eErrorInPrerequisites;

        /// <summary>
        /// Creating a time to notify the subscribed form to recieve event
        /// <param name="hasError">Boolean value to validate the fenrobex status in this case</param>
        /// </summary>
        private void NotifyErrorInPrerequisites(bool hasError)
        {
            // The subscriber check avoids invoking a null event when no form has attached a
            // handler.
            if (eErrorInPrerequisites != null)
                eErrorInPrerequisites(hasError);
        }
    }
}
