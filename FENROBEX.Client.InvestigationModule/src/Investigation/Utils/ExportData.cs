/*
 * Carries one sheet of export data as header texts and rows of cell strings; the constructor
 * creates both lists empty and leaves SheetName null.
 */
using System.Collections.Generic;

namespace FENROBEX.Client.Investigation.Utils
{
    public class ExportData
    {
        public List<string> Headers { get; set; }
        public List<List<string>> DataRows { get; set; }
        public string SheetName { get; set; }

        public ExportData()
        {
            Headers = new List<string>();
            DataRows = new List<List<string>>();
        }
    }
}
