/*
 * Identifies an add-on by its code and Version and converts it to and from a '#'-separated string:
 * ToString writes code#version and the string constructor splits on the same separator, so the two
 * round-trip. Equality and hashing use only these two values, so equal pairs match as dictionary
 * keys or set members.
 */
using System;

namespace FENROBEX.Data.Common.AddOns
{
  public class AddOnCodeAndVersion : IEquatable<AddOnCodeAndVersion>
  {
    #region Private members
    /// <summary>
    /// Shared with AddOnDetails, which appends further '#'-separated fields after the code and
    /// version.
    /// </summary>
    protected const char SEPERATOR = '#';
    #endregion Private members

    #region Properties
    public string AddOnCode { get; private set; }

    public Version AddOnVersion { get; private set; }
    #endregion Properties

    #region Constructors
    public AddOnCodeAndVersion(string code, Version version)
    {
      this.AddOnCode = code;
      this.AddOnVersion = version;
    }

    /// <summary>
    /// Only the first two parts are used and any further parts are ignored, e.g. "ABC#1.2#True"
    /// gives code ABC and version 1.2. Fewer than two parts throws ArgumentException, and new
    /// Version throws when the second part is not a valid version such as "1".
    /// </summary>
    public AddOnCodeAndVersion(string addOnCodeAndVersionAndIsLIcensed)
    {
      string[] param = addOnCodeAndVersionAndIsLIcensed.Split(SEPERATOR);
      if (param.Length < 2)
      {
        throw new ArgumentException();
      }

      this.AddOnCode = param[0];
      this.AddOnVersion = new Version(param[1]);
    }
    #endregion Constructors

    #region IEquatable
    public override bool Equals(object obj)
    {
      AddOnCodeAndVersion code = obj as AddOnCodeAndVersion;
      if (code == null)
      {
        return false;
      }
      return this.Equals(code);
    }

    public bool Equals(AddOnCodeAndVersion other)
    {
      if (!this.AddOnCode.Equals(other.AddOnCode))
      {
        return false;
      }

      if (!this.AddOnVersion.Equals(other.AddOnVersion))
      {
        return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      return (this.AddOnCode.GetHashCode() + this.AddOnVersion.GetHashCode());
    }

    public override string ToString()
    {
      return this.AddOnCode + SEPERATOR + this.AddOnVersion.ToString();
    }
    #endregion
  }
}
