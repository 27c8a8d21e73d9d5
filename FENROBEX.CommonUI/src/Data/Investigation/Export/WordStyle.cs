/*
 * Names a style and keeps its property values keyed by WordStylePropertyType. Property names are
 * parsed from strings when added.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data.Investigation.Export
{
    public class WordStyle
    {
        Dictionary<WordStylePropertyType, string> _styleProperties;

        public WordStyle(string name)
        {
            Name = name;
            _styleProperties = new Dictionary<WordStylePropertyType, string>();
        }
        public string Name { get; private set; }

        /// <summary>
        /// A name that Enum.TryParse rejects is not stored and returns false. Adding the same
        /// property again replaces its value.
        /// </summary>
        public bool AddStyleProperty(string property, string value)
        {
            var result = false;
            WordStylePropertyType type;
            if (Enum.TryParse(property, out type))
            {
                _styleProperties[type] = value;
                result = true;
            }
            return result;
        }

        public IEnumerable<WordStylePropertyType> GetStyleProperties()
        {
            // Array copy of the keys, so enumeration survives later AddStyleProperty calls.
            return _styleProperties.Keys.ToArray();
        }

        public bool TryGetPropertyValue(WordStylePropertyType property, out string value)
        {
            return _styleProperties.TryGetValue(property, out value);
        }
    }
}
