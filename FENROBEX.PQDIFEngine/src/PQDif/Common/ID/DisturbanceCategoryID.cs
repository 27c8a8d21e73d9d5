/*
 * Translates between DisturbanceCategoryTag values and the Guid that identifies each one, using a
 * Guid-to-tag dictionary and a tag-to-Guid dictionary built from the same 35 readonly Guid fields.
 * A new instance starts with both dictionaries empty, so PopulateDisturbanceCategoryCollection
 * must be called once before any lookup; until then every Guid counts as unknown and every tag
 * lookup misses. IsContainsGuid and GetDisturbanceCategoryID read the Guid-keyed dictionary, while
 * GetDisturbanceCategoryGuid reads the tag-keyed one. Unknown input is answered with the NONE
 * entry, except that a missing tag throws unless PQDifUtils.RECOVER_FAULTS is set.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Each instance owns its own pair of dictionaries and its own copies of the Guid fields, so
    /// every instance has to be populated on its own; nothing is shared between instances.
    /// </summary>
    public class DisturbanceCategoryID
    {
        /// <summary>
        /// Tag-to-Guid direction, read only by GetDisturbanceCategoryGuid; it must hold exactly the
        /// inverse pairs of DisturbanceCategoryGuidCollection so that a round trip from tag to Guid
        /// and back returns the starting tag.
        /// </summary>
        private Dictionary<DisturbanceCategoryTag, Guid> DisturbanceCategoryIDCollection;
        /// <summary>
        /// Guid-to-tag direction, read by IsContainsGuid and GetDisturbanceCategoryID; Guid keys
        /// compare by value, so a Guid read from data with the same 128 bits as one of the fields
        /// below finds its entry.
        /// </summary>
        private Dictionary<Guid, DisturbanceCategoryTag> DisturbanceCategoryGuidCollection;

        /// <summary>
        /// Each Guid field below is paired with the DisturbanceCategoryTag member of the same name
        /// in both populate methods; adding a category means adding a field, an entry in each
        /// populate method and the tag member, and the new Guid must differ from every other one or
        /// Dictionary.Add throws during population.
        /// </summary>
        private readonly Guid ID_DISTURB_1159_NONE                     = new Guid("67F6AF8F-F753-11cf-9D89-0080C72E70A3");
        private readonly Guid ID_DISTURB_1159_TRANSIENT                = new Guid("67F6AF90-F753-11cf-9D89-0080C72E70A3");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_IMPULSIVE      = new Guid("DD56EF60-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO = new Guid("DD56EF61-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO= new Guid("DD56EF63-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI= new Guid("DD56EF64-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_OSCILLATORY    = new Guid("DD56EF65-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ     = new Guid("DD56EF66-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ     = new Guid("DD56EF67-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ    = new Guid("DD56EF68-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR                 = new Guid("67F6AF91-F753-11cf-9D89-0080C72E70A3");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_INSTANT         = new Guid("DD56EF69-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_INSTANT_SAG     = new Guid("DD56EF6A-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL   = new Guid("DD56EF6B-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_MOMENT          = new Guid("DD56EF6C-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT= new Guid("DD56EF6D-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_MOMENT_SAG      = new Guid("DD56EF6E-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL    = new Guid("DD56EF6F-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_TEMP            = new Guid("DD56EF70-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT  = new Guid("DD56EF71-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_TEMP_SAG        = new Guid("DD56EF72-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_SHORTDUR_TEMP_SWELL      = new Guid("DD56EF73-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_LONGDUR                  = new Guid("67F6AF92-F753-11cf-9D89-0080C72E70A3");
        private readonly Guid ID_DISTURB_1159_LONGDUR_INTERRUPT        = new Guid("DD56EF74-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_LONGDUR_SAG              = new Guid("DD56EF75-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_LONGDUR_SWELL            = new Guid("DD56EF76-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_IMBALANCE                = new Guid("DD56EF77-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_POWERFREQVARIATION       = new Guid("DD56EF7E-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_VOLTAGEFLUCTUATION       = new Guid("67F6AF93-F753-11cf-9D89-0080C72E70A3");
        private readonly Guid ID_DISTURB_1159_WAVEDISTORT              = new Guid("67F6AF94-F753-11cf-9D89-0080C72E70A3");
        private readonly Guid ID_DISTURB_1159_WAVEDISTORT_DCOFFSET     = new Guid("DD56EF78-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_WAVEDISTORT_HARMONIC     = new Guid("DD56EF79-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC= new Guid("DD56EF7A-7EDD-11d2-B30A-00609789D193");
        private readonly Guid ID_DISTURB_1159_WAVEDISTORT_NOTCHING     = new Guid("67F6AF95-F753-11cf-9D89-0080C72E70A3");
        private readonly Guid ID_DISTURB_1159_WAVEDISTORT_NOISE        = new Guid("67F6AF96-F753-11cf-9D89-0080C72E70A3");

        /// <summary>
        /// Only allocates the two dictionaries; they stay empty until
        /// PopulateDisturbanceCategoryCollection runs, so a lookup made straight after construction
        /// finds no entries.
        /// </summary>
        public DisturbanceCategoryID()
        {
            DisturbanceCategoryGuidCollection = new Dictionary<Guid, DisturbanceCategoryTag>();
            DisturbanceCategoryIDCollection = new Dictionary<DisturbanceCategoryTag, Guid>();
        }

        /// <summary>
        /// Fills both directions and must be called exactly once per instance, because a second
        /// call re-adds keys that are already present and Dictionary.Add throws ArgumentException
        /// on the first repeated key.
        /// </summary>
        public void PopulateDisturbanceCategoryCollection()
        {
            // The Guid side is filled first; if it throws partway, the tag side is never filled
            // and every GetDisturbanceCategoryGuid call then misses.
            PopulateDisturbanceCategoryGuidCollection();
            PopulateDisturbanceCategoryIDCollection();
        }

        /// <summary>
        /// Lets a caller tell an unknown Guid apart from the genuine NONE Guid, which
        /// GetDisturbanceCategoryID alone cannot do because both come back as the NONE tag; returns
        /// false for every Guid before population.
        /// </summary>
        public bool IsContainsGuid(Guid guid)
        {
            return DisturbanceCategoryGuidCollection.ContainsKey(guid);
        }

        /// <summary>
        /// Maps a Guid read from data to its tag through the Guid-keyed dictionary; for example,
        /// the Guid held in ID_DISTURB_1159_LONGDUR_SAG yields
        /// DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_SAG, and any Guid not among the 35 fields
        /// yields ID_DISTURB_1159_NONE with no error.
        /// </summary>
        public DisturbanceCategoryTag GetDisturbanceCategoryID(Guid guid)
        {
            // The ContainsKey test keeps the indexer below from throwing KeyNotFoundException; the
            // dictionary is searched twice, once to test and once to read.
            if (!DisturbanceCategoryGuidCollection.ContainsKey(guid))
            {
                // This fallback is silent and does not consult PQDifUtils.RECOVER_FAULTS, unlike
                // the reverse lookup in GetDisturbanceCategoryGuid.
                return DisturbanceCategoryTag.ID_DISTURB_1159_NONE;
            }

            return DisturbanceCategoryGuidCollection[guid];
        }

        /// <summary>
        /// Maps a tag to the Guid to be stored, through the tag-keyed dictionary; on a populated
        /// instance every tag listed in PopulateDisturbanceCategoryIDCollection round-trips through
        /// GetDisturbanceCategoryID back to itself.
        /// </summary>
        public Guid GetDisturbanceCategoryGuid(DisturbanceCategoryTag ID)
        {
            // A tag is missing here when the instance was never populated or when the tag has no
            // entry in PopulateDisturbanceCategoryIDCollection.
            if (!DisturbanceCategoryIDCollection.ContainsKey(ID))
            {
                // With PQDifUtils.RECOVER_FAULTS false the call throws a plain Exception whose
                // message starts with the tag name; with it true the NONE Guid comes back, so the
                // caller gets a valid-looking Guid in place of the category it asked for.
                if (!PQDifUtils.RECOVER_FAULTS)
                    throw new Exception(ID.ToString() + " is not exist in the Disturbance Category Guid Collection!");
                else
                    return ID_DISTURB_1159_NONE;
            }

            return DisturbanceCategoryIDCollection[ID];
        }

        /// <summary>
        /// Builds the tag-to-Guid direction with 35 Add calls, one per Guid field; each call throws
        /// if its tag is already a key.
        /// </summary>
        private void PopulateDisturbanceCategoryIDCollection()
        {
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_NONE                     , ID_DISTURB_1159_NONE);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT                , ID_DISTURB_1159_TRANSIENT);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE      , ID_DISTURB_1159_TRANSIENT_IMPULSIVE);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO , ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO, ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI, ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY    , ID_DISTURB_1159_TRANSIENT_OSCILLATORY);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ     , ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ     , ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ     , ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR                 , ID_DISTURB_1159_SHORTDUR);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT         , ID_DISTURB_1159_SHORTDUR_INSTANT);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT_SAG     , ID_DISTURB_1159_SHORTDUR_INSTANT_SAG);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL   , ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT          , ID_DISTURB_1159_SHORTDUR_MOMENT);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT, ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT_SAG      , ID_DISTURB_1159_SHORTDUR_MOMENT_SAG);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL    , ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP            , ID_DISTURB_1159_SHORTDUR_TEMP);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT  , ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP_SAG        , ID_DISTURB_1159_SHORTDUR_TEMP_SAG);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP_SWELL      , ID_DISTURB_1159_SHORTDUR_TEMP_SWELL);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR                  , ID_DISTURB_1159_LONGDUR);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_INTERRUPT        , ID_DISTURB_1159_LONGDUR_INTERRUPT);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_SAG              , ID_DISTURB_1159_LONGDUR_SAG);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_SWELL            , ID_DISTURB_1159_LONGDUR_SWELL);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_IMBALANCE                , ID_DISTURB_1159_IMBALANCE);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_POWERFREQVARIATION       , ID_DISTURB_1159_POWERFREQVARIATION);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_VOLTAGEFLUCTUATION       , ID_DISTURB_1159_VOLTAGEFLUCTUATION);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT              , ID_DISTURB_1159_WAVEDISTORT);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_DCOFFSET     , ID_DISTURB_1159_WAVEDISTORT_DCOFFSET);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_HARMONIC     , ID_DISTURB_1159_WAVEDISTORT_HARMONIC);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC, ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC);
            // Dictionary lookups don't depend on insertion order, so NOISE being added before
            // NOTCHING here, the reverse of the field order, has no effect.
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_NOISE        , ID_DISTURB_1159_WAVEDISTORT_NOISE);
            DisturbanceCategoryIDCollection.Add(DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_NOTCHING     , ID_DISTURB_1159_WAVEDISTORT_NOTCHING);
        }

        /// <summary>
        /// Builds the Guid-to-tag direction from the same 35 pairs with key and value swapped; it
        /// must stay the exact inverse of PopulateDisturbanceCategoryIDCollection, since a pair
        /// present in only one method would let that category resolve in one direction while
        /// falling back to NONE or throwing in the other.
        /// </summary>
        private void PopulateDisturbanceCategoryGuidCollection()
        {
            // The NONE Guid is an ordinary entry, so looking it up returns the NONE tag just as an
            // unknown Guid does.
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_NONE                    , DisturbanceCategoryTag.ID_DISTURB_1159_NONE);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT               , DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_IMPULSIVE     , DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO, DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE_NANO);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO, DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MICRO);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI, DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_IMPULSIVE_MILLI);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_OSCILLATORY   , DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ   , DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY_LOWFREQ);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ   , DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY_MEDFREQ);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ   , DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT_OSCILLATORY_HIGHFREQ);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR                , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_INSTANT        , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_INSTANT_SAG    , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT_SAG);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL  , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_MOMENT         , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT, DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT_INTERRUPT);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_MOMENT_SAG     , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT_SAG);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL   , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_MOMENT_SWELL);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_TEMP           , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP_INTERRUPT);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_TEMP_SAG       , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP_SAG);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_SHORTDUR_TEMP_SWELL     , DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_TEMP_SWELL);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_LONGDUR                 , DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_LONGDUR_INTERRUPT       , DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_INTERRUPT);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_LONGDUR_SAG             , DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_SAG);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_LONGDUR_SWELL           , DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_SWELL);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_IMBALANCE               , DisturbanceCategoryTag.ID_DISTURB_1159_IMBALANCE);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_POWERFREQVARIATION      , DisturbanceCategoryTag.ID_DISTURB_1159_POWERFREQVARIATION);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_VOLTAGEFLUCTUATION      , DisturbanceCategoryTag.ID_DISTURB_1159_VOLTAGEFLUCTUATION);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_WAVEDISTORT             , DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_WAVEDISTORT_DCOFFSET    , DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_DCOFFSET);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_WAVEDISTORT_HARMONIC    , DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_HARMONIC);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC, DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_WAVEDISTORT_NOISE       , DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_NOISE);
            DisturbanceCategoryGuidCollection.Add(ID_DISTURB_1159_WAVEDISTORT_NOTCHING    , DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_NOTCHING);
        }
    }
}
