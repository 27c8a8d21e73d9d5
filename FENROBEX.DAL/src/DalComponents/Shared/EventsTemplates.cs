using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace FENROBEX.DAL.DalComponents.Shared
{
	/// <summary>
	/// EventsTemplates is used to operate over events templates 
	/// in the system.
	/// </summary>
	public class EventsTemplates : Database.DbDALComponent, IEventsTemplates
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EventsTemplates"/> class.
		/// </summary>
		/// <param name="Parent">Parent DAL.</param>
		public EventsTemplates(Database.DbDAL Parent) : base(Parent) { }

		#region IEventsTemplates

		/// <summary>
		/// Insert event template.
		/// </summary>
		/// <param name="Template">Template.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="Template"/> is a null reference.
		/// </exception>
		public Int32 InsertTemplate(EventTemplate Template)
		{
			if (Template == null)
				throw new ArgumentNullException("Template");
			using (DBFramework.DataAgent prmDataAgent = NewDataAgent())
				return InsertTemplate(Template, prmDataAgent);
		}

		/// <summary>
		/// Insert event template.
		/// </summary>
		/// <param name="Template">Template.</param>
		/// <param name="DataAgent">Data Agent.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="DataAgent"/> or
		/// <paramref name="Template"/> is a null reference.
		/// </exception>
		public virtual Int32 InsertTemplate(EventTemplate Template, DBFramework.DataAgent DataAgent)
		{
			if (DataAgent == null) throw new ArgumentNullException("DataAgent");
			if (Template == null) throw new ArgumentNullException("Template");

			// Parameters and events are sent as one comma-joined string each, so a parameter name
			// containing a comma would be split apart when the list is read back.
			string PrmParameters = StringUtils.CollectionToString(Template.Parameters, ",");
			string PrmEvents = StringUtils.CollectionToString(Template.Events, ",");

			StoredProcedure SP = new StoredProcedure("EvTemplate_INSERT");
			SP.Parameters.AddInputParam("Name", Template.Name);
			SP.Parameters.AddInputParam("LowResolution", Template.LowResolution);
			SP.Parameters.AddInputParam("HighResolution", Template.HighResolution);
			// Margins are stored as raw tick counts (1 tick = 100 ns), so a 2-second margin is
			// sent as 20000000; GetTemplate rebuilds them with TimeSpan.FromTicks, so both sides
			// must keep using ticks.
			SP.Parameters.AddInputParam("PreMargin", Template.PreMargin.Ticks);
			SP.Parameters.AddInputParam("PostMargin", Template.PostMargin.Ticks);
			SP.Parameters.AddInputParam("Parameters", PrmParameters);
			SP.Parameters.AddInputParam("Events", PrmEvents);
			// The duration limit travels as its underlying Int32 value; renumbering the enum
			// members would change what existing rows mean.
			SP.Parameters.AddInputParam("EventDurationLimitation", (Int32)Template.EventDurationLimit);
			// The procedure's return value is read back as the new template ID; without this
			// return parameter the cast below has nothing to read.
			SP.Parameters.AddReturnParam();
			DataAgent.ExecuteNonQuery(SP);
			return (Int32)SP.Parameters.GetReturnParam().Value;
		}

		/// <summary>
		/// Update event template.
		/// </summary>
		/// <param name="Template">Template.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="Template"/> is a null reference.
		/// </exception>
		public void UpdateTemplate(EventTemplate Template)
		{
			if (Template == null)
				throw new ArgumentNullException("Template");
			using (DBFramework.DataAgent prmDataAgent = NewDataAgent())
				UpdateTemplate(Template, prmDataAgent);
		}

		/// <summary>
		/// Update event template.
		/// </summary>
		/// <param name="Template">Template.</param>
		/// <param name="DataAgent">Data Agent.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="DataAgent"/> or
		/// <paramref name="Template"/> is a null reference.
		/// </exception>
		public virtual void UpdateTemplate(EventTemplate Template, DBFramework.DataAgent DataAgent)
		{
			if (DataAgent == null) throw new ArgumentNullException("DataAgent");
			if (Template == null) throw new ArgumentNullException("Template");

			string PrmParameters = StringUtils.CollectionToString(Template.Parameters, ",");
			string PrmEvents = StringUtils.CollectionToString(Template.Events, ",");

			StoredProcedure SP = new StoredProcedure("EvTemplate_UPDATE");
			// Unlike insert, update identifies the row by Template.ID and reads no return value,
			// so a template that was never inserted carries whatever ID it was built with.
			SP.Parameters.AddInputParam("TemplateID", Template.ID);
			SP.Parameters.AddInputParam("Name", Template.Name);
			SP.Parameters.AddInputParam("LowResolution", Template.LowResolution);
			SP.Parameters.AddInputParam("HighResolution", Template.HighResolution);
			SP.Parameters.AddInputParam("PreMargin", Template.PreMargin.Ticks);
			SP.Parameters.AddInputParam("PostMargin", Template.PostMargin.Ticks);
			SP.Parameters.AddInputParam("Parameters", PrmParameters);
			SP.Parameters.AddInputParam("Events", PrmEvents);
			SP.Parameters.AddInputParam("EventDurationLimitation", (Int32)Template.EventDurationLimit);

			DataAgent.ExecuteNonQuery(SP);
		}

		/// <summary>
		/// Delete event template.
		/// </summary>
		/// <param name="TemplateID">Template ID.</param>
		public void DeleteTemplate(Int32 TemplateID)
		{
			using (DBFramework.DataAgent prmDataAgent = NewDataAgent())
				DeleteTemplate(TemplateID, prmDataAgent);
		}

		/// <summary>
		/// Delete event template.
		/// </summary>
		/// <param name="TemplateID">Template ID.</param>
		/// <param name="DataAgent">Data Agent.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="DataAgent"/> is a null reference.
		/// </exception>
		public void DeleteTemplate(Int32 TemplateID, DBFramework.DataAgent DataAgent)
		{
			if (DataAgent == null) throw new ArgumentNullException("DataAgent");
			// Only the header row is deleted by ID; any parameter or event rows for the template
			// are left to the database to handle.
			DeleteQuery eventDelete = new DeleteQuery(
				"EvTemplate_Header",
				"ID",
				TemplateID
			);
			DataAgent.ExecuteNonQuery(eventDelete);
		}

		/// <summary>
		/// Get event template.
		/// </summary>
		/// <param name="TemplateID">Template ID.</param>
		public EventTemplate GetTemplate(Int32 TemplateID)
		{
			using (DBFramework.DataAgent prmDataAgent = NewDataAgent())
				return GetTemplate(TemplateID, prmDataAgent);
		}

		/// <summary>
		/// Get event template.
		/// </summary>
		/// <param name="TemplateID">Template ID.</param>
		/// <param name="DataAgent">Data Agent.</param>
		public EventTemplate GetTemplate(Int32 TemplateID, DBFramework.DataAgent DataAgent)
		{
			StoredProcedure SP = new StoredProcedure("EvTemplate_GET");
			SP.Parameters.AddInputParam("TemplateID", TemplateID);

			// The connection is opened explicitly so the reader stays usable across all three
			// result sets; the finally block closes it even when reading throws.
			DataAgent.OpenConnection();

			try
			{
				using (DbDataReader DataReader = DataAgent.ExecuteReader(SP))
				{
					// Get template.
					if (DataReader.Read())
					{
						EventTemplate Template = new EventTemplate();

						Template.ID = DBFramework.DataAgent.GetDataReaderValue<Int32>(DataReader, "ID");
						Template.Name = DBFramework.DataAgent.GetDataReaderValue<String>(DataReader, "Name");
						Template.LowResolution = DBFramework.DataAgent.GetDataReaderValue<Double>(DataReader, "LowResolution");
						Template.HighResolution = DBFramework.DataAgent.GetDataReaderValue<Double>(DataReader, "HighResolution");
						// Mirrors the tick encoding used on insert and update.
						Template.PreMargin = TimeSpan.FromTicks(DBFramework.DataAgent.GetDataReaderValue<Int64>(DataReader, "PreMargin"));
						Template.PostMargin = TimeSpan.FromTicks(DBFramework.DataAgent.GetDataReaderValue<Int64>(DataReader, "PostMargin"));
						// TryParse ignores failure, so an unreadable stored value leaves
						// EventDurationLimit at its default. A numeric string outside the defined
						// members still parses and yields an undefined enum value.
						Enum.TryParse(DBFramework.DataAgent.GetDataReaderValue<Int32>(DataReader, "EventDurationLimitation").ToString(), out Template.EventDurationLimit);

						// Get parameters.
						DataReader.NextResult();
						while (DataReader.Read())
							Template.Parameters.Add(DBFramework.DataAgent.GetDataReaderValue<String>(DataReader, 0));

						// Get events.
						DataReader.NextResult();
						while (DataReader.Read())
							Template.Events.Add((EventCode)Enum.Parse(typeof(EventCode), DBFramework.DataAgent.GetDataReaderValue<String>(DataReader, 0)));

						return Template;
					}
					else return null;
				}
			}
			finally
			{
				DataAgent.CloseConnection();
			}
		}

		/// <summary>
		/// Get all event templates.
		/// </summary>
		public Dictionary<Int32, String> GetAllTemplates()
		{
			using (DBFramework.DataAgent prmDataAgent = NewDataAgent())
				return GetAllTemplates(prmDataAgent);
		}

		/// <summary>
		/// Get all event templates.
		/// </summary>
		/// <param name="DataAgent">Data agent.</param>
		public Dictionary<Int32, String> GetAllTemplates(DBFramework.DataAgent DataAgent)
		{
			Dictionary<Int32, String> templates = new Dictionary<Int32, String>();

			// The connection is opened here and closed in finally so a failed query does not leave
			// it open on a caller-supplied agent.
			DataAgent.OpenConnection();

			try
			{
				SelectQuery templateSelect = new SelectQuery("SELECT ID, Name FROM EvTemplate_Header");
				using (DbDataReader templateReader = DataAgent.ExecuteReader(templateSelect))
				{
					// Dictionary.Add throws on a repeated ID, so this relies on ID being unique in
					// the header table.
					while (templateReader.Read())
						templates.Add(
							DBFramework.DataAgent.GetDataReaderValue<Int32>(templateReader, 0),
							DBFramework.DataAgent.GetDataReaderValue<String>(templateReader, 1)
						);
				}
			}
			finally
			{
				DataAgent.CloseConnection();
			}

			return templates;
		}
		#endregion
	}
}
