/*
 * Names the exception responses a Modbus device can report, each tagged with a text key and an
 * English display string for localized messages.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.ModbusGateway
{
 	/// <summary>
 	/// Values run from 0 to 9 in declaration order; they are not the numeric exception codes of the
 	/// Modbus protocol, which start at 1 and skip some numbers.
 	/// </summary>
 	internal enum ModbusExceptionEnum
	{
		[LocalizedDescription("Common_ModbusExceptionEnum_Illegal_Function", "Illegal function")]
		IllegalFunction = 0,
		[LocalizedDescription("Common_ModbusExceptionEnum_Illegal_Data_Address", "Illegal data address")]
		IllegalDataAddress = 1,
		[LocalizedDescription("Common_ModbusExceptionEnum_Illegal_Data_Value", "Illegal data value")]
		IllegalDataValue = 2,
		[LocalizedDescription("Common_ModbusExceptionEnum_Slave_Device_Failure", "Slave device failure")]
		SlaveDeviceFailure = 3,
		[LocalizedDescription("Common_ModbusExceptionEnum_Acknowledge", "Acknowledge")]
		Acknowledge = 4,
		[LocalizedDescription("Common_ModbusExceptionEnum_Slave_Device_Busy", "Slave device busy")]
		SlaveDeviceBusy = 5,
		[LocalizedDescription("Common_ModbusExceptionEnum_Negative_Acknowledge", "Negative acknowledge")]
		NegativeAcknowledge = 6,
		[LocalizedDescription("Common_ModbusExceptionEnum_Memory_Parity_Error", "Memory parity error")]
		MemoryParityError = 7,
		[LocalizedDescription("Common_ModbusExceptionEnum_Gateway_Path_Unavailable", "Gateway path unavailable")]
		GatewayPathUnavailable = 8,
		[LocalizedDescription("Common_ModbusExceptionEnum_Gateway_Target_Device_Failed_To_Response",
			"Gateway target device failed to response")]
		GatewayTargetDeviceFailedToResponse = 9,
	}
}
