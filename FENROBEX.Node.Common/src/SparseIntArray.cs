/*
 * Converts between int arrays and byte arrays, four bytes per int, in BitConverter's machine byte
 * order. The reverse drops any trailing one to three bytes, so 10 bytes yield 2 ints.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.Node.Common
{
  public static class SparseIntArray
  {
    public static byte[] IntArrayToByteArray(int[] Data)
    {
      byte[] bytes = new byte[Data.Length * sizeof(int)];
      for (long i = 0, count = Data.Length; i < count; i++)
      {
        byte[] bytesOfInt = BitConverter.GetBytes(Data[i]);
        bytesOfInt.CopyTo(bytes, i * sizeof(int));
      }
      return bytes;
    }

    public static int[] ByteArrayToIntArray(byte[] Data)
    {
      int[] arr = new int[Data.Length >> 2];
      for (int i = 0, len = arr.Length; i < len; i++)
      {
        arr[i] = BitConverter.ToInt32(Data, i << 2);
      }
      return arr;
    }
  }
}
