/*
 * Maps single byte codes to small fixed-shape byte tables and shares them through one lazily built
 * instance. CharsMap takes every byte from 0x21 ('!') to 0x9F to an eight-row by six-column grid
 * of 0 and 1 values. CharsSpecialMap takes the bytes 0xA0 to 0xB1 to four two-byte arrays of
 * numbers. The private constructor fills both dictionaries completely, and only the Instance
 * getter calls it, using double-checked locking on _Lock. Callers get the same object from
 * Instance and read the public fields directly, so anything one caller changes in a dictionary or
 * an inner array is seen by all of them.
 */
using System.Collections.Generic;

namespace FENROBEX.Telbetec.Gateway.DataStructures
{
    /// <summary>
    /// Beyond the Instance getter the class has no behaviour, so lookups are left to callers: index
    /// a dictionary by byte, then index the returned jagged array by row and column. For example,
    /// CharsMap[(byte)'A'] returns eight row arrays, and CharsMap[(byte)'A'][4][0] reads the first
    /// value of the fifth row, which is 1 in the table below.
    /// </summary>
    public class CharsMapLCD
    {
        /// <summary>
        /// Being private, this constructor cannot be called from outside the class, and inside it
        /// only the Instance getter calls it, so each successful run produces the single shared
        /// object. Every entry goes in through Dictionary.Add, which throws ArgumentException when
        /// the key already exists. Listing a second entry under a byte that is already present
        /// therefore makes the whole constructor fail. Inside Instance that exception leaves the
        /// getter before _Instance is assigned, so the field stays null and every later access
        /// retries the construction and fails the same way.
        /// </summary>
        private CharsMapLCD()
        {
            // This dictionary must exist before the Adds that follow, since each of them writes
            // into it. It ends with 127 entries, one for each byte from 0x21 through 0x9F with
            // none skipped. Bytes 0x00 to 0x20, including the space at 0x20, are not keys here,
            // and neither is any byte from 0xA0 up. A lookup for such a byte has to go to
            // CharsSpecialMap or handle the missing key: the indexer throws KeyNotFoundException
            // and TryGetValue returns false.
            this.CharsMap = new Dictionary<byte, byte[][]>();
            // Each value here is a jagged array of eight rows, and each row is its own array of
            // six bytes holding only 0 or 1. Callers index it as [row][column], with row 0 listed
            // first and column 0 first within a row, so valid indexes are 0 to 7 and 0 to 5;
            // anything outside throws IndexOutOfRangeException. In every entry of this table the
            // eighth row (index 7) and the sixth column (index 5) are all zeros. Each key is a
            // char literal cast to byte, so '!' becomes 0x21 (33).
            this.CharsMap.Add((byte)'!', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Inside single quotes a double quote needs no escape, so this literal casts to key
            // 0x22 (34), the next byte after '!'.
            this.CharsMap.Add((byte)'"', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x23 (35). Rows 2 and 4 here are identical in content but are separate arrays,
            // so writing into one of them through CharsMap leaves the other unchanged.
            this.CharsMap.Add((byte)'#', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'$', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'%', new byte[][] {
                new byte[] { 1, 1, 0, 0, 0, 0 },
                new byte[] { 1, 1, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 0, 0, 0, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x26 (38). Like every entry, this one must keep exactly eight rows of six
            // values: code that indexes row 7 or column 5 of any glyph would go out of range on a
            // shorter array.
            this.CharsMap.Add((byte)'&', new byte[][] {
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // A single quote inside a char literal has to be escaped as '\'', and the key it casts
            // to is 0x27 (39).
            this.CharsMap.Add((byte)'\'', new byte[][] {
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'(', new byte[][] {
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)')', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x2A (42). Here rows 6 and 7 are both all zero, so only rows 1 to 5 hold set
            // values.
            this.CharsMap.Add((byte)'*', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x2B (43). Row 3 here holds the same values as row 3 of the '-' entry,
            // {1,1,1,1,1,0}, but each row is a new byte[]. Editing this entry's row therefore
            // never changes the other one.
            this.CharsMap.Add((byte)'+', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)',', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Worked read of this entry: every row except row 3 is all zero, and row 3 is
            // {1,1,1,1,1,0}. So CharsMap[(byte)'-'][3][c] is 1 for c from 0 to 4 and 0 at c = 5.
            // The key is 0x2D (45).
            this.CharsMap.Add((byte)'-', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x2E (46). Its only 1s are the four cells at rows 5 and 6, columns 1 and 2,
            // which makes it a quick reference for checking that a row-and-column read is oriented
            // the right way.
            this.CharsMap.Add((byte)'.', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x2F (47). It is the last entry before the digit run that starts at 0x30.
            this.CharsMap.Add((byte)'/', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // The digits '0' to '9' take keys 0x30 to 0x39 (48 to 57). A digit value d from 0 to 9
            // maps to its entry through the key (byte)('0' + d); for d = 7 that is 48 + 7 = 55,
            // the key of the '7' entry below.
            this.CharsMap.Add((byte)'0', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 1, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x31 (49). Each digit entry has 1s confined to rows 0 to 6 and columns 0 to 4,
            // the same bounds the letters use.
            this.CharsMap.Add((byte)'1', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'2', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'3', new byte[][] {
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'4', new byte[][] {
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 1, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x35 (53). Its row 0, {1,1,1,1,1,0}, is identical to row 0 of the '3' and '7'
            // entries, but the three rows are distinct arrays.
            this.CharsMap.Add((byte)'5', new byte[][] {
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'6', new byte[][] {
                new byte[] { 0, 0, 1, 1, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'7', new byte[][] {
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'8', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // '9' at 0x39 (57) closes the digit run. The next key, ':' at 0x3A, follows directly,
            // so no byte in between lacks an entry.
            this.CharsMap.Add((byte)'9', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });

            // Keys 0x3A to 0x40 (':' to '@') fill the span between the digits and the capitals.
            // Each of them is needed to keep CharsMap's keys unbroken from 0x21 to 0x9F; dropping
            // one would leave a byte that neither dictionary holds.
            this.CharsMap.Add((byte)':', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)';', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'<', new byte[][] {
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x3D (61). Only rows 2 and 4 contain 1s, each set at columns 0 to 4.
            this.CharsMap.Add((byte)'=', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'>', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'?', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // '@' is 0x40 (64), the byte just below 'A', so the capital range that follows starts
            // at 65.
            this.CharsMap.Add((byte)'@', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });

            // Capitals 'A' to 'Z' take keys 0x41 to 0x5A (65 to 90). Each is 32 below its
            // lower-case counterpart, so (byte)'a' - 32 = 97 - 32 = 65 reaches this entry. The two
            // cases are stored as separate, independent grids.
            this.CharsMap.Add((byte)'A', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'B', new byte[][] {
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'C', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'D', new byte[][] {
                new byte[] { 1, 1, 1, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'E', new byte[][] {
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'F', new byte[][] {
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'G', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'H', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'I', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'J', new byte[][] {
                new byte[] { 0, 0, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'K', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x4C (76). Column 0 is 1 in rows 0 to 6, and row 6 is also set across columns 0
            // to 4, which shows that a single cell can be reached along both its row and its
            // column.
            this.CharsMap.Add((byte)'L', new byte[][] {
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'M', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 0, 1, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'N', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 0, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'O', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'P', new byte[][] {
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'Q', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'R', new byte[][] {
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'S', new byte[][] {
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x54 (84). After row 0, only column 2 carries 1s, in rows 1 to 6.
            this.CharsMap.Add((byte)'T', new byte[][] {
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'U', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'V', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'W', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'X', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'Y', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // 'Z' at 0x5A (90) ends the capitals. The keys after it, 0x5B to 0x60, fall between
            // the two letter ranges.
            this.CharsMap.Add((byte)'Z', new byte[][] {
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });

            // Key 0x5B (91), the first of six entries lying between 'Z' and 'a'.
            this.CharsMap.Add((byte)'[', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // A backslash has to be written as '\\' inside a char literal. The resulting key is
            // 0x5C (92).
            this.CharsMap.Add((byte)'\\', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)']', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'^', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x5F (95). Row 6 is the only row with 1s here, since row 7 is all zero in every
            // entry.
            this.CharsMap.Add((byte)'_', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x60 (96), the last byte before the lower-case run.
            this.CharsMap.Add((byte)'`', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });

            // Lower-case 'a' to 'z' take keys 0x61 to 0x7A (97 to 122). Several of them, such as
            // this one, start with two all-zero rows, so their 1s begin at row 2.
            this.CharsMap.Add((byte)'a', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'b', new byte[][] {
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 1, 0, 0 },
                new byte[] { 1, 1, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'c', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'d', new byte[][] {
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'e', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'f', new byte[][] {
                new byte[] { 0, 0, 1, 1, 0, 0 },
                new byte[] { 0, 1, 0, 0, 1, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'g', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'h', new byte[][] {
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 1, 0, 0 },
                new byte[] { 1, 1, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x69 (105). Row 1 is all zero while rows 0 and 2 are not, so the first set row
            // of an entry does not have to be followed directly by more set rows.
            this.CharsMap.Add((byte)'i', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'j', new byte[][] {
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'k', new byte[][] {
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 1, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'l', new byte[][] {
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'m', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'n', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 1, 0, 0 },
                new byte[] { 1, 1, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'o', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'p', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'q', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'r', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 1, 1, 0, 0 },
                new byte[] { 1, 1, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'s', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'t', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 1, 0 },
                new byte[] { 0, 0, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'u', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'v', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'w', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 1, 0, 1, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'x', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'y', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // 'z' at 0x7A (122) ends the lower-case letters, and '{' at 0x7B follows.
            this.CharsMap.Add((byte)'z', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Keys 0x7B to 0x7E (123 to 126) complete the printable ASCII range.
            this.CharsMap.Add((byte)'{', new byte[][] {
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'|', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'}', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x7E (126). Only rows 0 and 1 hold 1s.
            this.CharsMap.Add((byte)'~', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // A \x escape is used because 0x7F has no printable literal. '\x007F' is the char with
            // value 127 and casts to byte 127, the last key below 0x80.
            this.CharsMap.Add((byte)'\x007F', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });

            // From here up to 0x9F the keys are \x escapes cast to byte, giving 128 to 159. Each
            // char is below 0x100, so the cast keeps its value unchanged. These 32 entries use the
            // same eight-by-six layout of 0 and 1 as the ASCII range, so the same [row][column]
            // indexing applies to them.
            this.CharsMap.Add((byte)'\x0080', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0081', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0082', new byte[][] {
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0083', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x84 (132). Rows 2 to 6 here hold the same values as rows 2 to 6 of the 'a'
            // entry, but every row is a separate array, so editing one entry never changes the
            // other.
            this.CharsMap.Add((byte)'\x0084', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0085', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0086', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0087', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0088', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0089', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x8A (138). Rows 2 to 6 match rows 2 to 6 of the 'e' entry in value, and only
            // rows 0 and 1 differ.
            this.CharsMap.Add((byte)'\x008A', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x008B', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x008C', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x008D', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x008E', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x008F', new byte[][] {
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x90 (144). Like its neighbours in this range, the entry sets 1s in rows 0 to 6
            // and leaves row 7 clear.
            this.CharsMap.Add((byte)'\x0090', new byte[][] {
                new byte[] { 0, 0, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0091', new byte[][] {
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 1, 0, 1, 1, 0 },
                new byte[] { 0, 0, 1, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 1, 0, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0092', new byte[][] {
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 1, 1, 1, 1, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0093', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0094', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0095', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0096', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0097', new byte[][] {
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 0, 1, 1, 0, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // Key 0x98 (152). Rows 2 to 6 equal rows 2 to 6 of the 'y' entry, so comparing the two
            // shows which rows are specific to this key.
            this.CharsMap.Add((byte)'\x0098', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x0099', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x009A', new byte[][] {
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x009B', new byte[][] {
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 1, 0, 0, 0, 0, 0 },
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x009C', new byte[][] {
                new byte[] { 0, 0, 1, 1, 0, 0 },
                new byte[] { 0, 1, 0, 0, 1, 0 },
                new byte[] { 1, 1, 1, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 0, 0, 0, 0 },
                new byte[] { 0, 1, 1, 0, 0, 0 },
                new byte[] { 1, 0, 0, 1, 1, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            this.CharsMap.Add((byte)'\x009D', new byte[][] {
                new byte[] { 1, 0, 0, 0, 1, 0 },
                new byte[] { 0, 1, 0, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 1, 1, 1, 0, 0 },
                new byte[] { 0, 0, 1, 0, 0, 0 },
                new byte[] { 0, 0, 0, 0, 0, 0 },
            });
            // This initializer and the next put the opening brace on its own line, but they build
            // the same structure: eight rows of six values, with the last row and last column
            // zero.
            this.CharsMap.Add((byte)'\x009E', new byte[][]
            {
                new byte[] {1, 1, 0, 0, 0, 0},
                new byte[] {1, 0, 1, 0, 0, 0},
                new byte[] {1, 0, 1, 1, 0, 0},
                new byte[] {1, 1, 0, 1, 0, 0},
                new byte[] {1, 0, 1, 1, 1, 0},
                new byte[] {1, 0, 0, 1, 0, 0},
                new byte[] {1, 0, 0, 1, 1, 0},
                new byte[] {0, 0, 0, 0, 0, 0},
            });
            // 0x9F (159) is the highest key in CharsMap. The next byte, 0xA0, is the lowest key in
            // CharsSpecialMap, so the two tables share no key and together cover 0x21 through 0xB1
            // without a gap.
            this.CharsMap.Add((byte)'\x009F', new byte[][]
{
                new byte[] {0, 0, 0, 1, 1, 0},
                new byte[] {0, 0, 1, 0, 0, 0},
                new byte[] {0, 1, 1, 1, 0, 0},
                new byte[] {0, 0, 1, 0, 0, 0},
                new byte[] {0, 0, 1, 0, 0, 0},
                new byte[] {0, 0, 1, 0, 0, 0},
                new byte[] {0, 1, 0, 0, 0, 0},
                new byte[] {0, 0, 0, 0, 0, 0},
});


            // This second table is built only after CharsMap is complete. Its values have a
            // different shape: each is an array of four inner arrays of two bytes, so valid
            // indexes are [0..3][0..1]. Code that reads both dictionaries has to know which one a
            // byte came from rather than index them alike. The table has 18 entries keyed 0xA0
            // through 0xB1 (160 through 177), and every number in it lies between 0 and 63.
            this.CharsSpecialMap = new Dictionary<byte, byte[][]>();
            // Worked read: CharsSpecialMap[0xA0] holds four pairs. [0][1] is 21 and [3] is {42,
            // 0}, so [3][1] is 0. The key (byte)'\x00A0' is 160.
            this.CharsSpecialMap.Add((byte)'\x00A0', new byte[][] { // 00A0   не разрывающийся пробел
                new byte[] { 42, 21 }, new byte[] { 42, 21 }, new byte[] { 42, 21 }, new byte[] { 42, 0 }
            });
            // This initializer starts on the line after the key but yields the same four-pair
            // array. Like 0xA0 and 0xA2, its last pair is {42, 0}.
            this.CharsSpecialMap.Add((byte)'\x00A1',
                new byte[][] { // 00A1   перевёрнутый восклицательный знак
                new byte[] { 42, 31 }, new byte[] { 48, 16 }, new byte[] { 48, 31 }, new byte[] { 42, 0 }
            });
            this.CharsSpecialMap.Add((byte)'\x00A2', new byte[][] { // 00A2   знак цента
            new byte[] { 42, 63 }, new byte[] { 2, 3 }, new byte[] { 2, 63 }, new byte[] { 42, 0 }
            });
            // Key 0xA3 (163). Its first and last pairs both begin with 63, as do those of 0xA4 and
            // 0xAC to 0xAE.
            this.CharsSpecialMap.Add((byte)'\x00A3',
                new byte[][] { // 00A3   отбивка
                new byte[] { 63, 33 }, new byte[] { 47, 35 }, new byte[] { 47, 33 }, new byte[] { 63, 0 }
            });
            this.CharsSpecialMap.Add((byte)'\x00A4', new byte[][] { // 00A4   валютный знак 
            new byte[] { 63, 63 }, new byte[] { 63, 9 }, new byte[] { 27, 27 }, new byte[] { 63, 0 }
            });
            // Entries 0xA5 through 0xAB all open with the pair {0, 0}, and their second pair
            // starts with 0 too. Every other entry in this table starts with a nonzero first
            // value.
            this.CharsSpecialMap.Add((byte)'\x00A5', new byte[][] { // 00А5   символ ромба
            new byte[] { 0, 0 }, new byte[] { 0, 7 }, new byte[] { 4, 7 }, new byte[] { 5, 7 }
            });
            // 0xA6 (166) has no inline label. Its four pairs still follow the same two-byte shape
            // as its neighbours.
            this.CharsSpecialMap.Add((byte)'\x00A6', new byte[][] {
            new byte[] { 0, 0 }, new byte[] { 0, 7 }, new byte[] { 5, 1 }, new byte[] { 1, 1 }
            });
            this.CharsSpecialMap.Add((byte)'\x00A7', new byte[][] { // 00А7  двухстрочный квадратик
            new byte[] { 0, 0 }, new byte[] { 0, 7 }, new byte[] { 5, 7 }, new byte[] { 5, 7 }
            });
            this.CharsSpecialMap.Add((byte)'\x00A8', new byte[][] { // 00А8  одностр квадратик внизу
            new byte[] { 0, 0 }, new byte[] { 0, 7 }, new byte[] { 5, 7 }, new byte[] { 1, 7 }
            });
            // Key 0xA9 (169). Here the third pair, {53, 21}, has the largest first value among the
            // seven entries that open with {0, 0}.
            this.CharsSpecialMap.Add((byte)'\x00A9', new byte[][] {// 00А9  грамофон
                new byte[] { 0, 0 }, new byte[] { 0, 23 }, new byte[] { 53, 21 }, new byte[] { 21, 23 }
            });
            this.CharsSpecialMap.Add((byte)'\x00AA', new byte[][] {// 00AA завиток
                new byte[] { 0, 0 }, new byte[] { 0, 18 }, new byte[] { 54, 18 }, new byte[] { 18, 18 }
            });
            this.CharsSpecialMap.Add((byte)'\x00AB', new byte[][] {// 00АB   две двухстр
                new byte[] { 0, 0 }, new byte[] { 0, 23 }, new byte[] { 49, 23 }, new byte[] { 20, 23 }
            });
            // From 0xAC on, entries again start with a nonzero pair. All eleven entries outside
            // the 0xA5 to 0xAB span end with a pair whose second value is 0, while none of the
            // seven inside it do.
            this.CharsSpecialMap.Add((byte)'\x00AC', new byte[][] {// 00AC   прямоугольник
                new byte[] { 63, 29 }, new byte[] { 9, 21 }, new byte[] { 29, 29 }, new byte[] { 63, 0 }
            });

            // Key 0xAD (173). Its second and third pairs, {31, 31} and {31, 3}, share their first
            // value.
            this.CharsSpecialMap.Add((byte)'\x00AD', new byte[][] {// 00AD   уголок снизу влево
                new byte[] { 63, 31 }, new byte[] { 31, 31 }, new byte[] { 31, 3 }, new byte[] { 63, 0 }
            });

            // Key 0xAE (174). It differs from 0xAD only in the second value of its first and third
            // pairs, 35 instead of 31 and 3.
            this.CharsSpecialMap.Add((byte)'\x00AE', new byte[][] {// 00AE   уголок снизу вправо
                new byte[] { 63, 35 }, new byte[] { 31, 31 }, new byte[] { 31, 35 }, new byte[] { 63, 0 }
            });

            // Key 0xAF (175). It opens with {32, 32}, the same first pair as 0xB0 that follows.
            this.CharsSpecialMap.Add((byte)'\x00AF', new byte[][] {// 00AF   Левая чечква
                 new byte[] { 32, 32 }, new byte[] { 38, 33 }, new byte[] { 39, 41 }, new byte[] { 39, 0 }
            });

            // Key 0xB0 (176). Only its last three pairs differ from 0xAF.
            this.CharsSpecialMap.Add((byte)'\x00B0', new byte[][] {// 00B0   Правая чечква
             new byte[] { 32, 32 }, new byte[] { 38, 41 }, new byte[] { 41, 41 }, new byte[] { 38, 0 }
            });

            // 0xB1 (177) is the highest key in either table. Any byte from 0xB2 to 0xFF is a key
            // in neither dictionary, so a lookup for it hits the missing-key case.
            this.CharsSpecialMap.Add((byte)'\x00B1', new byte[][] {// 00B1   квадрат для прогресса
            new byte[] { 1, 1 }, new byte[] { 1, 1 }, new byte[] { 1, 1 }, new byte[] { 1, 0 }
            });

        }

        /// <summary>
        /// This is a public, mutable field rather than a property. The single instance hands the
        /// same Dictionary to every caller, so an Add, a Remove, or a write into an inner row
        /// through it changes what all later readers see. Inside this class it is assigned only
        /// once, in the constructor.
        /// </summary>
        public Dictionary<byte, byte[][]> CharsMap;
        /// <summary>
        /// Shared in the same way as CharsMap and assigned once, after CharsMap is fully filled.
        /// Its values hold four two-byte pairs, not eight six-byte rows.
        /// </summary>
        public Dictionary<byte, byte[][]> CharsSpecialMap;

        /// <summary>
        /// It is volatile so that the unlocked read in Instance cannot see the reference before the
        /// constructor's writes to both dictionaries are visible. With the second null check under
        /// _Lock this forms double-checked locking. It starts null, Instance sets it once, and this
        /// class never clears it.
        /// </summary>
        private static volatile CharsMapLCD _Instance = null;
        /// <summary>
        /// A private object that only Instance locks on, so no code outside the class can take the
        /// same lock and hold up the first construction.
        /// </summary>
        private static readonly object _Lock = new object();

        /// <summary>
        /// Returns the one shared object and builds it on first access. Every caller gets the same
        /// reference, so the 145 entries of the two dictionaries are built once and then reused.
        /// </summary>
        public static CharsMapLCD Instance
        {
            get
            {
                // Fast path: once _Instance is set, later calls return it without taking the lock.
                if (_Instance == null)
                {
                    // Two threads can both pass the first check while _Instance is still null. The
                    // lock lets only one of them at a time continue into the block.
                    lock (_Lock)
                    {
                        // This second check runs under the lock because a thread that waited may
                        // find the other thread has already built the object. Without it the
                        // constructor would run again and the two callers could hold different
                        // objects.
                        if (_Instance == null)
                        {
                            // The reference is stored only after the constructor returns. A
                            // constructor that throws therefore leaves _Instance null, and the
                            // exception reaches the caller of Instance.
                            _Instance = new CharsMapLCD();
                        }
                    }
                }

                // Both the fast path and the locked path end here. _Instance is non-null at this
                // point, because a failed construction would have thrown before reaching this
                // line.
                return _Instance;
            }
        }

    }
}
