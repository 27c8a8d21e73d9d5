using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Results;

using TelroLor;

namespace FENROBEX.Client.PQModule.Services
{
	/// <summary>
	/// מספק את הדרך היחידה לגשת לנתונים
	/// </summary>
	public interface IPQService
	{
		/// <summary>
		/// מקבל נתוני איכות חשמל
		/// </summary>
		/// <param name="parameters">
		/// פרמטרים המכילים בתוכם את כל המידע על המבוקש
		/// </param>
		Task<FENROBEXResultStatusPair<PQData>> GetPQData(ComplianceRequestParametersObject parameters);

		/// <summary>
		/// מתחיל בתהליך טעינת פרמטרים. לאחר סיום הטעינה מחזירה את הנתונים בתוך פונקציית ה-Callback.
		/// </summary>
		void GetMeasurementParameters(
			ServerCompositeKey key,
			Guid componentID,
			IEnumerable<MeasurementParameterBase> parameters,
			PQZDateTime start,
			PQZDateTime end,
			string commplianceParameterName,
			ChartSummaryInfo ChartOption,
			GetMeasurementParametersCallback callback,
			int numberOfWishedPoins = -1,
			List<uint> flaggedEventsIDs = null
		);

		/// <summary>
		/// יצירת דו"ח
		/// </summary>
		/// <param name="settings">הגדרות הדוח המבוקש</param>
		Task GeneratePQReport(GenerateReportParameterSettings settings);

		/// <summary>
		/// Result : Analyzed SummaryData By : CompositeKey
		/// </summary>
		Task<FENROBEXResultStatusPair<ComplianceSummary>> GetComplianceSummary(ServerCompositeKey serverKey, Guid component, string code,
			PQZDateTime start, PQZDateTime end, uint network, uint feeder);

		/// <summary>
		/// Result : Analyzed SummaryData,ValuesByTime Wrap by entity By : CompositeKey
		/// </summary>
		Task<FENROBEXResultStatusPair<Tuple<ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>>> GetComplianceSummaryAndParameterData(ServerCompositeKey serverKey, Guid component, string code,
			PQZDateTime start, PQZDateTime end, uint network, uint feeder, List<MeasurementParameterBase> parametersToSend, int wishPoints);

		/// <summary>
		/// the oldest and newest times of the period
		/// </summary>
		/// <returns>FENROBEXResultStatusPair containing the start and end times</returns>
		Task<FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>> GetAllTimePeriod(ServerCompositeKey serverKey, Guid component);
	}
}
