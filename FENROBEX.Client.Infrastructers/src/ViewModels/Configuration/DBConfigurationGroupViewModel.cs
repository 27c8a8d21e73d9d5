/*
 * Builds the list of data-service settings for one configuration group, tracks which of them the
 * user changed, and applies the outcome of a save. The header-based BuildParameters takes the
 * common section out of the response, wraps each of its values and hands them to the list-based
 * overload. That overload adds known port parameters in a fixed order, drops some entries, pairs
 * the SSL flag with its certificate path and then appends whatever is left. All other sections go
 * to the base class. IsConfigurationChanged, GetUpdatedValues and ApplyNewValues then walk
 * Parameters, handling single parameters and enable/value pairs separately.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Globals;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Parameters, Dispatcher, Configuration and IsEditable are not declared here and come from
    /// ListConfigurationViewModel; this class decides which entries Parameters gets and in what
    /// order.
    /// </summary>
    public class DBConfigurationGroupViewModel : ListConfigurationViewModel
    {
        public DBConfigurationGroupViewModel(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher)
            : base(configuration, groupName, dispatcher)
        {
        }

        protected override void BuildParameters(IEnumerable<IClientConfigurationParameterAndValue> responce)
        {
            try
            {
                // Keying by parameter means a duplicate parameter in the response keeps only its
                // last value, so each parameter is placed at most once.
                Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue> dict = new Dictionary<ConfigurationParameterBase, IClientConfigurationParameterAndValue>();
                foreach (IClientConfigurationParameterAndValue item in responce)
                {
                    dict[item.ConfigurationParameter] = item;
                }
                IClientConfigurationParameterAndValue res;
                // The SQL2014, Oracle12, generic and Teradata ports are added read-only. Each
                // block removes its entry from dict afterwards so the final loop does not add the
                // same parameter a second time.
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_SQL2014Port), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    conf.IsEditable = false;
                    // Dispatcher.Invoke runs the add synchronously on the dispatcher thread, so
                    // Parameters is only changed there and the add is finished before dict.Remove
                    // runs.
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    // This removes by conf.Parameter rather than by the lookup key, which relies
                    // on the created view model reporting the same parameter it was built from.
                    dict.Remove(conf.Parameter);
                }
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_Oracle12Port), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    conf.IsEditable = false;
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    dict.Remove(conf.Parameter);
                }
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_Port), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    conf.IsEditable = false;
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    dict.Remove(conf.Parameter);
                }
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_TeradataPort), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    conf.IsEditable = false;
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    dict.Remove(conf.Parameter);
                }
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_AWSTeradataPort), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    // Unlike the four ports above, the AWS Teradata, PI server, append-port and
                    // Azure SQL entries keep whatever editability the factory gives them.
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    dict.Remove(conf.Parameter);
                }
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_PIServerPort), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    dict.Remove(conf.Parameter);
                }
                //DataService_WorkDatabase
                ConfigurationParameterBase wdbP = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_WorkDatabase);
                // WorkDatabase and AJSDatabase are dropped so they never appear in the list;
                // Dictionary.Remove on an absent key simply returns false.
                dict.Remove(wdbP);
                //DataService_AJSDatabase
                ConfigurationParameterBase smfdbP = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_AJSDatabase);
                dict.Remove(smfdbP);
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_AppendPortNumber), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    dict.Remove(conf.Parameter);
                }
                if (dict.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_AzureSQLPort), out res))
                {
                    ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(res, false, null, null);
                    Dispatcher.Invoke(() =>
                    {
                        Parameters.Add(conf);
                    }
                    );
                    dict.Remove(conf.Parameter);
                }
                //SSL
                //DataService_ServerSSL
                ConfigurationParameterBase ssl = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_ServerSSL);
                ConfigurationParameterBase crt = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_CertificateFilePath);
                IClientConfigurationParameterAndValue vssl;
                IClientConfigurationParameterAndValue crt_;
                // The pair is built only when both the SSL flag and the certificate path are
                // present. If only one of them is present, it stays in dict and is shown later as
                // an ordinary parameter.
                if(dict.TryGetValue(ssl, out vssl) && dict.TryGetValue(crt, out crt_))
                {
                   // The group's own IsEditable is passed through, so the pair follows the
                   // editability of the whole group.
                   PairedEnabledConfigurationViewModel pvm = new PairedEnabledConfigurationViewModel(vssl, crt_, null, false, IsEditable, false);
                   Dispatcher.Invoke(() =>
                   {
                       Parameters.Add(pvm);
                   }
                   );
                   // Both halves are removed so neither is added again on its own by the loop
                   // below.
                   dict.Remove(pvm.EnableConfiguration.Parameter);
                   dict.Remove(pvm.Configuration.Parameter);
                }
                
               
                // The remaining entries follow the port and SSL entries in dictionary enumeration
                // order, which is not tied to the order of the response.
                foreach (var item in dict)
                {
                    // The API key is never listed. The PI port number is hidden only when the
                    // application type is PQZMob and is shown for every other type.
                    if (!item.Key.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_ApiKey)))
                    {
                        if (!(FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.PQZMob &&
                            item.Key.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataService_PIPortNumber))))
                        {
                            ConfigurationParameterViewModel conf = ConfigurationParameterFactory.CreateParameter(item.Value, false, null, null);
                            Dispatcher.Invoke(() =>
                            {
                                Parameters.Add(conf);
                            }
                            );
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so any entries added before the failure
                // stay in Parameters.
                UILoggerUtils.LogException(e, false);
            }
        }
        protected override void BuildParameters(Dictionary<string, ConfigurationParameterAndValueContainer> headerResponce)
        {
            try
            {
                // Clearing first keeps a repeated build from appending a second copy of every
                // entry.
                ClearParameters();
                // ToList takes a snapshot because headerResponce.Remove is called inside the loop,
                // and changing a Dictionary while enumerating it can invalidate the enumerator.
                foreach (var item in headerResponce.ToList())
                {
                    if (item.Key == ConfigurationParametersUtils.COMMON_CONFIGURATIONS)
                    {
                        List<IClientConfigurationParameterAndValue> listcfg = new List<IClientConfigurationParameterAndValue>();
                        foreach (var item2 in item.Value.GetAllConfigurationsParameterAndValues())
                        {
                            // Each common value is wrapped in a client parameter/value object so
                            // it can go through the list-based overload.
                            listcfg.Add(new ClientConfigurationParameterAndValue(item2, false, true));
                        }
                        // The List argument binds to the IEnumerable overload above, not back to
                        // this method.
                        BuildParameters(listcfg);
                        headerResponce.Remove(ConfigurationParametersUtils.COMMON_CONFIGURATIONS);
                        // The base class receives only the remaining sections. If the response has
                        // no common section, nothing is built, and Parameters stays empty after
                        // ClearParameters.
                        base.BuildParameters(headerResponce);
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Returns true at the first changed entry. A pair counts as changed if its enable flag
        /// changed, but its value counts only while the pair is checked. For example, an unchecked
        /// SSL pair with an edited certificate path reports no change.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            foreach (var item in Parameters)
            {
                if (item is ConfigurationParameterViewModel)
                {
                    if ((item as ConfigurationParameterViewModel).IsChanged)
                    {
                        return true;
                    }
                }
                else if (item is PairedEnabledConfigurationViewModel)
                {
                    PairedEnabledConfigurationViewModel cconf = item as PairedEnabledConfigurationViewModel;
                    if (cconf.EnableConfiguration.IsChanged)
                    {
                        return true;
                    }
                    if(cconf.IsChecked && cconf.Configuration.IsChanged)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            // Only changed values are collected. Unlike IsConfigurationChanged, a changed pair
            // value is included even when the pair is unchecked.
            ConfigurationParameterAndValueContainer cont = new ConfigurationParameterAndValueContainer();

            foreach (var item in Parameters)
            {
                if (item is ConfigurationParameterViewModel)
                {
                    var d = item as ConfigurationParameterViewModel;
                    if (d.IsChanged)
                    {
                        cont.Add(d.Parameter, d.Value);
                    }
                }
                else if (item is PairedEnabledConfigurationViewModel)
                {
                    var d = item as PairedEnabledConfigurationViewModel;
                    if (d.EnableConfiguration.IsChanged)
                    {
                        cont.Add(d.EnableConfiguration.Parameter, d.EnableConfiguration.Value);
                    }
                    if (d.Configuration.IsChanged)
                    {
                        cont.Add(d.Configuration.Parameter, d.Configuration.Value);
                    }
                }
            }

            ComponentChangedConfiguration cch = new ComponentChangedConfiguration();
            ComponentDataSourceConfiguration cdsConf;
            // The as-cast gives null for any other configuration type, and cdsConf.Components is
            // read below, so this method needs Configuration to be a
            // ComponentDataSourceConfiguration.
            cdsConf = Configuration as ComponentDataSourceConfiguration;

            cch.ServerKey = Configuration.ServerKey;
            cch.Group = Configuration.GroupCode;
            cch.UpdatedValues = cont;
            // The component ids are copied into a new list, so later changes to the
            // configuration's list do not alter the returned object.
            cch.Components = new List<Guid>(cdsConf.Components);

            return cch;
        }
        /// <summary>
        /// Parameters named in notUpdatedValues go back to their old values and every other one
        /// takes its new value. A null argument acts as an empty set, so all changed parameters
        /// take their new values.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            try
            {
                // Any exception is swallowed without logging, and items after the failing one are
                // left as they were.
                HashSet<ConfigurationParameterBase> res = null;
                if (notUpdatedValues != null)
                {
                    res = new HashSet<ConfigurationParameterBase>(notUpdatedValues);
                }
                else
                {
                    res = new HashSet<ConfigurationParameterBase>();
                }

                foreach (var item in Parameters)
                {
                    if (item is ConfigurationParameterViewModel)
                    {
                        var d = item as ConfigurationParameterViewModel;
                        // Single parameters are reloaded only when changed, but both halves of a
                        // pair are always reloaded, whether or not they changed.
                        if (d.IsChanged)
                        {
                            if (res.Contains(d.Parameter))
                            {
                                d.LoadOldValues();
                            }
                            else
                            {
                                d.LoadNewValues();
                            }
                        }
                    }
                    else if (item is PairedEnabledConfigurationViewModel)
                    {
                        var d = item as PairedEnabledConfigurationViewModel;
                        // Each half of a pair is checked against the set on its own, so the flag
                        // can take its new value while the path reverts.
                        if (res.Contains(d.EnableConfiguration.Parameter))
                        {
                            d.EnableConfiguration.LoadOldValues();
                        }
                        else
                        {
                            d.EnableConfiguration.LoadNewValues();
                        }
                        if (res.Contains(d.Configuration.Parameter))
                        {
                            d.Configuration.LoadOldValues();
                        }
                        else
                        {
                            d.Configuration.LoadNewValues();
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
    }
}
