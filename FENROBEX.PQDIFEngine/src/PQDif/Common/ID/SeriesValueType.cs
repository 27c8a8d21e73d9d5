/*
 * Maps series value type enum members to the fixed GUIDs that identify them, and back again. Each
 * GUID is a readonly instance field, and PopulateSeriesValueTypeCollection copies them into two
 * dictionaries: one keyed by enum member and one keyed by GUID. Both lookup methods read only
 * those dictionaries, never the fields. The constructor leaves the dictionaries empty, so the
 * populate call must come first and may run only once per instance. When a key is missing,
 * PQDifUtils.RECOVER_FAULTS chooses between a fallback value and an exception, and the fallback
 * differs by direction.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Nothing here is static: each instance holds its own GUID fields and dictionaries and must be
    /// populated separately.
    /// </summary>
    public class SeriesValueType
    {
        #region Variables/field

        // Series Type - VAL Guids
        private readonly Guid ID_SERIES_VALUE_TYPE_VAL = new Guid("67F6AF97-F753-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// Every field is paired with the enum member of the same name in both populate methods. A
        /// field left out of those methods is never recognised by IsContainsGuid or by either
        /// lookup.
        /// </summary>
        private readonly Guid ID_SERIES_VALUE_TYPE_TIME = new Guid("C690E862-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_MIN = new Guid("67F6AF98-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_MAX = new Guid("67F6AF99-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_AVG = new Guid("67F6AF9A-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_INST = new Guid("67F6AF9B-F753-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// The phase-angle member and its min, max and average variants are separate entries, so a
        /// lookup for one never returns another. Each variant needs its own line in both populate
        /// methods.
        /// </summary>
        private readonly Guid ID_SERIES_VALUE_TYPE_PHASEANGLE = new Guid("3D786F9D-F76E-11CF-9D89-0080C72E70A3");

        // Series Type - Min-Max-Average Guids
        private readonly Guid ID_SERIES_VALUE_TYPE_PHASEANGLE_MIN = new Guid("DC762340-3C56-11D2-AE44-0060083A2628");
        private readonly Guid ID_SERIES_VALUE_TYPE_PHASEANGLE_MAX = new Guid("DC762341-3C56-11D2-AE44-0060083A2628");
        private readonly Guid ID_SERIES_VALUE_TYPE_PHASEANGLE_AVG = new Guid("DC762342-3C56-11D2-AE44-0060083A2628");

        // Series Type - XY Guids
        private readonly Guid ID_SERIES_VALUE_TYPE_AREA = new Guid("C7825CE0-8ACE-11D3-B92F-0050DA2B1F4D");

        // Series Value Type - GPS
        private readonly Guid ID_SERIES_VALUE_TYPE_LATITUDE = new Guid("C690E864-F755-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// GUID values must be unique across every field in the class, not only within this group.
        /// A repeated value makes Dictionary.Add throw during PopulateSeriesValueTypeGuid.
        /// </summary>
        private readonly Guid ID_SERIES_VALUE_TYPE_DURATION = new Guid("C690E863-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_LONGITUDE = new Guid("C690E865-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_POLARITY = new Guid("C690E866-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_ELLIPSE = new Guid("C690E867-F755-11CF-9D89-0080C72E70A3");

        // Series Value Type - Histogram

        private readonly Guid ID_SERIES_VALUE_TYPE_BINID = new Guid("C690E869-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_BINHIGH = new Guid("C690E86A-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_BINLOW = new Guid("C690E86B-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_XBINHIGH = new Guid("C690E86C-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_XBINLOW = new Guid("C690E86D-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_YBINHIGH = new Guid("C690E86E-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_YBINLOW = new Guid("C690E86F-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_COUNT = new Guid("C690E870-F755-11CF-9D89-0080C72E70A3");

        // Series Value Type - Harmonic
        private readonly Guid ID_SERIES_VALUE_TYPE_TRANSITION = new Guid("5369C260-C347-11D2-923F-00104B2B84B1");
        private readonly Guid ID_SERIES_VALUE_TYPE_PROB = new Guid("6763CC71-17D6-11D4-9F1C-002078E0B723");

        // Series Value Type - ValueLog
        private readonly Guid ID_SERIES_VALUE_TYPE_INTERVAL = new Guid("72E82A40-336C-11D5-A4B3-444553540000");

        // Series Value Type - ValueLog
        private readonly Guid ID_SERIES_VALUE_TYPE_STATUS = new Guid("B82B5C82-55C7-11D5-A4B3-444553540000");

        // Series Value Type - Percentile
        private readonly Guid ID_SERIES_VALUE_TYPE_P1 = new Guid("67F6AF9C-F753-11CF-9D89-0080C72E70A3");
        /// <summary>
        /// The grouping comments only sort the fields for reading; the class registers and looks up
        /// every field in exactly the same way.
        /// </summary>
        private readonly Guid ID_SERIES_VALUE_TYPE_P5 = new Guid("67F6AF9D-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_P10 = new Guid("67F6AF9E-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_P90 = new Guid("67F6AF9F-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_P95 = new Guid("C690E860-F755-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_SERIES_VALUE_TYPE_P99 = new Guid("C690E861-F755-11CF-9D89-0080C72E70A3");

        // Series Value Type - ValueLog
        private readonly Guid ID_SERIES_VALUE_TYPE_FREQUENCY = new Guid("C690E868-F755-11CF-9D89-0080C72E70A3");

        // Series Value Type - Evax
        private readonly Guid ID_SERIES_VALUE_TYPE_SAMPLE = new Guid("80C4A748-2816-11D4-8AB4-004005698D26");

        /// <summary>
        /// Enum-to-GUID direction: filled by PopulateSeriesValueTypeID and read by
        /// GetSeriesValueTypeGuid.
        /// </summary>
        private Dictionary<SeriesValueTypeID, Guid> SeriesValueTypeIDCollection;
        /// <summary>
        /// GUID-to-enum direction: filled by PopulateSeriesValueTypeGuid and read by IsContainsGuid
        /// and GetSeriesValueTypeID. The two directions agree only while both populate methods list
        /// the same pairs.
        /// </summary>
        private Dictionary<Guid, SeriesValueTypeID> SeriesValueTypeGuidCollection;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public SeriesValueType()
        {
            // Only empty dictionaries are created here. Until PopulateSeriesValueTypeCollection
            // runs, IsContainsGuid returns false for every GUID and each lookup takes its
            // missing-key path.
            SeriesValueTypeGuidCollection = new Dictionary<Guid, SeriesValueTypeID>();
            SeriesValueTypeIDCollection = new Dictionary<SeriesValueTypeID, Guid>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The two calls fill independent dictionaries, so their order does not matter. A second
        /// call on the same instance throws ArgumentException at the first repeated Add.
        /// </summary>
        public void PopulateSeriesValueTypeCollection()
        {
            PopulateSeriesValueTypeID();
            PopulateSeriesValueTypeGuid();
        }

        /// <summary>
        /// Lets a caller test a GUID before calling GetSeriesValueTypeID, avoiding both the
        /// exception and the fallback to the plain value type.
        /// </summary>
        public bool IsContainsGuid(Guid guid)
        {
            return SeriesValueTypeGuidCollection.ContainsKey(guid);
        }

        /// <summary>
        /// The result comes solely from SeriesValueTypeIDCollection, so a member listed only in
        /// PopulateSeriesValueTypeGuid is still treated as missing here.
        /// </summary>
        public Guid GetSeriesValueTypeGuid(SeriesValueTypeID ID)
        {
            // A listed member returns its GUID. For an unlisted member, if RECOVER_FAULTS is set,
            // the method returns new Guid() instead of throwing. Otherwise it raises an Exception
            // whose message names the member.
            if (SeriesValueTypeIDCollection.ContainsKey(ID))
                return SeriesValueTypeIDCollection[ID];
            else
                if (PQDifUtils.RECOVER_FAULTS)
                return new Guid();
            else
                throw new Exception("Series Value Type ID Collection not contains requested ID - " + ID.ToString());
        }

        public SeriesValueTypeID GetSeriesValueTypeID(Guid guid)
        {
            // For example, passing the value held in ID_SERIES_VALUE_TYPE_MIN returns
            // SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MIN. An unlisted GUID with RECOVER_FAULTS set
            // returns ID_SERIES_VALUE_TYPE_VAL, so an unknown series is read as a plain value
            // rather than failing. Without the flag, an Exception carrying the GUID text is
            // thrown.
            if (SeriesValueTypeGuidCollection.ContainsKey(guid))
                return SeriesValueTypeGuidCollection[guid];
            else
                if (PQDifUtils.RECOVER_FAULTS)
                return SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL;
            else
                throw new Exception("Series Value Type ID Collection not contains requested Guid - " + guid.ToString());
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if an enum member is listed twice. That stops
        /// population partway, leaving every member after the repeat missing from this dictionary.
        /// </summary>
        private void PopulateSeriesValueTypeID()
        {
            // Adding or removing a type needs a matching line here and in
            // PopulateSeriesValueTypeGuid; otherwise lookups work in only one direction.
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL, ID_SERIES_VALUE_TYPE_VAL);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TIME, ID_SERIES_VALUE_TYPE_TIME);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MIN, ID_SERIES_VALUE_TYPE_MIN);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MAX, ID_SERIES_VALUE_TYPE_MAX);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AVG, ID_SERIES_VALUE_TYPE_AVG);

            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_INST, ID_SERIES_VALUE_TYPE_INST);

            // These lines follow the same order as in PopulateSeriesValueTypeGuid. The order means
            // nothing to the dictionary, but keeping the lists aligned makes a missing pair easy
            // to spot.
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE, ID_SERIES_VALUE_TYPE_PHASEANGLE);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE_MIN, ID_SERIES_VALUE_TYPE_PHASEANGLE_MIN);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE_MAX, ID_SERIES_VALUE_TYPE_PHASEANGLE_MAX);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE_AVG, ID_SERIES_VALUE_TYPE_PHASEANGLE_AVG);

            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AREA, ID_SERIES_VALUE_TYPE_AREA);
            // GPS
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_LATITUDE, ID_SERIES_VALUE_TYPE_LATITUDE);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_DURATION, ID_SERIES_VALUE_TYPE_DURATION);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_LONGITUDE, ID_SERIES_VALUE_TYPE_LONGITUDE);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_POLARITY, ID_SERIES_VALUE_TYPE_POLARITY);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_ELLIPSE, ID_SERIES_VALUE_TYPE_ELLIPSE);
            // Histogram
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_BINID, ID_SERIES_VALUE_TYPE_BINID);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_BINHIGH, ID_SERIES_VALUE_TYPE_BINHIGH);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_BINLOW, ID_SERIES_VALUE_TYPE_BINLOW);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_XBINHIGH, ID_SERIES_VALUE_TYPE_XBINHIGH);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_XBINLOW, ID_SERIES_VALUE_TYPE_XBINLOW);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_YBINHIGH, ID_SERIES_VALUE_TYPE_YBINHIGH);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_YBINLOW, ID_SERIES_VALUE_TYPE_YBINLOW);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_COUNT, ID_SERIES_VALUE_TYPE_COUNT);

            // Harmonic
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TRANSITION, ID_SERIES_VALUE_TYPE_TRANSITION);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PROB, ID_SERIES_VALUE_TYPE_PROB);

            // ValueLog
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_INTERVAL, ID_SERIES_VALUE_TYPE_INTERVAL);

            // ValueLog
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_STATUS, ID_SERIES_VALUE_TYPE_STATUS);

            // Percentile
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P1, ID_SERIES_VALUE_TYPE_P1);
            // Each percentile member, like every other, must appear once here and once in the
            // GUID-keyed method.
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P5, ID_SERIES_VALUE_TYPE_P5);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P10, ID_SERIES_VALUE_TYPE_P10);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P90, ID_SERIES_VALUE_TYPE_P90);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P95, ID_SERIES_VALUE_TYPE_P95);
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P99, ID_SERIES_VALUE_TYPE_P99);

            // ValueLog
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_FREQUENCY, ID_SERIES_VALUE_TYPE_FREQUENCY);

            // Evax
            SeriesValueTypeIDCollection.Add(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_SAMPLE, ID_SERIES_VALUE_TYPE_SAMPLE);
        }

        /// <summary>
        /// Fills the GUID-keyed dictionary. Here a duplicate key means two fields hold equal GUID
        /// values, which makes Add throw ArgumentException during population.
        /// </summary>
        private void PopulateSeriesValueTypeGuid()
        {
            // GetSeriesValueTypeID returns the VAL member on recovery, but that fallback does not
            // read this dictionary, so it works even before population.
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_VAL, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_TIME, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TIME);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_MIN, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MIN);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_MAX, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MAX);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_AVG, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AVG);

            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_INST, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_INST);

            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_PHASEANGLE, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_PHASEANGLE_MIN, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE_MIN);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_PHASEANGLE_MAX, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE_MAX);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_PHASEANGLE_AVG, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PHASEANGLE_AVG);

            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_AREA, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AREA);
            // GPS
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_LATITUDE, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_LATITUDE);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_DURATION, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_DURATION);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_LONGITUDE, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_LONGITUDE);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_POLARITY, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_POLARITY);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_ELLIPSE, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_ELLIPSE);
            // Histogram
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_BINID, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_BINID);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_BINHIGH, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_BINHIGH);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_BINLOW, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_BINLOW);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_XBINHIGH, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_XBINHIGH);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_XBINLOW, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_XBINLOW);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_YBINHIGH, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_YBINHIGH);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_YBINLOW, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_YBINLOW);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_COUNT, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_COUNT);

            // Harmonic
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_TRANSITION, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TRANSITION);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_PROB, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_PROB);

            // ValueLog
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_INTERVAL, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_INTERVAL);

            // ValueLog
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_STATUS, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_STATUS);

            // Percentile
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_P1, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P1);
            // These entries are among the last added. If any earlier Add throws, none of them
            // reach the dictionary, and their GUIDs take the missing-key path in
            // GetSeriesValueTypeID.
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_P5, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P5);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_P10, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P10);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_P90, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P90);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_P95, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P95);
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_P99, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_P99);

            // ValueLog
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_FREQUENCY, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_FREQUENCY);

            // Evax
            SeriesValueTypeGuidCollection.Add(ID_SERIES_VALUE_TYPE_SAMPLE, SeriesValueTypeID.ID_SERIES_VALUE_TYPE_SAMPLE);
        }
        #endregion
    }
}
