/*
 * Configuration view models are comparable, take a parameter container through Update, and return
 * a string from GetValue.
 */
using FENROBEX.Data.Configurations;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public interface IConfigurationViewModel : IComparable
    {
        void Update(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer);
        string GetValue();
    }
}
