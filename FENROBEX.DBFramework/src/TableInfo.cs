/*
 * Data contract for one table's name, its row count, and its used, index, unused and reserved size
 * figures.
 */
using System.Runtime.Serialization;

namespace FENROBEX.DBFramework
{
    [DataContract]
    public class TableInfo
    {
        [DataMember]
        public string Name;
        [DataMember]
        public double UsedDataSize;
        [DataMember]
        public int Rows;
        [DataMember]
        public double IndexSize;

        [DataMember]
        public double UnusedSize;
        [DataMember]
        public double ReservedSize;
    }
}
