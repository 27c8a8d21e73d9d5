/*
 * Groups child WordElementBase items under one element type and keeps them in insertion order.
 * Callers can append to the list, take a copy of it, or get and replace the live list itself
 * through ElementList.
 */
using FENROBEX.CommonUI.Enums;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data.Investigation.Export
{
    public class ContainerElement : WordElementBase
    {
        List<WordElementBase> _elements;

        public ContainerElement(WordElementType elementType) : base(elementType)
        {
            _elements = new List<WordElementBase>();
        }

        public void AddElement(WordElementBase element)
        {
            _elements.Add(element);
        }

        public IEnumerable<WordElementBase> GetAllElements()
        {
            // Returns a copy, so callers can keep enumerating it while AddElement runs.
            // ElementList hands out the same list that AddElement changes.
            return new List<WordElementBase>(_elements);
        }

        public List<WordElementBase> ElementList { get => _elements; set => _elements = value; }
    }
}
