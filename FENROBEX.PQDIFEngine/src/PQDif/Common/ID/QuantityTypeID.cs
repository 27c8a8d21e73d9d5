/*
 * Translates between quantity type tags and the fixed GUIDs that stand for them, in both
 * directions. The constructor only creates two empty dictionaries, so
 * PopulateQuantityTypeCollection must be called once before any lookup. That call fills one
 * dictionary keyed by GUID and a mirror dictionary keyed by tag, both from the same seven readonly
 * GUID fields. When a key is unknown, PQDifUtils.RECOVER_FAULTS decides whether the lookup falls
 * back to the waveform entry or throws.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID
{
    public class QuantityTypeID
    {
        #region Variables/field

        /// <summary>
        /// Each tag's GUID is held once here and read by both populate methods, so the two
        /// dictionaries agree on every value. A new quantity type needs a field here plus a line in
        /// each populate method.
        /// </summary>
        private readonly Guid ID_QT_WAVEFORM = new Guid("67F6AF80-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_QT_VALUELOG = new Guid("67F6AF82-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_QT_PHASOR = new Guid("67F6AF81-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_QT_HISTOGRAM = new Guid("67F6AF87-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_QT_XY = new Guid("67F6AF8A-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_QT_RESPONSE = new Guid("67F6AF85-F753-11CF-9D89-0080C72E70A3");
        private readonly Guid ID_QT_MAGDURTIME = new Guid("67F6AF8D-F753-11CF-9D89-0080C72E70A3");

        /// <summary>
        /// The tag-to-GUID dictionary is read only by GetQuantityTypeGuid, and the GUID-to-tag one
        /// by IsContainsGuid and GetQuantityTypeID. Both are empty until population.
        /// </summary>
        private Dictionary<QuantityTypeTag, Guid> QuantityTypeIDCollection;
        private Dictionary<Guid, QuantityTypeTag> QuantityTypeGuidCollection;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public QuantityTypeID()
        {
            QuantityTypeGuidCollection = new Dictionary<Guid, QuantityTypeTag>();
            QuantityTypeIDCollection = new Dictionary<QuantityTypeTag, Guid>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// A second call throws ArgumentException, because Dictionary.Add rejects a key that is
        /// already present.
        /// </summary>
        public void PopulateQuantityTypeCollection()
        {
            PopulateQuantityTypeGuid();
            PopulateQuantityTypeTags();
        }

        public bool IsContainsGuid(Guid guid)
        {
            return QuantityTypeGuidCollection.ContainsKey(guid);
        }

        public Guid GetQuantityTypeGuid(QuantityTypeTag ID)
        {
            // With RECOVER_FAULTS set, an unknown tag yields the waveform GUID, which is itself
            // read from the dictionary. Before population, this path therefore throws
            // KeyNotFoundException as well.
            if (QuantityTypeIDCollection.ContainsKey(ID))
                return QuantityTypeIDCollection[ID];
            else
                if (PQDifUtils.RECOVER_FAULTS)
                return QuantityTypeIDCollection[QuantityTypeTag.ID_QT_WAVEFORM];
            else
                throw new Exception("Collection not contains ID - " + ID.ToString() + "!");
        }

        public QuantityTypeTag GetQuantityTypeID(Guid guid)
        {
            // Unlike the tag lookup, this fallback returns the waveform tag directly without
            // touching the dictionary, so it works even before population.
            if (QuantityTypeGuidCollection.ContainsKey(guid))
                return QuantityTypeGuidCollection[guid];
            else
                if (PQDifUtils.RECOVER_FAULTS)
                return QuantityTypeTag.ID_QT_WAVEFORM;
            else
                throw new Exception("Collection not contains Guid - " + guid.ToString() + "!");
        }

        private void PopulateQuantityTypeTags()
        {
            QuantityTypeIDCollection.Add(QuantityTypeTag.ID_QT_PHASOR, ID_QT_PHASOR);
            QuantityTypeIDCollection.Add(QuantityTypeTag.ID_QT_VALUELOG, ID_QT_VALUELOG);
            QuantityTypeIDCollection.Add(QuantityTypeTag.ID_QT_WAVEFORM, ID_QT_WAVEFORM);
            QuantityTypeIDCollection.Add(QuantityTypeTag.ID_QT_HISTOGRAM, ID_QT_HISTOGRAM);
            QuantityTypeIDCollection.Add(QuantityTypeTag.ID_QT_XY, ID_QT_XY);
            QuantityTypeIDCollection.Add(QuantityTypeTag.ID_QT_RESPONSE, ID_QT_RESPONSE);
            QuantityTypeIDCollection.Add(QuantityTypeTag.ID_QT_MAGDURTIME, ID_QT_MAGDURTIME);
        }

        private void PopulateQuantityTypeGuid()
        {
            QuantityTypeGuidCollection.Add(ID_QT_PHASOR, QuantityTypeTag.ID_QT_PHASOR);
            QuantityTypeGuidCollection.Add(ID_QT_VALUELOG, QuantityTypeTag.ID_QT_VALUELOG);
            QuantityTypeGuidCollection.Add(ID_QT_WAVEFORM, QuantityTypeTag.ID_QT_WAVEFORM);
            QuantityTypeGuidCollection.Add(ID_QT_HISTOGRAM, QuantityTypeTag.ID_QT_HISTOGRAM);
            QuantityTypeGuidCollection.Add(ID_QT_XY, QuantityTypeTag.ID_QT_XY);
            QuantityTypeGuidCollection.Add(ID_QT_RESPONSE, QuantityTypeTag.ID_QT_RESPONSE);
            QuantityTypeGuidCollection.Add(ID_QT_MAGDURTIME, QuantityTypeTag.ID_QT_MAGDURTIME);
        }
        #endregion
    }
}
