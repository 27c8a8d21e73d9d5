/*
 * Holds a list of binary elements and a declared element count, and gives each added element a
 * link: the position where its out-of-header data will sit. Add places the first element's data
 * right after the 4-byte count and the reserved block of 28-byte headers, starting from Offset.
 * Each later element's data follows the previous element's data. Offset should therefore be set
 * before the first Add. DataSize counts only the count and the headers, while GetDataSize also
 * adds the full size of every non-embedded child. Observation lookups walk the elements
 * recursively and rebuild the matches into a new collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FENROBEX.PQDif.Common.Data;

namespace FENROBEX.PQDif.Common.PQDifBinary
{
    public class PQDifBinaryCollection : Data.IPQDIFData
    {
        /// <summary>
        /// Size of the int element count that starts every collection.
        /// </summary>
        private const int COUNT_SIZE = 4;
        /// <summary>
        /// Declared number of elements, used both for reserving header space and as the count that
        /// gets written; Add never changes it, so it can differ from Count.
        /// </summary>
        private int _CollectionSize;
        protected int _Offset;
        /// <summary>
        /// When true, this collection's size is only its header block (DataSize) wherever Add and
        /// EndOfCollectionOffset measure it, with no child data added.
        /// </summary>
        private bool _IsBuiltIn;
        private IList<PQDifBinaryElement> _ElementsCollection = new List<PQDifBinaryElement>();


        /// <summary>
        /// Copies the list, so later changes to the caller's list do not reach this collection; the
        /// Link values already on the supplied elements are kept and not recomputed.
        /// </summary>
        public PQDifBinaryCollection(IList<PQDifBinaryElement> Collection)
        {
            _CollectionSize = Collection.Count;
            _ElementsCollection = new List<PQDifBinaryElement>(Collection);
        }

        /// <summary>
        /// Starts empty; numberOfElements fixes how many 28-byte headers the first link skips over.
        /// </summary>
        public PQDifBinaryCollection(int numberOfElements)
        {
            _CollectionSize = numberOfElements;
        }
        // constructor for built in collection -no changes on size!
        public PQDifBinaryCollection(int numberOfElements,bool builtIn):this(numberOfElements)
        {
            _IsBuiltIn = builtIn;
        }

        public int Offset
        {
            get
            {
                return this._Offset;
            }

            set
            {
                this._Offset = value;
            }
        }

        public int Count
        {
            get
            {
                return _ElementsCollection.Count;
            }
        }

        /// <summary>
        /// The cast always succeeds because every constructor path leaves _ElementsCollection as a
        /// List; the live list is returned, so changes made through it affect this collection.
        /// </summary>
        public List<PQDifBinaryElement> ElementsCollection
        {
            get
            {
                return (List<PQDifBinaryElement>)_ElementsCollection;
            }
        }

        /// <summary>
        /// Adding an element to the collection and calculating the link for the element
        /// </summary>
        /// <param name="element"></param>
        public void Add(PQDifBinaryElement element,bool embedded)
        {
            //We should calculate the offset and the link of the new item in the collection.
            //This calculation contains the collection header.
            if (_ElementsCollection.Count == 0)
            {
                // Example: with Offset 100 and a declared size of 3, the first link is 4 + 100 + 3
                // * 28 = 188, just past the count and three headers; an embedded first element
                // takes Offset itself.
                if (!embedded)
                    element.Link = COUNT_SIZE + (Offset) + (_CollectionSize * PQDifBinaryElement.ELEMENT_HEADER_SIZE);
                else//if embedded --overide link
                    element.Link = Offset;
            }
            else
            {
                // A later element's data starts where the previous element's data ends, measured
                // from the previous link.
                int link = _ElementsCollection[_ElementsCollection.Count - 1].Link;
                // An embedded previous element keeps its value inside its header, so the link does
                // not advance and the new element gets the same link.
                if (!_ElementsCollection[_ElementsCollection.Count - 1].IsEmbedded)
                {
                    if (_ElementsCollection[_ElementsCollection.Count - 1].Data is PQDifBinaryCollection)
                    {
                        PQDifBinaryCollection col = _ElementsCollection[_ElementsCollection.Count - 1].Data as PQDifBinaryCollection;
                        // A built-in nested collection adds only 4 + n * 28; any other nested
                        // collection also adds its children's out-of-header data, so a child
                        // collection of two scalars embedded in their headers adds 4 + 2 * 28 =
                        // 60. Any other data adds its own DataSize.
                        if (col._IsBuiltIn)
                            link = link + col.DataSize;
                        else
                            link = link + col.GetDataSize();
                    }
                    else
                        link = link + _ElementsCollection[_ElementsCollection.Count - 1].Data.DataSize;
                }

                element.Link = link;
            }
            _ElementsCollection.Add(element);
        }

        /// <summary>
        /// Defaults to a non-embedded element, whose link points past the header block.
        /// </summary>
        public void Add(PQDifBinaryElement element)
        {
            Add(element, false);
        }

        /// <summary>
        /// write a the collection to a binary stream
        /// </summary>
        /// <param name="bw"></param>
        public void Write(BinaryWriter bw)
        {
            // Writes the declared count rather than Count, then the element headers through
            // PQDifUtils.
            bw.Write(_CollectionSize);
            PQDifUtils.WriteCollectionHeaders(bw, _ElementsCollection);
        }

        public override string ToString()
        {
            return "collection";
        }

        /// <summary>
        /// Return observations with specific tag
        /// </summary>
        /// <param name="ObservationType"></param>
        /// <returns></returns>
        public PQDifBinaryCollection GetObservationElement(Tags.PQDIFTag ObservationType)
        {
            // The matches are the same element objects, and re-adding them through Add overwrites
            // their Link values with positions in the new collection, which starts at Offset 0.
            List<PQDifBinaryElement> observations = new List<PQDifBinaryElement>();
            foreach (var element in this._ElementsCollection)
            {
                observations.AddRange(element.GetObservationElements(ObservationType));
            }

            var newVal = new PQDifBinaryCollection(observations.Count);
            foreach (var observation in observations)
            {
                newVal.Add(observation);
            }

            return newVal;
        }


        /// <summary>
        /// Returns observation with specific tag and value
        /// </summary>
        /// <param name="ObservationType"></param>
        /// <param name="DataValue"></param>
        /// <returns></returns>
        public PQDifBinaryCollection GetObservationElement(Tags.PQDIFTag ObservationType, Data.IPQDIFData DataValue)
        {
            // Same as the tag-only lookup, but each element filters by data value too; re-adding
            // again resets each match's Link.
            List<PQDifBinaryElement> observations = new List<PQDifBinaryElement>();
            foreach (var element in this._ElementsCollection)
            {
                observations.AddRange(element.GetObservationElements(ObservationType, DataValue));
            }
            var newVal = new PQDifBinaryCollection(observations.Count);
            foreach (var observation in observations)
            {
                newVal.Add(observation);
            }

            return newVal;
        }

        public int DataSize
        {
            get
            {
                // Header block only: the 4-byte count plus one 28-byte header per declared
                // element, so 3 elements give 88.
                return 4 + _CollectionSize * 28;
            }
        }

        public int NumberOfBytes { get; set; }

        /// <summary>
        /// get offset of next collection in binary data
        /// </summary>
        public int EndOfCollectionOffset
        {
            get
            {
                // The end is the start plus the full size for an ordinary collection, or just the
                // header block for a built-in one.
                if (!_IsBuiltIn)
                    return (this.Offset + GetDataSize());
                else
                    return (this.Offset + this.DataSize);
            }
        }

        public int GetFullDataSize()
        {
            return GetDataSize();
        }

        public byte[] ToByteArray()
        {
            // The count is written in BitConverter's machine byte order, followed by each
            // element's 28-byte header; out-of-header data is not included.
            List<byte> byteres = new List<byte>();
            byteres.AddRange(BitConverter.GetBytes(_CollectionSize));
            foreach (var item in _ElementsCollection)
            {
                byteres.AddRange(item.ToByteArray());
            }

            return byteres.ToArray();
        }

        public Common.RecordType DataType
        {
            get
            {
                return RecordType.Collection;
            }
        }

        public Common.ID.PhysicalDataType PhysicalDataType
        {
            get
            {
                return ID.PhysicalDataType.ID_PHYS_TYPE_CHAR1;
            }
        }

        /// <summary>
        /// calculate element size that contains a collection or another collection
        /// </summary>
        /// <returns></returns>
        private int GetDataSize()
        {
            // Embedded children are skipped because their value sits inside a header already
            // counted by DataSize; other children report their full size through GetFullDataSize,
            // which recurses into nested collections.
            int fulSize = 0;
            foreach (var item in _ElementsCollection)
            {
                if (!item.IsEmbedded)
                    fulSize += item.Data.GetFullDataSize();
            }

            return fulSize + this.DataSize;
        }
    }
}
