/*
 * Holds a measurement location's ID, name, description and owning site as plain settable
 * properties; the constructors set everything but the description.
 */
namespace FENROBEX.Node.Common
{
	public class MeasurementLocation
	{
		private int _ID;
		private string _LocationName;
		private string _LocationDescription;
		private MeasurementSiteInfo _Site;

		public string LocationDescription
		{
			get { return _LocationDescription; }
			set { _LocationDescription = value; }
		}

		public string LocationName
		{
			get { return _LocationName; }
			set { _LocationName = value; }
		}

		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		public MeasurementSiteInfo Site
		{
			get { return _Site; }
			set { _Site = value; }
		}

		public MeasurementLocation(int id, MeasurementSiteInfo site, string locatoinName)
		{
			_ID = id;
			_Site = site;
			_LocationName = locatoinName;
		}

		public MeasurementLocation(MeasurementSiteInfo site, string locatoinName)
		{
			// Without an ID argument, the location gets 0.
			_ID = 0;
			_Site = site;
			_LocationName = locatoinName;
		}
	}
}
