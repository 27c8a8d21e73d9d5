/*
 * Defines int-backed, serializable enums for serial-line flow control and parity, with every
 * member marked EnumMember and SMSParity numbered 0–4 in the same order as System.IO.Ports.Parity.
 */
namespace FENROBEX.Server.Common.Server.SMS
{
  #region SMS Flow Control Enum
	[System.Runtime.Serialization.DataContract]
	public enum SMSFlowControl : int
  {
		[System.Runtime.Serialization.EnumMember]
		None = 0,
		/// <summary>
		/// Hardware is 1 here, but System.IO.Ports.Handshake puts XOnXOff at 1, so this enum does
		/// not cast directly onto Handshake.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		Hardware = 1,
		[System.Runtime.Serialization.EnumMember]
		Xon_Xoff = 2
  }
  #endregion

  #region SMS Parity Enum
	[System.Runtime.Serialization.DataContract]
	public enum SMSParity : int
  {
		[System.Runtime.Serialization.EnumMember]
		None = 0,
		[System.Runtime.Serialization.EnumMember]
		Odd = 1,
		[System.Runtime.Serialization.EnumMember]
		Even = 2,
		[System.Runtime.Serialization.EnumMember]
		Mark = 3,
		[System.Runtime.Serialization.EnumMember]
		Space = 4
  }
  #endregion
}
