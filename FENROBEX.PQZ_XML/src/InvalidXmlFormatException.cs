using System;

namespace FENROBEX.PQZxml
{
	/// <summary>
	/// Xmlのフォーマットが不正なときに投げる例外
	/// </summary>
	public class InvalidXmlFormatException : Exception
	{
		//===== デフォルトコンストラクタ =====//
		public InvalidXmlFormatException() { }

		//===== コンストラクタ =====//
		public InvalidXmlFormatException(Exception prmInnerException)
			: base("InvalidXmlFormat", prmInnerException) { }

		//===== コンストラクタ =====//
		public InvalidXmlFormatException(string prmMessage)
			: base(prmMessage) { }

		//===== コンストラクタ =====//
		public InvalidXmlFormatException(string prmMessage, Exception prmInnerException)
			: base(prmMessage, prmInnerException) { }

	}
}
