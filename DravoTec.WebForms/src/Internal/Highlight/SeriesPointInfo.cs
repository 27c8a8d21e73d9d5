namespace DravoTec.WebForms.Internal.Highlight
{
	/// <summary>
	/// Stores series/point index pairs.
	/// </summary>
	public sealed class SeriesPointInfo
	{
		/// <summary>
		/// Indexes can hold negative markers: -1 for all, -2 for any label or series, as the
		/// resolvers read them.
		/// </summary>
		int _series, _point;
		/// <summary>
		/// ForcePoint makes resolvers compare against their real series-local index instead of the
		/// given point index.
		/// </summary>
		bool _inBetween, _connectedMarkers, _forcePoint;

		// methods:

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SeriesPointInfo()
		{
		}

		/// <summary>
		/// The series index.
		/// </summary>
		public int Series
		{
			get{return _series;}
			set{_series=value;}
		}

		/// <summary>
		/// The point index.
		/// </summary>
		public int Point
		{
			get{return _point;}
			set{_point=value;}
		}

		/// <summary>
		/// True if the point is in-between.
		/// </summary>
		public bool InBetween
		{
			get{return _inBetween;}
			set{_inBetween=value;}
		}

		/// <summary>
		/// True if markers connect the lines.
		/// </summary>
		public bool ConnectedMarkers
		{
			get{return _connectedMarkers;}
			set{_connectedMarkers=value;}
		}

        /// <summary>
        /// True if point must be used, false otherwise
        /// </summary>
        public bool ForcePoint
        {
            get { return _forcePoint; }
            set { _forcePoint = value; }
        }
	}
}
