/*
 * Extends an add-on's code and version with license, embedded and type flags, a display name and
 * update information. The code, version, both flags, type and display name round-trip through a
 * six-part '#'-separated string built on the base format. Equality and hashing add the license,
 * embedded, type and update-available flags to the base code and version, so DisplayName,
 * UpdateVersion, UpdateURL and ReleaseNotes never affect comparisons.
 */
using System;

namespace FENROBEX.Data.Common.AddOns
{
  public class AddOnDetails : AddOnCodeAndVersion
  {
    public bool IsLicenseValid { get; private set; }

    public bool IsEmbedded { get; private set; }

    public AddOnTypeEnum AddOnType { get; private set; }

    public string DisplayName
    {
      get;
      set;
    }

    public bool IsUpdateAvailable
    {
      get;
      set;
    }

    public Version UpdateVersion
    {
      get;
      set;
    }

    public string UpdateURL
    {
      get;
      set;
    }

    public string ReleaseNotes
    {
      get;
      set;
    }

    public AddOnDetails(string code, Version version, string releaseNotes, bool isLicenseValid, bool isEmbedded, AddOnTypeEnum addOnType)
      : base(code, version)
    {
      this.IsLicenseValid = isLicenseValid;
      this.IsEmbedded = isEmbedded;
      this.AddOnType = addOnType;
      this.ReleaseNotes = releaseNotes;
      this.IsUpdateAvailable = false;
    }

    /// <summary>
    /// The base constructor parses parts 0 and 1 first. This constructor then needs at least six
    /// parts, as in code#version#True#False#type#name, where part 4 must parse as AddOnTypeEnum.
    /// bool.Parse and Enum.Parse throw on bad parts, and the update properties are never filled
    /// from the string.
    /// </summary>
    public AddOnDetails(string addOnCodeAndVersionAndIsLIcensed)
      : base(addOnCodeAndVersionAndIsLIcensed)
    {
      string[] param = addOnCodeAndVersionAndIsLIcensed.Split(SEPERATOR);
      if (param.Length < 6)
      {
        throw new ArgumentException();
      }

      this.IsLicenseValid = bool.Parse(param[2]);
      this.IsEmbedded = bool.Parse(param[3]);
      this.AddOnType = (AddOnTypeEnum)Enum.Parse(typeof(AddOnTypeEnum), param[4]);
      this.DisplayName = param[5];
      this.IsUpdateAvailable = false;
    }

    #region IEquatable
    public override bool Equals(object obj)
    {
      AddOnDetails code = obj as AddOnDetails;
      if (code == null)
      {
        return false;
      }

      return this.Equals(code);
    }

    public bool Equals(AddOnDetails other)
    {
      if (!this.IsLicenseValid.Equals(other.IsLicenseValid))
      {
        return false;
      }

      if (!this.IsEmbedded.Equals(other.IsEmbedded))
      {
        return false;
      }

      if (!this.AddOnType.Equals(other.AddOnType))
      {
        return false;
      }

      if (!this.IsUpdateAvailable.Equals(other.IsUpdateAvailable))
      {
        return false;
      }

      return base.Equals(other);
    }

    public override int GetHashCode()
    {
      return this.IsLicenseValid.GetHashCode() + this.IsEmbedded.GetHashCode() + this.AddOnType.GetHashCode()
        + this.IsUpdateAvailable.GetHashCode() + base.GetHashCode();
    }

    public override string ToString()
    {
      string diaplayName = DisplayName;
      // An empty display name falls back to the code, so parsing the result gives DisplayName
      // equal to the code instead of an empty value.
      if (string.IsNullOrEmpty(diaplayName))
      {
        diaplayName = AddOnCode;
      }
      return base.ToString() + SEPERATOR + this.IsLicenseValid.ToString() + SEPERATOR
        + this.IsEmbedded.ToString() + SEPERATOR + this.AddOnType.ToString() + SEPERATOR + diaplayName;
    }
    #endregion IEquatable
  }
}
