/*
 * Holds the settings that AddOnConfigurationUtils reads from an add-on's XML configuration. The
 * constructor fixes every value except CompliancePath, which starts empty and is the only property
 * that can be changed afterwards.
 */
using System;

namespace FENROBEX.Data.Common.AddOns
{
  public class AddOnConfiguration
  {
    public AddOnTypeEnum AddOnType
    {
      get;
      private set;
    }

    public string AddOnName
    {
      get;
      private set;
    }

    public Version AddOnVersion
    {
      get;
      private set;
    }

    public bool CopyIntelDlls
    {
      get;
      private set;
    }

    public string CompliancePath
    {
      get;
      set;
    }

   

    public AddOnConfiguration(AddOnTypeEnum type, string name, Version version, bool copyIntelDlls)
    {
      this.AddOnType = type;
      this.AddOnName = name;
      this.AddOnVersion = version;
      this.CopyIntelDlls = copyIntelDlls;
      this.CompliancePath = string.Empty;
      
    }
  }
}
