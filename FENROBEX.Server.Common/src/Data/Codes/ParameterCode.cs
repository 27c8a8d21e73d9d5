/*
 * Abstract base for parameter codes, holding a name, group, attribute, quantity unit, averaging
 * type and summary flag. Equality ignores the name and treats a MinMaxAvg attribute as matching
 * any attribute, while ordering uses only the name.
 */
using System;
using System.Xml.Serialization;

namespace FENROBEX.Server.Common.Data.Codes
{
	/// <summary>
	///  The Base class for all parameter codes
	/// </summary>
	public abstract class ParameterCode  : IComparable
		, ICloneable
	{
		#region Construction

		protected readonly string _CodeName;
		protected CodesGroup _Group;
		protected CodesAttribute _AvailableAttribute;
		protected readonly CodesQuantityUnit _QuantityUnit;
		protected bool _HasSummaryData;
		protected AvgCalculationType _AvgType;

		protected ParameterCode(string CodeName, CodesGroup CodeGroup, CodesAttribute CodeAvailableAttribute,
			                      CodesQuantityUnit CodeQuantityUnit, AvgCalculationType AvgType)
		{
			_CodeName = CodeName;
			_Group = CodeGroup;
			_AvailableAttribute = CodeAvailableAttribute;
			_QuantityUnit = CodeQuantityUnit;
			// The full constructor always marks a code as having summary data; the HasSummaryData
			// setter can clear it afterwards.
			_HasSummaryData = true;
			_AvgType = AvgType;
		}

		/// <summary>
		/// Leaves every field at its default: a null name, a false summary flag and default enum
		/// values.
		/// </summary>
		protected ParameterCode() 
		{
		}

		#endregion Construction

		#region Properties

		/// <summary>
		/// Virtual so that derived codes can return a different code; by default it is the same as
		/// CodeName.
		/// </summary>
		public virtual string PQSCADACode
		{
			get { return _CodeName; }
		}

		public string CodeName
		{
			get { return _CodeName; }
		}

		public CodesGroup Group
		{
			get { return _Group; }
			set { _Group = value; }
		}

		public CodesAttribute ParameterAttribute
		{
			get { return _AvailableAttribute; }
			set { _AvailableAttribute = value; }
		}

		public CodesQuantityUnit QuantityUnit
		{
			get { return _QuantityUnit; }
		}

		public bool HasSummaryData
		{
			get { return _HasSummaryData; }
			set { _HasSummaryData = value; }
		}

		public AvgCalculationType AvgType
		{
			get { return _AvgType; }
		}

		#endregion Properties

		/// <summary>
		/// Returns the code of the parameter and its attribute as string.
		/// </summary>
		/// <returns>A string, containing code and attribute of this paramater code.</returns>
		public override string ToString()
		{
			string AttribString = ParameterAttribute.ToString();
			// For example, CodeName "V" with attribute MinMaxAvg gives "V_MinMaxAvg".
			return _CodeName + "_" + AttribString;
		}

		public override int GetHashCode()
		{
			// Only group and unit feed the hash, because Equals can treat different attributes as
			// equal; codes that compare equal therefore share a hash.
			return Group.GetHashCode() ^ QuantityUnit.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// Any other type, including null, raises an exception instead of returning false.
			if (!(obj is ParameterCode))
			{
				throw new ArrayTypeMismatchException("The object must be of type ParameterCode");
			}

			ParameterCode PCode = (ParameterCode)obj;
			CodesGroup CodeGrp = PCode.Group;
			CodesAttribute CodeAttr = PCode.ParameterAttribute;
			CodesQuantityUnit CodeQuantity = PCode.QuantityUnit;

			if (Group != CodeGrp)
			{
				return false;
			}
			// MinMaxAvg on either side matches any attribute, so a MinMaxAvg code equals any code
			// with the same group and unit. CodeName is never compared.
			if (ParameterAttribute != CodeAttr &&
				ParameterAttribute != CodesAttribute.MinMaxAvg && CodeAttr != CodesAttribute.MinMaxAvg)
			{
				return false;
			}

			if (QuantityUnit != CodeQuantity)
			{
				return false;
			}

			return true;
		}

		public static bool operator ==(ParameterCode P1, ParameterCode P2)
		{
			if (ReferenceEquals(P1, P2))
			{
				return true;
			}
            if (ReferenceEquals(P1, null) || ReferenceEquals(P2, null))
			{
				return false;
			}
			// Unlike Equals, the operator also requires both objects to be of the same runtime
			// subclass.
			Type T1 = P1.GetType();
			Type T2 = P2.GetType();
			if (!T1.Equals(T2))
			{
				return false;
			}

			return P1.Equals(P2);
		}

		public static bool operator !=(ParameterCode P1, ParameterCode P2)
		{
			return !(P1 == P2);
		}
		
		public virtual object Clone()
		{
			throw new NotImplementedException();
		}

		public int CompareTo(object obj)
		{
			if (!(obj is ParameterCode))
			{
				throw new ArrayTypeMismatchException("The object must be of type ParameterCode");
			}

			ParameterCode PCode = (ParameterCode)obj;
			string ReferenceStr = PCode.CodeName ;
			// The argument's name is compared against this one's, so sorting with this method
			// orders codes by CodeName in reverse.
			return ReferenceStr.CompareTo(_CodeName);
			
		}
	}
}
