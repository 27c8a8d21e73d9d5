/*
 * Describes bit fields inside a 32-bit code. CodeBitRange holds an inclusive span of bit positions
 * plus an offset, and its constructor derives once a mask with exactly that span cleared.
 * BitRangeList gathers ranges in a HashSet and compares and hashes by content, relying on
 * CodeBitRange's value equality. CodeIndexing pairs one range with a section name, a start and end
 * value and its own offset, checking none of them.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Common.Mapping
{
    public class BitRangeList
    {
        public HashSet<CodeBitRange> List { get; set; }

        public BitRangeList()
        {
            List = new HashSet<CodeBitRange>();
        }

        /// <summary>
        /// Order plays no part because both sides are sets, so two lists holding ranges with the
        /// same start, end and offset are equal even when the range objects differ.
        /// </summary>
        public override bool Equals(object other)
        {
            BitRangeList bitMapOther = other as BitRangeList;
            if (bitMapOther == null)
            {
                return false;
            }

            // Sets of equal size where the other set is contained in this one are equal.
            if (List.Count != bitMapOther.List.Count)
            {
                return false;
            }

            foreach (var currBitRange in bitMapOther.List)
            {
                if (!List.Contains(currBitRange))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            int result = 0;

            // XOR of the item hashes does not depend on iteration order, so two equal sets hash
            // alike, and an empty set hashes to 0.
            foreach (var currBitRange in List)
            {
                result ^= currBitRange.GetHashCode();
            }

            return result;
        }
    }

    public class CodeBitRange
    {
        public int BitStartRange { get; private set; }

        public int BitEndRange { get; private set; }

        public uint Offset { get; private set; }

        public uint Mask { get; private set; }

        public CodeBitRange(int bitStartRange, int bitEndRange, uint offset)
        {
            BitStartRange = bitStartRange;
            BitEndRange = bitEndRange;
            Offset = offset;

            // Compute mask
            Mask = UInt32.MaxValue;

            // Clears bits BitStartRange through BitEndRange inclusive. Example: start 2 and end 4
            // clear the bits worth 4, 8 and 16, so Mask becomes 0xFFFFFFE3. When start is greater
            // than end the loop never runs and Mask stays all ones.
            for (int i = bitStartRange; i <= bitEndRange; i++)
            {
                // Compute current power:
                // Ex: i = 0, then: pow = 2^0 = 1
                //     i = 2, then: pow = 2^2 = 4
                uint pow = (uint)(Math.Pow(2, i));

                // Negate mask for specific bit
                Mask &= ~pow;
            }
        }

        public override bool Equals(object obj)
        {
            CodeBitRange other = (obj as CodeBitRange);
            if (other == null)
            {
                return false;
            }

            // Mask is left out because it follows entirely from the start and end bits.
            return this.BitStartRange.Equals(other.BitStartRange) &&
                   this.BitEndRange.Equals(other.BitEndRange) &&
                   this.Offset.Equals(other.Offset);
        }

        public override int GetHashCode()
        {
            return this.BitStartRange.GetHashCode() ^ this.BitEndRange.GetHashCode() ^ this.Offset.GetHashCode();
        }
    }

    public class CodeIndexing
    {
        public string SectionName { get; private set; }

        public CodeBitRange BitRange { get; private set; }

        public uint ValueStartRange { get; private set; }

        public uint ValueEndRange { get; private set; }

        public uint Offset { get; private set; }

        public CodeIndexing(string sectionName, CodeBitRange bitRange, uint valueStartRange, uint valueEndRange, uint offset)
        {
            BitRange = bitRange;
            ValueStartRange = valueStartRange;
            ValueEndRange = valueEndRange;
            SectionName = sectionName;
            Offset = offset;
        }
    }
}
