/*
 * Maps measurement quantities to display colors, either with one base color for every quantity or
 * with a per-quantity dictionary. GetColor answers from the base color when the all-quantities
 * flag is set, and otherwise from the dictionary, giving null for unmapped quantities. The
 * internal members let the owning assembly read and fill the dictionary after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.CommonUI.ParameterColorManager
{
    public class QuantityMap
    {
        #region Fields

        private Color _baseColor;
        private Dictionary<QuantityEnum, Color> _quantityMap;

        #endregion

        #region Constructors

        public QuantityMap(bool isTheColorForAllQuantities, Color color)
        {
            TheColorForAllQuantities = isTheColorForAllQuantities;
            _baseColor = color;
            _quantityMap = new Dictionary<QuantityEnum, Color>();
        }

        public QuantityMap(List<Tuple<Color, QuantityEnum>> colors)
        {
            // The base color stays at its default here, so BaseColor returns that default.
            TheColorForAllQuantities = false;
            _quantityMap = new Dictionary<QuantityEnum, Color>();
            foreach (var t in colors)
            {
                // If the same quantity appears in more than one tuple, the later tuple's color
                // overwrites the earlier one.
                _quantityMap[t.Item2] = t.Item1;
            }
        }

        public QuantityMap()
        {
            TheColorForAllQuantities = false;
            _quantityMap = new Dictionary<QuantityEnum, Color>();
        }

        #endregion

        #region Properties

        public bool TheColorForAllQuantities { get; private set; }

        #endregion

        #region Methods

        public Color? GetColor(QuantityEnum en)
        {
            // When the flag is set the dictionary is ignored, even if SetQuantity has filled it.
            if (TheColorForAllQuantities)
            {
                return _baseColor;
            }
            Color color;
            if (_quantityMap.TryGetValue(en, out color))
            {
                return color;
            }
            return null;
        }

        public Color BaseColor => _baseColor;

        internal IEnumerable<KeyValuePair<QuantityEnum, Color>> GetAllQuantities()
        {
            // Returns a new list, so later SetQuantity calls don't change what a caller already
            // holds.
            return _quantityMap.ToList();
        }

        internal void SetQuantity(QuantityEnum quantity, Color color)
        {
            _quantityMap[quantity] = color;
        }

        #endregion
    }
}
