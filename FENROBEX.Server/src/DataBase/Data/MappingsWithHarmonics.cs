/*
 * Pairs a harmonic number with a table, column and index mapping. Two instances are equal when
 * both parts match, and the hash XORs both parts.
 */
using System;

namespace FENROBEX.Server.DataBase.Data
{
    public class MappingsWithHarmonics
    {
        public short HarmonicNum { get; private set; }
        public TableNameAndColumnNameAndIndex ParamMapping { get; private set; }
        public MappingsWithHarmonics(short harmonicNum, TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex)
        {
            HarmonicNum = harmonicNum;
            ParamMapping = tableNameAndColumnNameAndIndex;
        }
        

        public override bool Equals(object obj)
        {
            // The is check also rejects null and accepts derived types.
            if (!(obj is MappingsWithHarmonics)) return false;
            MappingsWithHarmonics right = (MappingsWithHarmonics)obj;
            if (right.ParamMapping.Equals(ParamMapping) && right.HarmonicNum == HarmonicNum) return true;
            return false;
        }
        public override int GetHashCode()
        {
            return ParamMapping.GetHashCode() ^ HarmonicNum.GetHashCode();
        }
    }

}
