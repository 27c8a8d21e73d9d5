namespace FENROBEX.Server.Common.Xml
{

  #region IInitializeAfterDeSerialization Interface
  /// <summary>Interface for initializing an object after deserialization</summary>
  public interface IInitializeAfterDeSerialization
  {
    /// <summary>Method to invoke after deserializing an object</summary>
    /// <param name="args">Aditional data passed to the initializer</param>
    void InitializeAfterDeSerialization(params object[] args);
  }
  #endregion

  #region IShouldSaveBeforeSerialization Interface
  /// <summary>Interface for performing actions before an Serialization occurs</summary>
  public interface IShouldSaveBeforeSerialization
  {
    /// <summary>Method to perform action before Serialization</summary>
    void SaveBeforeSerialization();
  }
  #endregion
}
