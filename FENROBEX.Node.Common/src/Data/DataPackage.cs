using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data {
    /// <summary>
    /// Represents a package of data objects that should be sent between tasks.
    /// </summary>
    public class DataPackage {
        /// <summary>
        /// Null until a caller assigns it.
        /// </summary>
        public List<Object> Items;
    }
}
