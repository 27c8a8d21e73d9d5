/*
 * Wraps the base configuration store with accessors keyed by ConfigParams. The
 * ExtendedFeatures_bool setting is kept only in memory on this instance; every other parameter
 * goes to the base class under its enum name. A read that finds nothing falls back to
 * ConfigDefaults and adds that default to the base cache.
 */
using System;
using System.Text;

using FENROBEX.DAL;
using FENROBEX.DAL.Database;

using FENROBEX.Node.Common.Configuration;

namespace FENROBEX.Node.DAL.Database
{
    /// <summary>
    /// Makes the debugger step over this class's members.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    public class NodeConfiguration : Configuration, INodeConfiguration
    {

        private bool _ExtendedFeatures_bool;

        protected internal NodeConfiguration(DbNodeDAL Parent): base(Parent)
        {
            _ExtendedFeatures_bool = false;
        }

        new public T GetConfiguration<T>(ConfigParams Param)
        {

            T _ret = default(T);

            try
            {
                if (Param == ConfigParams.ExtendedFeatures_bool)
                {
                    // ExtendedFeatures_bool is never read from the base store. It starts false in
                    // the constructor and changes only through SetConfiguration.
                    return FENROBEX.DBFramework.TypeConverter.Convert<T>(this._ExtendedFeatures_bool);
                }
                return base.GetConfiguration<T>(Param.ToString());
            }
            catch (Configuration.ConfigurationInfoNotFoundException)
            {
                // The default is cached under the same name the lookup used, so the fallback value
                // is also recorded in the base cache.
                _ret = ConfigDefaults.GetDefaultValue<T>(Param);
                base.AddToCache<T>(Param.ToString (), _ret);
                return _ret;
            }


        }



        new public bool SetConfiguration<T>(ConfigParams Param, T Value)
        {

            if (Param == ConfigParams.ExtendedFeatures_bool)
            {

                // The value is boxed for Convert.ToBoolean, so a bool, a "true" or "false" string,
                // or a number are all accepted.
                bool _value = Convert.ToBoolean (Value);

                // notify if is change
                if (this._ExtendedFeatures_bool != _value) 
                { 
                   
                    // Listeners are notified only on a real change. Setting the same value again
                    // still returns true, but nothing is raised.
                    this._ExtendedFeatures_bool = _value;
                    base.NotifyConfigChanged(Param.ToString(), Value.ToString ());
                
                }
                
                return true;
            }

            return base.SetConfiguration<T>(Param.ToString(), Value);

        }



        new public bool DeleteConfiguration(ConfigParams Param)
        {

            return base.DeleteConfiguration(Param.ToString());

        }

    }

}
