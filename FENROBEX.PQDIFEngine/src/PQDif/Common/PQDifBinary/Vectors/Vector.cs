/*
 * Base vector record holding IPQDIFData elements, serialized as a 4-byte element count followed by
 * each element's own encoding. DataSize and ToByteArray follow the same layout as Write by summing
 * element sizes or concatenating element bytes; the typed subclasses override these members with
 * their own value lists.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.PQDif.Common.PQDifBinary.Vectors
{
	public class Vector : IPQDIFData
	{
        public virtual List<BaseValue> ToBaseValues()
        {
            return new List<BaseValue>();
        }

		public Vector()
		{
		}

		protected IList<IPQDIFData> m_elements = new List<IPQDIFData>();

		public virtual int Count
		{
			get
			{
				return m_elements.Count;
			}
		}

		public virtual IList<IPQDIFData> Elements
		{
			get
			{
				return m_elements;
			}
			set
			{
				// Replaces the list reference itself; later Count, Write and size calls use the
				// new list.
				m_elements = value;
			}
		}

		public virtual void Write(System.IO.BinaryWriter bw)
		{
			bw.Write(m_elements.Count);
			foreach (var e in m_elements)
			{
				e.Write(bw);
			}
		}

		public virtual int DataSize
		{
			get
			{
				// 4 covers the count prefix, e.g. two 8-byte elements give 20.
				int ret = 4;

				foreach (var e in m_elements)
				{
					ret += e.DataSize;
				}

				return ret;
			}
		}

		public int GetFullDataSize()
		{
			return this.DataSize;
		}

		public virtual byte[] ToByteArray()
		{
			List<byte> b = new List<byte>();
			b.AddRange(BitConverter.GetBytes(m_elements.Count));
			foreach (var d in m_elements)
			{
				b.AddRange(d.ToByteArray());
			}

			return b.ToArray();
		}

		public virtual RecordType DataType
		{
			get { return RecordType.Vector; }
		}

		public virtual PhysicalDataType PhysicalDataType
		{
			get
			{
				// Empty vectors report NONE; otherwise the first element alone decides.
				if (Count < 1)
					return PhysicalDataType.NONE;
				else
					return Elements[0].PhysicalDataType;
				
			}
		}
	}
}
