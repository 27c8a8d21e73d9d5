/*
 * Orders configuration group names. Six known names get fixed ranks and always come first, in that
 * order, and every other name follows them, compared as strings.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class GroupsComparer : IComparer<string>
  {

    private  Dictionary<string, int> _orderDictionary;

    public GroupsComparer()
    {
      _orderDictionary = new Dictionary<string, int>();
      _orderDictionary[ConfigurationGroupEnum.Common.ToString()] = 0;
      _orderDictionary[ConfigurationGroupEnum.Information.ToString()] = 1;
      _orderDictionary[ConfigurationGroupEnum.G5.ToString()] =  2;
      _orderDictionary[ConfigurationGroupEnum.Profibus.ToString()] = 3;
      _orderDictionary["Tags"] = 4;
      _orderDictionary["AdvancedComponentConfiguration"] = 5;
      
    }
    #region IComparer<string> Members

    /// <summary>
    /// Example: sorting Zeta, Tags, Common, Alpha gives Common, Tags, Alpha, Zeta. Unknown names
    /// are compared with string CompareTo, which is culture-sensitive. A null name throws from the
    /// dictionary lookup.
    /// </summary>
    public int Compare(string x, string y)
    {
      int firstValue;
      if (!_orderDictionary.TryGetValue(x, out firstValue))
      {
        firstValue = -1;
      }
      int secondValue;
      if (!_orderDictionary.TryGetValue(y, out secondValue))
      {
        secondValue = -1;
      }

      if(firstValue < 0 && secondValue <0)
      {
        return x.CompareTo(y);
      }
      if(firstValue >=0 && secondValue >=0)
      {
        return firstValue.CompareTo(secondValue);
      }
      if(firstValue >= 0 && secondValue < 0)
      {
        return -1;
      }
      if(firstValue < 0 && secondValue >= 0)
      {
        return 1;
      }
      return 0;
    }

    #endregion
  }
}
