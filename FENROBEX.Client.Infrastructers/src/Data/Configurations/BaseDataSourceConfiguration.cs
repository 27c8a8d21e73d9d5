/*
 * Plain settings for a data source: the server key, a group code and an editable flag.
 */
using System;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class BaseDataSourceConfiguration
    {
        public ServerCompositeKey ServerKey { get; set; }

        public String GroupCode { get; set; }

        public Boolean IsEditable { get; set; }
    }
}
