/*
 * Holds a parsed report template: styles by name, top-level elements in document order, and an
 * optional header and footer.
 */
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data.Investigation.Export
{
    public class WordTemplate
    {
        public Dictionary<string, WordStyle> StylesMap { get; set; }

        public List<WordElementBase> DocumentStructure { get; set; }

        public ContainerElement Header { get; set; }

        public ContainerElement Footer { get; set; }
    }
}
