using System;
using System.Collections.Generic;
namespace FENROBEX.Data.LineDiagram
{
    /// <summary>
    /// Keeps the diagram position of each line id as an (x, y) pair.
    /// </summary>
    public class ComponentLineDiagram
    {
        Dictionary<Guid, Tuple<double, double>> _componentLocationOnLineDiagram;

        public ComponentLineDiagram()
        {
            _componentLocationOnLineDiagram = new Dictionary<Guid, Tuple<double, double>>();
        }

        /// <summary>
        /// Adds the line diagram id at the coordinates to map
        /// </summary>
        /// <param name="lineID">Line identifier</param>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        public void UpdateLoation(Guid lineID, double x, double y)
        {
            // The indexer overwrites an existing entry, so calling this again for the same id
            // moves it rather than adding a duplicate.
            _componentLocationOnLineDiagram[lineID] = new Tuple<double, double>(x, y);

        }
        /// <summary>
        ///Removes the line diagram with given id from the map
        /// </summary>
        /// <param name="lineID">Line identifier from the diagram</param>
        public void RemoveFromMap(Guid lineID)
        {
            // Removing an id that is not present does nothing and does not throw.
            _componentLocationOnLineDiagram.Remove(lineID);
        }
    }
}
