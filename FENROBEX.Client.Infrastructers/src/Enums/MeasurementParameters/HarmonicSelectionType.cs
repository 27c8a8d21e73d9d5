/*
 * Lists which harmonic orders to pick. The first four members pair a resource key with English
 * display text for the selector, and they number 0 to 3 in order.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Client.Infrastructers.Enums.MeasurementParameters
{
    public enum HarmonicSelectionType
    {
        [LocalizedDescription("Inf_HarmonicSelectionType_All", "All")]
        All,
        [LocalizedDescription("Inf_HarmonicSelectionType_Odd", "Odd")]
        Odd,
        [LocalizedDescription("Inf_HarmonicSelectionType_Even", "Even")]
        Even,
        [LocalizedDescription("Inf_HarmonicSelectionType_MultipleThree", "Multiple of 3")]
        MultipleThree,
        // Names the server and other parts use.
        MultipleOfThree,
        /// <summary>
        /// Counting continues implicitly after MultipleOfThree (4), so AllHarmonics is 5 and
        /// Triplet is 11; inserting a member earlier would renumber these.
        /// </summary>
        AllHarmonics,
        OddHarmonics,
        EvenHarmonics,
        TripleNHarmonics,
        EvenAndOdd,
        Triplet
    }
}
