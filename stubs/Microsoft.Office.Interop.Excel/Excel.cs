// Stand-in for the Excel primary interop assembly (Microsoft.Office.Interop.Excel): Excel is a Windows-only COM
// program, no registry serves it and it is not on this machine. As in the real assembly the objects are
// interfaces that Excel implements; ApplicationClass is the one creatable class, and creating it fails the way
// COM fails where Excel is not installed (class not registered), so callers take their "no Excel" path.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform
    {
        xlMacintosh = 1,
        xlWindows = 2,
        xlMSDOS = 3
    }

    /// <summary>The Excel application: started by creating an ApplicationClass.</summary>
    public interface Application
    {
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        object Selection { get; }
        bool Visible { get; set; }
        bool DisplayAlerts { get; set; }
        void Goto(object Reference = null, object Scroll = null);
        void Quit();
    }

    public class ApplicationClass : Application
    {
        /// <summary>REGDB_E_CLASSNOTREG: what CoCreateInstance answers for Excel.Application without Excel.</summary>
        const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public ApplicationClass()
        {
            throw new COMException("Retrieving the COM class factory for component with CLSID {00024500-0000-0000-C000-000000000046} failed due to the following error: 80040154 Class not registered (Exception from HRESULT: 0x80040154 (REGDB_E_CLASSNOTREG)).", REGDB_E_CLASSNOTREG);
        }

        public Workbooks Workbooks { get { return null; } }
        public Workbook ActiveWorkbook { get { return null; } }
        public object Selection { get { return null; } }
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public void Goto(object Reference = null, object Scroll = null) { }
        public void Quit() { }
    }

    public interface Workbooks
    {
        Workbook Add(object Template = null);
        Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null,
            object CorruptLoad = null);
    }

    public interface Workbook
    {
        Sheets Sheets { get; }
        object ActiveSheet { get; }
        Names Names { get; }
        void SaveCopyAs(object Filename = null);
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
        object Add(object Before = null, object After = null, object Count = null, object Type = null);
    }

    /// <summary>Worksheet.Range[Cell1, Cell2], an indexed property in the interop assembly.</summary>
    public interface WorksheetRange
    {
        Range this[object Cell1, object Cell2 = null] { get; }
    }

    public interface Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        Range Columns { get; }
        Range UsedRange { get; }
        WorksheetRange Range { get; }
        Range get_Range(object Cell1, object Cell2 = null);
        void Copy(object Before = null, object After = null);
        void Select(object Replace = null);
        void Delete();
    }

    public interface Range : IEnumerable
    {
        /// <summary>The cell at a row and column of the range (Cells[row, column]); setting it sets the cell's value.</summary>
        object this[object RowIndex, object ColumnIndex = null] { get; set; }
        int Row { get; }
        int Column { get; }
        Range Cells { get; }
        Range Columns { get; }
        Range Rows { get; }
        int Count { get; }
        Range EntireColumn { get; }
        object Value2 { get; set; }
        object NumberFormat { get; set; }
        object ColumnWidth { get; set; }
        Font Font { get; }
        Interior Interior { get; }
        Borders Borders { get; }
        object Merge(object Across = null);
        object AutoFit();
    }

    public interface Font
    {
        object Bold { get; set; }
        object Color { get; set; }
    }

    public interface Interior
    {
        object Color { get; set; }
    }

    public interface Borders
    {
        object Color { get; set; }
    }

    public interface Names
    {
        Name Item(object Index = null, object IndexLocal = null, object RefersTo = null);
    }

    public interface Name
    {
        void Delete();
    }
}
