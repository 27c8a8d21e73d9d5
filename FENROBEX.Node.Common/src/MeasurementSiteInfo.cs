/*
 * Carries descriptive data about a measurement site: a database ID plus optional location and
 * contact strings. Every string field starts null, and the properties read and write them directly
 * with no checks or formatting, so callers decide what an empty or missing entry means. Both
 * constructors take a location name; the one without an ID sets it to 0.
 */
#region Using Directives


#endregion



namespace FENROBEX.Node.Common
{
	#region Summary
	/// <summary>
	/// This object is used to carry basic info about a measurement site.
	/// </summary>
	#endregion
	public class MeasurementSiteInfo
	{
		#region Data Members

		/// <summary>
		/// Has no initializer; only the constructors set it, to the given id or to 0.
		/// </summary>
		private int _ID;
		/// <summary>
		/// Location strings are free text; nothing here checks or parses them, the GPS coordinates
		/// included.
		/// </summary>
		private string _LocationName			= null;
		private string _LocationDescription		= null;
		private string _LocationCountry			= null;
		private string _LocationGoogleEarthLink	= null;
		private string _LocationGpsCoordinates	= null;
		private string _LocationAddress			= null;

		/// <summary>
		/// Contact strings, like the location ones, default to null and are stored exactly as
		/// given.
		/// </summary>
		private string _ContactName				= null;
		private string _ContactWorkPhone		= null;
		private string _ContactHomePhone		= null;
		private string _ContactCellularPhone	= null;

		#endregion
        #region Public Properties

        public string ContactCellularPhone
        {
            get
            {
                return _ContactCellularPhone;
            }
            set
            {
                _ContactCellularPhone = value;
            }
        }

        public string ContactHomePhone
        {
            get
            {
                return _ContactHomePhone;
            }
            set
            {
                _ContactHomePhone = value;
            }
        }


        public string ContactWorkPhone
        {
            get
            {
                return _ContactWorkPhone;
            }
            set
            {
                _ContactWorkPhone = value;
            }
        }

        public string ContactName
        {
            get
            {
                return _ContactName;
            }
            set
            {
                _ContactName = value;
            }
        }


        public string LocationAddress
        {
            get
            {
                return _LocationAddress;
            }
            set
            {
                _LocationAddress = value;
            }
        }

        public string LocationGpsCoordinates
        {
            get
            {
                return _LocationGpsCoordinates;
            }
            set
            {
                _LocationGpsCoordinates = value;
            }
        }

        public string LocationGoogleEarthLink
        {
            get
            {
                return _LocationGoogleEarthLink;
            }
            set
            {
                _LocationGoogleEarthLink = value;
            }
        }


        public string LocationCountry
        {
            get
            {
                return _LocationCountry;
            }
            set
            {
                _LocationCountry = value;
            }
        }

        public string LocationDescription
        {
            get
            {
                return _LocationDescription;
            }
            set
            {
                _LocationDescription = value;
            }
        }


        public string LocationName
        {
            get
            {
                return _LocationName;
            }
            set
            {
                _LocationName = value;
            }
        }
        /// <summary>
        /// Represents the MeasurementSiteinfo Database's ID.
        /// If it is 0 it is equivalelent with not knowing this info.
        /// </summary>
        public int ID
        {
            get
            {
                return _ID;
            }
            // Any int is accepted, negative values included; only 0 has the meaning given above.
            set
            {
                _ID = value;
            }
        }
        #endregion
        #region Overloaded Constructors

        /// <summary>
        /// Sets only the ID and name; every other field keeps its null default until a property
        /// setter fills it.
        /// </summary>
        public MeasurementSiteInfo(int id, string locatoinName)
        {
            _ID = id;
            _LocationName = locatoinName;
        }

        /// <summary>
        /// Leaves every field except the name at its default, with the ID explicitly 0.
        /// </summary>
        public MeasurementSiteInfo(string locatoinName)
        {
            _ID = 0;
            _LocationName = locatoinName;
        }


        #endregion
	}
}
