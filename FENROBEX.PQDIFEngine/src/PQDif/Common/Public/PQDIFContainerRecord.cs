/*
 * Holds the container record's descriptive fields and fills them from a parsed element collection.
 * SetDataCollection walks the elements once and routes each one by tag to a property. Text tags
 * take the element's string form. Compression IDs must be unsigned 32-bit scalars. Creation is
 * decoded from raw bytes, and the version is accepted as either a signed or an unsigned integer
 * vector. Unknown tags are ignored, and each field keeps its default until a matching tag is seen.
 */
using System;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDif.Common.PQDifBinary.Vectors;
using FENROBEX.PQDif.Common.ID;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFContainerRecord
    {
        /// <summary>
        /// VersionInfo stays null unless a version element is read or set. The compression fields
        /// start at the enum's zero value.
        /// </summary>
        Version _Version;
        CompressionAlgorihtmID _CompressionAlgorithmID;
        CompressionStyleID _CompressionStyleID;

        /// <summary>
        /// The ID is generated for each object in the constructor and is never read from the file,
        /// so two loads of the same file give different IDs.
        /// </summary>
        public Guid PQDIFContainerRecordID { get; private set; }


        public PQDIFContainerRecord()
        {
            PQDIFContainerRecordID = Guid.NewGuid();
        }
        /// <summary>
        /// Every text field starts empty, so a tag missing from the file reads back as an empty
        /// string rather than null.
        /// </summary>
        string _FileName = string.Empty;
        /// <summary>
        /// MinValue serves as the marker that no creation time was loaded.
        /// </summary>
        DateTime _Creation = DateTime.MinValue;
        string _Language = string.Empty;
        string _Title = string.Empty;
        string _Author = string.Empty;
        string _Subject = string.Empty;
        string _Application = string.Empty;
        string _Security = string.Empty;
        string _Comments = string.Empty;
        string _Keywords = string.Empty;
        string _LastSavedBy = string.Empty;
        string _Owner = string.Empty;
        string _Copyright = string.Empty;
        string _Notes = string.Empty;
        string _Trademarks = string.Empty;

        public string Subject
        {
            get
            {
                return _Subject;
            }
            set
            {
                _Subject = value;
            }
        }
        public string Comments
        {
            get
            {
                return _Comments;
            }
            set
            {
                _Comments = value;
            }
        }
        public string Copyright
        {
            get
            {
                return _Copyright;
            }
            set
            {
                _Copyright = value;
            }
        }
        public string Keywords
        {
            get
            {
                return _Keywords;
            }
            set
            {
                _Keywords = value;
            }
        }
        public string LastSavedBy
        {
            get
            {
                return _LastSavedBy;
            }
            set
            {
                _LastSavedBy = value;
            }
        }
        public string Owner
        {
            get
            {
                return _Owner;
            }
            set
            {
                _Owner = value;
            }
        }
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                _Notes = value;
            }
        }
        public string Trademarks
        {
            get
            {
                return _Trademarks;
            }
            set
            {
                _Trademarks = value;
            }
        }


        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                _FileName = value;
            }
        }
        public DateTime Creation
        {
            get
            {
                return this._Creation;
            }
            set
            {
                _Creation = value;
            }
        }
        public string Language
        {
            get
            {
                return _Language;
            }
            set
            {
                _Language = value;
            }
        }
        public string Application
        {
            get
            {
                return _Application;
            }
            set
            {
                _Application = value;
            }
        }

        public string Security
        {
            get
            {
                return _Security;
            }
            set
            {
                _Security = value;
            }
        }
        public CompressionAlgorihtmID CompressionAlgorithmID
        {
            get
            {
                return _CompressionAlgorithmID;
            }
            set
            {
                _CompressionAlgorithmID = value;
            }
        }


        public string Author
        {
            get
            {
                return _Author;
            }
            set
            {
                _Author = value;
            }
        }

        public Version VersionInfo
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }

        public CompressionStyleID CompressionStyleID
        {
            get
            {
                return _CompressionStyleID;
            }
            set
            {
                _CompressionStyleID = value;
            }
        }

        /// <summary>
        /// Elements are applied in file order, so if a tag appears twice the later value wins.
        /// </summary>
        internal void SetDataCollection(PQDifElementCollection Collection)
        {
            foreach (PQDifElement ele in Collection.ElementsCollection)
            {
                // The string form is taken for every element, including non-text ones, but only
                // the text cases below use it.
                string strValue = ele.Data.ToString();
                switch (ele.Tag)
                {
                    case PQDIFTag.tagApplication:
                        Application = strValue;
                        break;
                    case PQDIFTag.tagAuthor:
                        Author = strValue;
                        break;
                    case PQDIFTag.tagComments:
                        Comments = strValue;
                        break;
                    case PQDIFTag.tagCompressionAlgorithmID:
                        // Anything other than an unsigned 32-bit scalar is rejected with
                        // ArgumentException and stops the rest of the load.
                        PQDifScalar<UInt32> compalg = ele.Data as PQDifScalar<UInt32>;
                        if (compalg != null)
                        {
                            // The number is cast without being checked against the enum's defined
                            // members, so an unlisted value is stored as it is.
                            CompressionAlgorithmID = (CompressionAlgorihtmID)compalg.Value;
                        }
                        else
                        {
                            throw new ArgumentException("Invalid CompressionAlgorihtmID, PQDifReader/CreateContainerDataRecord !");
                        }
                       
                        break;
                    case PQDIFTag.tagCompressionStyleID:
                        PQDifScalar<UInt32> compstyle = ele.Data as PQDifScalar<UInt32>;
                        if (compstyle != null)
                        {
                            CompressionStyleID = (CompressionStyleID)compstyle.Value;
                        }
                        else
                        {
                            throw new ArgumentException("Invalid CompressionStyleID, PQDifReader/CreateContainerDataRecord !");
                        }
                       
                        break;
                    case PQDIFTag.tagCopyright:
                        Copyright = strValue;
                        break;
                    case PQDIFTag.tagCreation:
                        // The creation time is decoded by DateTimeScalar from the element's raw
                        // bytes.
                        DateTimeScalar dt = new DateTimeScalar(ele.Data.ToByteArray());
                        Creation = dt.DateTimeValue;
                        break;
                    case PQDIFTag.tagFileName:
                        FileName = strValue;
                        break;
                    case PQDIFTag.tagKeywords:
                        Keywords = strValue;
                        break;
                    case PQDIFTag.tagLanguage:
                        Language = strValue;
                        break;
                    case PQDIFTag.tagLastSavedBy:
                        LastSavedBy = strValue;
                        break;
                    case PQDIFTag.tagNotes:
                        Notes = strValue;
                        break;
                    case PQDIFTag.tagOwner:
                        Owner = strValue;
                        break;
                    case PQDIFTag.tagVersionInfo:
                        // The signed vector path uses the first four entries directly, so it needs
                        // at least four entries.
                        IntVector ver = ele.Data as IntVector;
                        if (ver != null)
                        {
                            VersionInfo = new Version(ver.IntValue[0], ver.IntValue[1], ver.IntValue[2], ver.IntValue[3]);
                        }
                        else
                        {
                            // If the data is neither vector type, the branch does nothing and
                            // VersionInfo keeps its previous value.
                            UIntVector verUint = ele.Data as UIntVector;
                            if (verUint != null)
                            {
                                string strVersion = string.Empty;
                                if (verUint.Count >= 4)
                                {
                                    strVersion = verUint.UIntValue[0] + "." + verUint.UIntValue[1] + "." + verUint.UIntValue[2] + "." + verUint.UIntValue[3];
                                }
                                else if (verUint.Count >= 2)
                                {
                                    strVersion = verUint.UIntValue[0] + "." + verUint.UIntValue[1];
                                }
                                // With fewer than two entries the string stays empty, which the
                                // Version constructor rejects, so control reaches the catch. A
                                // component too large for an int also fails here.
                                try
                                {
                                    VersionInfo = new Version(strVersion);
                                }
                                catch (Exception exc)
                                {
                                    // With recovery switched on, a bad version becomes Version 0.0
                                    // and loading continues. Otherwise the error is rethrown with
                                    // the original exception kept as the inner exception.
                                    if (PQDifUtils.RECOVER_FAULTS)
                                    {
                                        VersionInfo = new Version();
                                    }
                                    else
                                    {
                                        throw new Exception("Fail to read version element ex:" + exc.Message, exc);
                                    }

                                }
                            }
                        }
                        break;
                    case PQDIFTag.tagTitle:
                        Title = strValue;
                        break;
                    case PQDIFTag.tagTrademarks:
                        Trademarks = strValue;
                        break;
                    case PQDIFTag.tagSecurity:
                        Security = strValue;
                        break;
                    case PQDIFTag.tagSubject:
                        Subject = strValue;
                        break;
                    // Tags this record does not know are skipped silently, unlike the data source
                    // and monitor records, which throw.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// This is the fixed tag that identifies a container record, whatever the object holds.
        /// </summary>
        internal PQDIFTag Tag
        {
            get
            {
                return PQDIFTag.tagContainer;
            }
        }
    }
}
