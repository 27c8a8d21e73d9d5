using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// Represents collection of PQDIF elements.
    /// Once created <see cref="Write"/> method should be called to initialize the
    /// process of writing data. It will recursively call all other elements.
    /// </summary>
    class PQDifCollection : IData
    {
        private const int COUNT_SIZE = 4;
        /// <summary>
        /// This declared count, not the number of added elements, sets the header space and is what
        /// gets written.
        /// </summary>
        private int _collectionSize = 0;
        private IList<PQDifBinaryElement> _elements = new List<PQDifBinaryElement>();

        /// <summary>
        /// Offset must be set before the first Add, since the first link is computed from it.
        /// </summary>
        protected int _offset = 0; // Stores the current area
        private bool _builtIn = false; // To store whether this is a built in container

        /// <summary>
        /// Initializes new instance of this object. 'numberOfElements' represents size of collection.
        /// </summary>
        /// <param name="numberOfElements">Number of elements contained in this collection.</param>
        public PQDifCollection(int numberOfElements)
        {
            _collectionSize = numberOfElements;
        }

        /// <summary>
        /// Initializes new instance of this object. 'numberOfElements' represents size of collection.
        /// </summary>
        /// <param name="numberOfElements">Number of elements contained in this collection.</param>
        /// <param name="builtIn">If true, value referenced in from this element will be converted to custom element.</param>
        public PQDifCollection(int numberOfElements, bool builtIn) : this(numberOfElements)
        {
            this._builtIn = builtIn;
        }

        /// <summary>
        /// Gets or sets area where collection will be written.
        /// </summary>
        public int Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        /// <summary>
        /// Tries to calculate pointer to a next element. For an example if <paramref name="element"/> 
        /// is new collection with 2 elements and we need to add new collection, its pointer should 
        /// point to a position where the first element of second collection starts.
        /// Addition to this method is one boolean switch <paramref name="embedded"/> which determines
        /// if the pointer needs to be set to a current position, this is usefull for tag and stream objects.
        /// NOTE: If a previous element is a built in collection, only its own size is taken into account.
        /// </summary>
        /// <param name="element"><see cref="PQDifBinaryElement"/> which already exists in PQDIF.</param>
        /// <param name="embedded">Boolean to determine if we are referencing data or embedded.
        ///     - true - embedded
        ///     - false - referenced
        /// </param>
        public void Add(PQDifBinaryElement element, bool embedded)
        {
            // If this is the first element of the collection
            if (_elements.Count == 0)
            {
                // If we are referencing, we need to set to offset by 4 bytes + space which will
                // be occupied by elements.
                if (!embedded)
                {
                    // A referenced first element's data starts right after the 4-byte count and
                    // all 28-byte headers. For example, offset 100 and 2 elements gives 4 + 100 +
                    // 56 = 160.
                    element.Link = 4 + Offset + (_collectionSize * 28);
                }
                else // Else we just poit to a current offset.
                {
                    element.Link = Offset;
                }
            }
            else // We need to take into account whether previous element was embedded or referenced.
            {
                // An embedded previous element takes no space in the data area, so the next link
                // reuses its link.
                int link = _elements[_elements.Count - 1].Link;

                // If previous element is not embedded we need to add the size of its data.
                if (!_elements[_elements.Count - 1].IsEmbedded)
                {
                    // Since Built in collection needs to be handled differently,
                    // we need to add data size in different way.
                    if (_elements[_elements.Count - 1].Data is PQDifCollection)
                    {
                        PQDifCollection collection = _elements[_elements.Count - 1].Data as PQDifCollection;

                        // Check if built in
                        if (collection._builtIn)
                        {
                            // A built-in collection counts only its count and headers, so the data
                            // of its children is not skipped.
                            link += collection.DataSize;
                        }
                        else
                        {
                            // A normal collection also counts the data of its referenced children,
                            // so the next link points past all of it.
                            link += collection.GetDataSize();
                        }
                    }
                    else
                    {
                        link += _elements[_elements.Count - 1].Data.DataSize;
                    }
                }

                // Set link
                element.Link = link;
            }

            // Add element to the collection.
            _elements.Add(element);
        }

        /// <summary>
        /// Same method as <see cref="Add(PQDifBinaryElement, bool)"/> and calls the method with false value
        /// for the parameter.
        /// </summary>
        /// <param name="element"></param>
        public void Add(PQDifBinaryElement element)
        {
            Add(element, false);
        }

        /// <summary>
        /// Writes the collection to the provided binary writer.
        /// </summary>
        /// <param name="bw">Represents .NET binary writer for the file.</param>
        public void Write(BinaryWriter bw)
        {
            // The declared size is written, not _elements.Count, so fewer Add calls leave header
            // slots with no written element.
            bw.Write(_collectionSize);

            PQDifUtils.WriteCollectionHeaders(bw, _elements);
        }

        public override string ToString()
        {
            return "collection";
        }

        /// <summary>
        /// Stores size of element in bytes.
        /// </summary>
        public int DataSize
        {
            get
            {
                // Size of number of elements (4 bytes) + size of the element headers.
                return COUNT_SIZE + (_collectionSize * 28);
            }
        }

        /// <summary>
        /// Returns offset where area of the object ends.
        /// </summary>
        public int EndOfCollectionOffset
        {
            get
            {
                // This uses the same size rule as Add, so a collection placed here lines up with
                // the links computed in Add.
                return Offset + (_builtIn ? this.DataSize : this.GetDataSize());
            }
        }

        /// <summary>
        /// Gets total data size of collection.
        /// </summary>
        /// <returns>All data size of a collection.</returns>
        private int GetDataSize()
        {
            int ret = 0;
            foreach (PQDifBinaryElement element in _elements)
            {
                if (!element.IsEmbedded)
                {
                    // Embedded elements already sit inside their 28-byte header, so only
                    // referenced data is added.
                    ret += element.Data.GetFullDataSize();
                }
            }

            return ret + DataSize;
        }

        /// <summary>
        /// Get total bytes which needs to be written to the PQDIF file. This value
        /// is called <see cref="DataSize"/> for all elements except vector, where this property
        /// must be overriden.
        /// </summary>
        /// <returns>Total number of bytes needed to store the data.</returns>
        public int GetFullDataSize()
        {
            // Unlike other elements, a collection's full size includes the data of its referenced
            // children.
            return GetDataSize();
        }

        /// <summary>
        /// Get array of bytes representing current element.
        /// </summary>
        /// <returns>Byte array representing current element.</returns>
        public byte[] ToByteArray()
        {
            List<byte> ret = new List<byte>();

            // Add number of elements first
            ret.AddRange(BitConverter.GetBytes(_collectionSize));

            // Call for each element instance recursively
            foreach (PQDifBinaryElement elem in _elements)
            {
                ret.AddRange(elem.ToByteArray());
            }

            return ret.ToArray();
        }
    }
}
