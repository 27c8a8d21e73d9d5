/*
 * Plain data holder pairing a name with an addon code.
 */
using System;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class AddonConfiguration
    {
        public String Name
        {
            get;
            set;
        }

        public String AddonCode
        {
            get;
            set;
        }

    }
}
