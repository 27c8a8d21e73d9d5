using System;
using FENROBEX.DBFramework;

namespace FENROBEX.DAL
{
  /// <summary>
  /// Interface to support configuration get/set and chages notification.<br/>
  /// Since this is common to all our types of Data Agents (Mini dal/SQL Server/Hub Server/Storage) we must provide full functionality for SQL Server based data.
  /// Methods that interact with the database execute on a separate connection, so that the database could be accessed from different connections.
  /// </summary>
  public interface IConfiguration
  {
    /// <summary>
    /// Event raised when the configurations are changed.
    /// </summary>
    event FENROBEX.DAL.Database.ConfigChangedHandler eConfigChanged;

    /// <summary>
    /// Retrieves the value of a configuration parameter (from SQLite Db or the cache)
    /// </summary>
    /// <typeparam name="T">Type of the value to retrieve.</typeparam>
    /// <param name="Name">Name of parameter to get.</param>
    /// <param name="DefaultValue">The returned value in case the parameter is not found.</param>
    /// <returns>The value of the parameter.</returns>
    T GetConfiguration<T>(string Name, T DefaultValue);
    /// <summary>
    /// Retrieves the value of a configuration parameter (from SQLite Db or the cache)
    /// </summary>
    /// <typeparam name="T">Type of the value to retrieve.</typeparam>
    /// <param name="Name">Name of parameter to get.</param>
    /// <returns>The value of the parameter.</returns>
    T GetConfiguration<T>(string Name);

    /// <summary>
    /// Sets a configuration parameter (in SQLite Db)
    /// </summary>
    /// <typeparam name="T">Type of the value to set.</typeparam>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="Value">The value of the parameter.</param>
    /// <returns>True if saving to database successfull.</returns>
    bool SetConfiguration<T>(string Name, T Value);

    /// <summary>
    /// Deletes a configuration parameter from SQLite Db. <br/> 
    /// NOTE : Deleting the parameter from the DB may cause problems if the code uses this parameter and
    /// does not specify a default value.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <returns>True if saving to database successfull.</returns>
    bool DeleteConfiguration(string Name);

    /// <summary>
    /// Clears the cache of a configuration parameter(s).
    /// </summary>
    void ClearCache();

    /// <summary>
    /// Populates the Configuration cache with all parameters in the database.
    /// </summary>
    void PopulateCache();
  }
}
