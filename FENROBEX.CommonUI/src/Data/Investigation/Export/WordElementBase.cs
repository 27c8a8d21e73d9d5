/*
 * Holds an element's fixed type and a map of property values keyed by WordElementPropertyType.
 * Property names arrive as strings and are parsed into that enum when added. DataSourseType reads
 * one of these stored strings back and parses it a second time, into DataSourceType.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data.Investigation.Export
{
    public class WordElementBase
    {
        /// <summary>
        /// One value per property type, so a property cannot hold two values at once.
        /// </summary>
        Dictionary<WordElementPropertyType, string> _elementProperties;

        public WordElementBase(WordElementType elementType)
        {
            ElementType = elementType;
            _elementProperties = new Dictionary<WordElementPropertyType, string>();
        }
        public WordElementType ElementType { get; private set; }

        /// <summary>
        /// What the element is filled from, as its DataSourseType property names it; None when the
        /// property is missing or names no known source.
        /// </summary>
        public DataSourceType DataSourseType
        {
            get
            {
                string value;
                DataSourceType type;
                if (TryGetPropertyValue(WordElementPropertyType.DataSourseType, out value) && Enum.TryParse(value, out type))
                {
                    return type;
                }
                return DataSourceType.None;
            }
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive and also accepts numeric strings. A name that does not
        /// parse is dropped and false is returned. A repeated name overwrites the earlier value and
        /// still returns true.
        /// </summary>
        public bool AddProperty(string property, string value)
        {
            var result = false;
            WordElementPropertyType type;
            if (Enum.TryParse(property, out type))
            {
                _elementProperties[type] = value;
                result = true;
            }
            return result;
        }

        public IEnumerable<WordElementPropertyType> GetElementProperties()
        {
            // Copies the keys into an array, so the returned sequence stays valid after later
            // AddProperty calls.
            return _elementProperties.Keys.ToArray();
        }

        public bool TryGetPropertyValue(WordElementPropertyType property, out string value)
        {
            return _elementProperties.TryGetValue(property, out value);
        }
    }
}
