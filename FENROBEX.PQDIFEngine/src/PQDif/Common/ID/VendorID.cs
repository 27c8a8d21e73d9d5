/*
 * Maps vendor tags to fixed GUIDs and back, using two dictionaries held by each instance. The
 * constructor only creates the empty dictionaries. PopulateVendorIDCollections fills both from the
 * same 32 readonly GUID fields, and must run once before lookups return anything but fallbacks.
 * GetVendorTag and GetVendorGuid read these dictionaries and fall back to the none tag or the none
 * GUID when a key is missing; IsContainsGuid tells a real match from that fallback. Because both
 * tables are built from the same tag and field pairs, a tag turned into a GUID and back returns
 * the tag it started with.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID
{
    public class VendorID
    {
        /// <summary>
        /// Forward table from tag to GUID, read by GetVendorGuid; it is empty until
        /// PopulateVendorIDCollections runs, so every lookup before then takes the fallback path.
        /// </summary>
        private Dictionary<VendorTag, Guid> VendorTagsCollection;
        /// <summary>
        /// Reverse table from GUID to tag, read by GetVendorTag and IsContainsGuid. It holds the
        /// same 32 pairs as the forward table, inverted, so the two must be kept in step: a vendor
        /// added to one populate method but not the other breaks the round trip between tag and
        /// GUID.
        /// </summary>
        private Dictionary<Guid, VendorTag> VendorGuidsCollection;

		/// <summary>
		/// Fixed vendor GUIDs, built once per instance from their numeric parts. No two of the 32
		/// fields share a value, which matters because they become keys in the reverse table and
		/// Dictionary.Add throws on a repeated key. A new vendor needs a field here plus an entry
		/// in both populate methods.
		/// </summary>
		private readonly Guid ID_VENDOR_SATEC = new Guid(0xe2da5081, 0x7fdb, 0x11d3, 0x9b, 0x39, 0x00, 0x40, 0x05, 0x2c, 0x2d, 0x28);
        private readonly Guid ID_VENDOR_WPT = new Guid(0xe2da5082, 0x7fdb, 0x11d3, 0x9b, 0x39, 0x00, 0x40, 0x05, 0x2c, 0x2d, 0x28);
        /// <summary>
        /// Returned by GetVendorGuid for any tag missing from the forward table, and also loaded as
        /// the none tag's own entry, so it is both a real mapping and the fallback.
        /// </summary>
        private readonly Guid ID_VENDOR_NONE = new Guid(0xe6b51701, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_BMI = new Guid(0xe6b51702, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_BPA = new Guid(0xe6b51703, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_CESI = new Guid(0xe6b51704, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_COOPER = new Guid(0xe6b51705, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_DCG = new Guid(0xe6b51706, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_DRANETZ = new Guid(0xe6b51707, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_EDF = new Guid(0xe6b51708, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_EPRI = new Guid(0xe6b51709, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_ELECTROTEK = new Guid(0xe6b5170a, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_FLUKE = new Guid(0xe6b5170b, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_HYDROQUEBEC = new Guid(0xe6b5170c, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_IEEE = new Guid(0xe6b5170d, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_KREISSJOHNSON = new Guid(0xe6b5170e, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_METROSONIC = new Guid(0xe6b5170f, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_PML = new Guid(0xe6b51710, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_PSI = new Guid(0xe6b51711, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_PTI = new Guid(0xe6b51712, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_PUBLICDOMAIN = new Guid(0xe6b51713, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_RPM = new Guid(0xe6b51714, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_SQUAREDPOWERLOGIC = new Guid(0xe6b51715, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_TELOG = new Guid(0xe6b51716, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);
        private readonly Guid ID_VENDOR_PMI = new Guid(0x609acec0, 0x993d, 0x11d4, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        private readonly Guid ID_VENDOR_METONE = new Guid(0xb5b5da61, 0xe2e1, 0x11d4, 0x82, 0xd9, 0x00, 0xe0, 0x98, 0x72, 0xa0, 0x94);
        private readonly Guid ID_VENDOR_TRINERGI = new Guid(0x0fd5a3a8, 0xd73a, 0x11d2, 0xac, 0x3e, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        private readonly Guid ID_VENDOR_GE = new Guid(0x5202bd00, 0x245c, 0x11d5, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        private readonly Guid ID_VENDOR_LEM = new Guid(0x80c4a722, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        private readonly Guid ID_VENDOR_ACTL = new Guid(0x80c4a761, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        private readonly Guid ID_VENDOR_ADVANTECH = new Guid(0x650f988f, 0x378c, 0x47b8, 0xba, 0xed, 0xcc, 0xcb, 0x3f, 0x95, 0x9a, 0xd7);
        private readonly Guid ID_VENDOR_TELBETEC = new Guid(0xf7e9eb70, 0x6f1d, 0x11d6, 0x9c, 0xb3, 0x00, 0x20, 0xe0, 0x10, 0x45, 0x3b);
        /// <summary>
        /// Public VendorID
        /// </summary>
        public VendorID()
        {
			// Only empty tables are made here; the constructor does not fill them, so a fresh
			// instance answers every GetVendorTag call with the none tag and every IsContainsGuid
			// call with false.
			VendorTagsCollection = new Dictionary<VendorTag, Guid>();
            VendorGuidsCollection = new Dictionary<Guid, VendorTag>();
        }
        /// <summary>
        /// Populate Vendor ID Collections
        /// </summary>
        public void PopulateVendorIDCollections()
        {
            // Fills the forward table first, then the reverse one. Each step uses Dictionary.Add,
            // so a second call on the same instance throws ArgumentException at the very first
            // Add, leaving both tables as the first call left them.
            this.PopulateVendorTagsCollection();
            this.PopualteVendorGuidsCollection();
        }

        /// <summary>
        /// Check whether or not the dic contains the GUID
        /// </summary>
        /// <param name="guid">Vendor Guid</param>
        /// <returns></returns>
        public bool IsContainsGuid(Guid guid)
        {
            // True only for GUIDs loaded into the reverse table; use it to tell an unknown GUID
            // from the none vendor's own GUID, since GetVendorTag returns the none tag for both.
            return this.VendorGuidsCollection.ContainsKey(guid);
        }

        /// <summary>
        /// Get Vendor Tag
        /// </summary>
        /// <param name="guid">Guid</param>
        /// <returns></returns>
        public VendorTag GetVendorTag(Guid guid)
        {
            // Checks before indexing because the Dictionary indexer throws KeyNotFoundException on
            // a missing key; a miss falls through to the none tag instead of an exception.
            if (this.VendorGuidsCollection.ContainsKey(guid))
            {
                return this.VendorGuidsCollection[guid];
            }

            // For example, a GUID that matches none of the 32 fields, or any GUID passed before
            // population, lands here.
            return VendorTag.ID_VENDOR_NONE;
        }

        /// <summary>
        /// Get vendor Guid
        /// </summary>
        /// <param name="tag">Vendor Tag</param>
        /// <returns></returns>
        public Guid GetVendorGuid(VendorTag tag)
        {
            // Same guard as GetVendorTag. After population, GetVendorGuid(VendorTag.ID_VENDOR_LEM)
            // returns the LEM field, and passing that GUID to GetVendorTag gives back
            // ID_VENDOR_LEM.
            if (this.VendorTagsCollection.ContainsKey(tag))
            {
                return this.VendorTagsCollection[tag];
            }

            // A tag with no entry, such as any tag before population or an integer cast to
            // VendorTag that the forward table lacks, gets the none vendor's GUID rather than an
            // exception.
            return this.ID_VENDOR_NONE;
        }

        /// <summary>
        /// Populate vendor tag collection
        /// </summary>
        private void PopulateVendorTagsCollection()
        {
			// Each line pairs a tag with the field of the same name; the trailing comments only
			// repeat the tag. The 32 entries here match the 32 in the reverse table one for one.
			this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_SATEC, this.ID_VENDOR_SATEC); // ID_VENDOR_SATEC
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_WPT, this.ID_VENDOR_WPT); // ID_VENDOR_WPT
            // The none tag is loaded like any other vendor, so GetVendorGuid gives the same GUID
            // for it whether the answer comes from the table or from the fallback.
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_NONE, this.ID_VENDOR_NONE); // ID_VENDOR_NONE
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_BMI, this.ID_VENDOR_BMI); // ID_VENDOR_BMI
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_BPA, this.ID_VENDOR_BPA); // ID_VENDOR_BPA
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_CESI, this.ID_VENDOR_CESI); // ID_VENDOR_CESI
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_COOPER, this.ID_VENDOR_COOPER); // ID_VENDOR_COOPER
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_DCG, this.ID_VENDOR_DCG); // ID_VENDOR_DCG
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_DRANETZ, this.ID_VENDOR_DRANETZ); // ID_VENDOR_DRANETZ
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_EDF, this.ID_VENDOR_EDF); // ID_VENDOR_EDF
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_EPRI, this.ID_VENDOR_EPRI); // ID_VENDOR_EPRI
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_ELECTROTEK, this.ID_VENDOR_ELECTROTEK); // ID_VENDOR_ELECTROTEK
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_FLUKE, this.ID_VENDOR_FLUKE); // ID_VENDOR_FLUKE
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_HYDROQUEBEC, this.ID_VENDOR_HYDROQUEBEC); // ID_VENDOR_HYDROQUEBEC
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_IEEE, this.ID_VENDOR_IEEE); // ID_VENDOR_IEEE
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_KREISSJOHNSON, this.ID_VENDOR_KREISSJOHNSON); // ID_VENDOR_KREISSJOHNSON
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_METROSONIC, this.ID_VENDOR_METROSONIC); // ID_VENDOR_METROSONIC
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_PML, this.ID_VENDOR_PML); // ID_VENDOR_PML
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_PSI, this.ID_VENDOR_PSI); // ID_VENDOR_PSI
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_PTI, this.ID_VENDOR_PTI); // ID_VENDOR_PTI
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_PUBLICDOMAIN, this.ID_VENDOR_PUBLICDOMAIN); // ID_VENDOR_PUBLICDOMAIN
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_RPM, this.ID_VENDOR_RPM); // ID_VENDOR_RPM
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_SQUAREDPOWERLOGIC, this.ID_VENDOR_SQUAREDPOWERLOGIC); // ID_VENDOR_SQUAREDPOWERLOGIC
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_TELOG, this.ID_VENDOR_TELOG); // ID_VENDOR_TELOG
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_PMI, this.ID_VENDOR_PMI); // ID_VENDOR_PMI
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_METONE, this.ID_VENDOR_METONE); // ID_VENDOR_METONE
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_TRINERGI, this.ID_VENDOR_TRINERGI); // ID_VENDOR_TRINERGI
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_GE, this.ID_VENDOR_GE); // ID_VENDOR_GE
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_LEM, this.ID_VENDOR_LEM); // ID_VENDOR_LEM
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_ACTL, this.ID_VENDOR_ACTL); // ID_VENDOR_ACTL
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_ADVANTECH, this.ID_VENDOR_ADVANTECH); // ID_VENDOR_ADVANTECH
            this.VendorTagsCollection.Add(VendorTag.ID_VENDOR_TELBETEC, this.ID_VENDOR_TELBETEC); // ID_VENDOR_TELBETEC
        }

        /// <summary>
        /// Populate vendor guid collection
        /// </summary>
        private void PopualteVendorGuidsCollection()
        {
			// Inverse of the forward table, entry for entry in the same order. Keys here are the
			// GUID fields, so their distinct values are what keep these Add calls from throwing.
			this.VendorGuidsCollection.Add(this.ID_VENDOR_SATEC, VendorTag.ID_VENDOR_SATEC); // ID_VENDOR_SATEC)
            this.VendorGuidsCollection.Add(this.ID_VENDOR_WPT, VendorTag.ID_VENDOR_WPT); // ID_VENDOR_WPT)
            this.VendorGuidsCollection.Add(this.ID_VENDOR_NONE, VendorTag.ID_VENDOR_NONE); // ID_VENDOR_NONE
            this.VendorGuidsCollection.Add(this.ID_VENDOR_BMI, VendorTag.ID_VENDOR_BMI); // ID_VENDOR_BMI
            this.VendorGuidsCollection.Add(this.ID_VENDOR_BPA, VendorTag.ID_VENDOR_BPA); // ID_VENDOR_BPA
            this.VendorGuidsCollection.Add(this.ID_VENDOR_CESI, VendorTag.ID_VENDOR_CESI); // ID_VENDOR_CESI
            this.VendorGuidsCollection.Add(this.ID_VENDOR_COOPER, VendorTag.ID_VENDOR_COOPER); // ID_VENDOR_COOPER
            this.VendorGuidsCollection.Add(this.ID_VENDOR_DCG, VendorTag.ID_VENDOR_DCG); // ID_VENDOR_DCG
            this.VendorGuidsCollection.Add(this.ID_VENDOR_DRANETZ, VendorTag.ID_VENDOR_DRANETZ); // ID_VENDOR_DRANETZ
            this.VendorGuidsCollection.Add(this.ID_VENDOR_EDF, VendorTag.ID_VENDOR_EDF); // ID_VENDOR_EDF
            this.VendorGuidsCollection.Add(this.ID_VENDOR_EPRI, VendorTag.ID_VENDOR_EPRI); // ID_VENDOR_EPRI
            this.VendorGuidsCollection.Add(this.ID_VENDOR_ELECTROTEK, VendorTag.ID_VENDOR_ELECTROTEK); // ID_VENDOR_ELECTROTEK
            this.VendorGuidsCollection.Add(this.ID_VENDOR_FLUKE, VendorTag.ID_VENDOR_FLUKE); // ID_VENDOR_FLUKE
            this.VendorGuidsCollection.Add(this.ID_VENDOR_HYDROQUEBEC, VendorTag.ID_VENDOR_HYDROQUEBEC); // ID_VENDOR_HYDROQUEBEC
            this.VendorGuidsCollection.Add(this.ID_VENDOR_IEEE, VendorTag.ID_VENDOR_IEEE); // ID_VENDOR_IEEE
            this.VendorGuidsCollection.Add(this.ID_VENDOR_KREISSJOHNSON, VendorTag.ID_VENDOR_KREISSJOHNSON); // ID_VENDOR_KREISSJOHNSON
            this.VendorGuidsCollection.Add(this.ID_VENDOR_METROSONIC, VendorTag.ID_VENDOR_METROSONIC); // ID_VENDOR_METROSONIC
            this.VendorGuidsCollection.Add(this.ID_VENDOR_PML, VendorTag.ID_VENDOR_PML); // ID_VENDOR_PML
            this.VendorGuidsCollection.Add(this.ID_VENDOR_PSI, VendorTag.ID_VENDOR_PSI); // ID_VENDOR_PSI
            this.VendorGuidsCollection.Add(this.ID_VENDOR_PTI, VendorTag.ID_VENDOR_PTI); // ID_VENDOR_PTI
            this.VendorGuidsCollection.Add(this.ID_VENDOR_PUBLICDOMAIN, VendorTag.ID_VENDOR_PUBLICDOMAIN); // ID_VENDOR_PUBLICDOMAIN
            this.VendorGuidsCollection.Add(this.ID_VENDOR_RPM, VendorTag.ID_VENDOR_RPM); // ID_VENDOR_RPM
            this.VendorGuidsCollection.Add(this.ID_VENDOR_SQUAREDPOWERLOGIC, VendorTag.ID_VENDOR_SQUAREDPOWERLOGIC); // ID_VENDOR_SQUAREDPOWERLOGIC
            this.VendorGuidsCollection.Add(this.ID_VENDOR_TELOG, VendorTag.ID_VENDOR_TELOG); // ID_VENDOR_TELOG
            this.VendorGuidsCollection.Add(this.ID_VENDOR_PMI, VendorTag.ID_VENDOR_PMI); // ID_VENDOR_PMI
            this.VendorGuidsCollection.Add(this.ID_VENDOR_METONE, VendorTag.ID_VENDOR_METONE); // ID_VENDOR_METONE
            this.VendorGuidsCollection.Add(this.ID_VENDOR_TRINERGI, VendorTag.ID_VENDOR_TRINERGI); // ID_VENDOR_TRINERGI
            this.VendorGuidsCollection.Add(this.ID_VENDOR_GE, VendorTag.ID_VENDOR_GE); // ID_VENDOR_GE
            this.VendorGuidsCollection.Add(this.ID_VENDOR_LEM, VendorTag.ID_VENDOR_LEM); // ID_VENDOR_LEM
            this.VendorGuidsCollection.Add(this.ID_VENDOR_ACTL, VendorTag.ID_VENDOR_ACTL); // ID_VENDOR_ACTL
            this.VendorGuidsCollection.Add(this.ID_VENDOR_ADVANTECH, VendorTag.ID_VENDOR_ADVANTECH); // ID_VENDOR_ADVANTECH
            // Last pair; it ends the same vendor list as the forward table, which a new vendor
            // must also join so lookups in both directions stay consistent.
            this.VendorGuidsCollection.Add(this.ID_VENDOR_TELBETEC, VendorTag.ID_VENDOR_TELBETEC); // ID_VENDOR_TELBETEC
        }
    }
}
