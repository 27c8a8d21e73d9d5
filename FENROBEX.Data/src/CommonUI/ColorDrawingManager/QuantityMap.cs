/*
 * Holds the colours of one entry per quantity. It either uses one base colour for every quantity
 * or keeps a per-quantity table; GetColor checks which mode applies before looking anything up.
 */
using System;
using FENROBEX.Data.Measurements.Enums;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENROBEX.Data.CommonUI.ColorDrawingManager
{
    public class QuantityMap
    {
        #region members
        private Color _baseColor;
        private Dictionary<QuantityEnum, Color> _quantityMap;
        #endregion members



        #region ctor
        /// <summary>
        /// With the flag true, every quantity resolves to the given colour and the table is
        /// ignored. With false, the table starts empty and GetColor returns null until SetQuantity
        /// adds entries.
        /// </summary>
        public QuantityMap(bool isTheColorForAllQuantities, Color color)
        {
            TheColorForAllQuantities = isTheColorForAllQuantities;
            _baseColor = color;
            _quantityMap = new Dictionary<QuantityEnum, Color>();
        }

        /// <summary>
        /// Duplicate quantities keep the last colour in the list; the base colour is left at its
        /// default value.
        /// </summary>
        public QuantityMap(List<Tuple<Color, QuantityEnum>> colors)
        {
            TheColorForAllQuantities = false;
            _quantityMap = new Dictionary<QuantityEnum, Color>();
            foreach(Tuple<Color, QuantityEnum> tup in colors)
            {
                _quantityMap[tup.Item2] = tup.Item1;
            }
        }

        public QuantityMap()
        {
            TheColorForAllQuantities = false;
            _quantityMap = new Dictionary<QuantityEnum, Color>();
        }
        #endregion ctor



        #region properties
        /// <summary>
        /// true if color is defined to be the same for all main harmonics quantities
        /// otherwise false
        /// </summary>
        public bool TheColorForAllQuantities
        { get; private set; }
        #endregion properties



        #region methods
        /// <summary>
        /// With the flag set, the base colour is returned for any quantity. Otherwise, for example,
        /// a table holding only one quantity returns null for every other one.
        /// </summary>
        public Color? GetColor(QuantityEnum en)
        {
            if (TheColorForAllQuantities)
            {
                return _baseColor;
            }

            if (_quantityMap.TryGetValue(en, out Color cl))
            {
                return cl;
            }

            return null;
        }

        public Color BaseColor { get { return _baseColor; } }

        public IEnumerable<KeyValuePair<QuantityEnum, Color>> GetAllQuantities()
        {
            // Returns a snapshot list, so later SetQuantity calls do not change what a caller
            // already holds.
            return _quantityMap.ToList();
        }

        /// <summary>
        /// Does not change the flag; in all-quantities mode the stored entry is kept but GetColor
        /// still returns the base colour.
        /// </summary>
        internal void SetQuantity(QuantityEnum quantity, Color color)
        {
            _quantityMap[quantity] = color;
        }
        #endregion methods
    }
}
