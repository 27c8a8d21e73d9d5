/*
 * Builds a map from ISO currency codes to local currency symbols once, in the static constructor,
 * by walking every specific culture the runtime knows. Callers can then list the available codes
 * or look up the symbol for a code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FENROBEX.Data.TOU.Utils
{
    public static class CurrencyUtils
    {
        private static IDictionary<string, string> _currenciesMap;

        static CurrencyUtils()
        {
            _currenciesMap = CreateWorldWideCurrenciesDict();
        }

        private static Dictionary<string, string> CreateWorldWideCurrenciesDict()
        {
            var result = new Dictionary<string, string>();
            var cinfos = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            
            foreach (var cinfo in cinfos)
            {
                try
                {
                    var regInfo = new RegionInfo(cinfo.LCID);
                    // When several regions share a currency code, the symbol from the first
                    // culture enumerated is kept.
                    if (result.ContainsKey(regInfo.ISOCurrencySymbol))
                            continue;
                    
                    // Any culture whose LCID cannot be turned into a RegionInfo throws, and the
                    // catch skips it so the map is still built.
                    result.Add(regInfo.ISOCurrencySymbol, regInfo.CurrencySymbol);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        public static List<string> GetWorldWideCurrenciesList()
        {
            var res = new List<string>();
            foreach (var pair in _currenciesMap)
            {
                res.Add(pair.Key);
            }
            return res;
        }

        public static bool TryGetCurrencySymbol(string ISOCurrencySymbol, out string symbol)
        {
            // An unknown code returns false and leaves symbol null.
            return _currenciesMap.TryGetValue(ISOCurrencySymbol, out symbol);
        }
    }
}
