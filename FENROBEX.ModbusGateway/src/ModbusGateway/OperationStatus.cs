/*
 * Pairs a fixed status code with an editable description as an operation result.
 */
using FENROBEX.AddOn.Views;

namespace FENROBEX.ModbusGateway
{
	public class OperationStatus : IOperationStatus
	{
		public OperationStatus(StatusCode code, string desc)
		{
			StatusCode = code;
			StatusDescription = desc;
		}

		public StatusCode StatusCode { get; private set; }

		public string StatusDescription { get; set; }

		/// <summary>
		/// Builds a fresh instance on every access, so editing one description never changes
		/// another caller's success status.
		/// </summary>
		public static OperationStatus SuccessfullStatus => new OperationStatus(StatusCode.Success, string.Empty);
	}
}
