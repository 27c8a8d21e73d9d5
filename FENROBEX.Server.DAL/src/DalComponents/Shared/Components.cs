/*
 * Reads and writes component rows in the server database by calling stored procedures through a
 * DataAgent obtained from NewDataAgent. Each method fills a StoredProcedure with input parameters
 * and runs it inside a using block that disposes the agent. Where a method opens a connection, it
 * closes it in a finally. The readers turn each result row into a ComponentRecord, mapping the
 * stored ComponentType codes 0 and 1 to PNode and Site, and the insert maps them back the same
 * way. Only the insert runs in a transaction, and when a stored procedure cannot run, every write
 * method throws DatabaseInsertException.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Server.Common;
using SolsaVel = FENROBEX.Server.Common.SolsaVel;

using FENROBEX.DAL;

using FENROBEX.DAL.Database;


using FENROBEX.DBFramework;

using FENROBEX.DBFramework.StoredProcedures;

using FENROBEX.Server.DAL.DalComponents.Interfaces;

using FENROBEX.Server.DAL.Database;

namespace FENROBEX.Server.DAL.DalComponents.Shared
{
    /// <summary>
    /// No fields are declared, so each call gets a fresh DataAgent and no connection state is kept
    /// between calls.
    /// </summary>
    public class Components : DbDALComponent, IComponents
    {
        /// <summary>
        /// Because the constructor is protected internal, instances come only from this assembly or
        /// from derived classes; the parent DAL is handed to the base.
        /// </summary>
        protected internal Components( DbServerDAL Parent )
            : base( Parent )
        {
        }

        /// <summary>
        /// Returns each row of Comp_Components_GETALL as a ComponentRecord; the list is never null
        /// and is empty when the procedure yields no rows.
        /// </summary>
        public System.Collections.Generic.ICollection<ComponentRecord> GetComponents()
        {
            System.Collections.Generic.List<ComponentRecord> RetVal = new List<ComponentRecord>();

            using( DataAgent DAL = this.NewDataAgent() )
            {
                StoredProcedure SP = new StoredProcedure( "Comp_Components_GETALL" );
                // The connection is opened before the try, so the finally only closes a connection
                // that was opened; if opening throws, the using block still disposes the agent.
                DAL.OpenConnection();

                try
                {
                    // Execute the reader
                    using( System.Data.Common.DbDataReader DBReader = DAL.ExecuteReader( SP ) )
                    {
                        // This early return still runs the reader's using and the finally, so the
                        // connection is closed and an empty list comes back.
                        if( !DBReader.HasRows )
                        {
                            return RetVal;
                        }

                        while( DBReader.Read() )
                        {
                            ComponentRecord CR = new ComponentRecord();

                            CR.PhysicalName = DataAgent.GetDataReaderValue<string>( DBReader, "PhysicalName" );

                            // Get the component type
                            int intCompType = DataAgent.GetDataReaderValue<int>( DBReader, "ComponentType" );
                            // Any code other than 0 or 1 sets nothing, leaving ComponentType at
                            // default(SolsaVelType).
                            if( intCompType == 0 )
                            {
                                CR.ComponentType = SolsaVel.SolsaVelType.PNode;
                            }
                            else if( intCompType == 1 )
                            {
                                CR.ComponentType = SolsaVel.SolsaVelType.Site;
                            }

                            // Get the Connection String
                            CR.ConnectionString = DataAgent.GetDataReaderValue<string>( DBReader, "ConnectionString" );
                            // The enum cast is unchecked, so 4 becomes OleDB, while a code with no
                            // member, such as 7, is kept as an unnamed value.
                            CR.DataSource = ( ComponentRecord.DataSourceType )DataAgent.GetDataReaderValue<int>( DBReader, "DataSourceTypeID" );

                            // Get the data directory
                            CR.Path = DataAgent.GetDataReaderValue<string>( DBReader, "BaseDirectory" );

                            RetVal.Add( CR );
                        }
                    }
                }
                finally
                {
                    DAL.CloseConnection();
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Looks up one component by name through Comp_Components_GET and returns null when the
        /// procedure gives no rows.
        /// </summary>
        public ComponentRecord GetComponentData( string PhysicalName )
        {
            ComponentRecord RetVal = null;

            using( DataAgent DAL = this.NewDataAgent() )
            {
                StoredProcedure SP = new StoredProcedure( "Comp_Components_GET" );
                SPParameters Params = SP.Parameters;
                // The name is sent with size 255, the same size used by the other procedures keyed
                // by PhysicalName.
                Params.AddInputParam( "PhysicalName", 255, PhysicalName );
                DAL.OpenConnection();

                try
                {
                    // Execute the reader
                    using( System.Data.Common.DbDataReader DBReader = DAL.ExecuteReader( SP ) )
                    {
                        if( !DBReader.HasRows )
                        {
                            return RetVal;
                        }

                        // Each row replaces RetVal with a new record, so if several rows come back
                        // only the last one is returned.
                        while( DBReader.Read() )
                        {
                            RetVal = new ComponentRecord();
                            // The name is taken from the argument rather than read from the row.
                            RetVal.PhysicalName = PhysicalName;

                            // Get the Connection String
                            RetVal.ConnectionString = DataAgent.GetDataReaderValue<string>( DBReader, "ConnectionString" );
                            RetVal.DataSource = ( ComponentRecord.DataSourceType )DataAgent.GetDataReaderValue<int>( DBReader, "DataSourceTypeID" );

                            // Get the data directory
                            RetVal.Path = DataAgent.GetDataReaderValue<string>( DBReader, "BaseDirectory" );

                            // Get the component type
                            int intCompType = DataAgent.GetDataReaderValue<int>( DBReader, "ComponentType" );
                            // As in GetComponents, codes other than 0 and 1 leave ComponentType at
                            // its default.
                            if( intCompType == 0 )
                            {
                                RetVal.ComponentType = SolsaVel.SolsaVelType.PNode;
                            }
                            else if( intCompType == 1 )
                            {
                                RetVal.ComponentType = SolsaVel.SolsaVelType.Site;
                            }
                        }
                    }
                }
                finally
                {
                    DAL.CloseConnection();
                }
            }

            return RetVal;
        }

        /// <summary>
        /// Adds a component row through Comp_Components_INSERT inside a transaction that is
        /// committed on success and rolled back on any exception.
        /// </summary>
        public void InsertComponent( string PhysicalName, string BaseDirectory, FENROBEX.DBFramework.DataSourceType DataSourceType, SolsaVel.SolsaVelType type, string ConnectionString )
        {
            // A null or empty name, directory or connection string each throws
            // NullReferenceException before any database work.
            if( String.IsNullOrEmpty( PhysicalName ) )
            {
                throw new NullReferenceException( "Database name cannot be null" );
            }

            if( String.IsNullOrEmpty( BaseDirectory ) )
            {
                throw new NullReferenceException( "DataDirectory cannot be null" );
            }
            if( String.IsNullOrEmpty( ConnectionString ) )
            {
                throw new NullReferenceException( "ConnectionString cannot be null" );
            }

            using( DataAgent DAL = this.NewDataAgent() )
            {
                StoredProcedure SP = new StoredProcedure( "Comp_Components_INSERT" );
                SPParameters Params = SP.Parameters;
                Params.AddInputParam( "PhysicalName", 255, PhysicalName );
                Params.AddInputParam( "BaseDirectory", BaseDirectory );
                // A type other than PNode or Site adds no ComponentType parameter.
                switch( type )
                {
                    case SolsaVel.SolsaVelType.PNode:
                        {
                            Params.AddInputParam( "ComponentType", 0 );
                            break;
                        }

                    case SolsaVel.SolsaVelType.Site:
                        {
                            Params.AddInputParam( "ComponentType", 1 );
                            break;
                        }
                }
                Params.AddInputParam( "ConnectionString", ConnectionString );

                // Create the return param so we know if the SP executed successfully
                Params.AddReturnParam();

                DAL.OpenConnection();
                // The transaction needs an open connection, so it begins after OpenConnection and
                // before the try whose handlers roll it back.
                DAL.BeginTransaction();

                try
                {
                    DAL.ExecuteNonQuery( SP );

                    // The return value is read before the commit, so an exception while reading or
                    // casting it reaches the general handler and rolls the insert back.
                    int intRetVal = ( int )( ( SPParameter )SP.Parameters.GetReturnParam() ).Value;
                    DAL.CommitTransaction();
                }
                catch( DataAgent.CouldNotRunStoredProcedureException ex )
                {
                    // A stored procedure failure is rolled back and replaced by
                    // DatabaseInsertException, which does not carry the original exception.
                    DAL.RollbackTransaction();
                    throw new DatabaseInsertException();
                }
                catch( Exception )
                {
                    DAL.RollbackTransaction();
                    // Other errors are rolled back and rethrown with their original stack trace
                    // kept.
                    throw;
                }
                finally
                {
                    DAL.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Removes the component row named PhysicalName through Comp_Components_DELETE; a null or
        /// empty name throws NullReferenceException.
        /// </summary>
        public void DeleteComponent( string PhysicalName )
        {
            if( String.IsNullOrEmpty( PhysicalName ) )
            {
                throw new NullReferenceException( "PhysicalName cannot be null" );
            }

            // The procedure is built before the agent exists, and this method itself neither opens
            // nor closes a connection nor manages a transaction.
            StoredProcedure SP = new StoredProcedure( "Comp_Components_DELETE" );
            SPParameters Params = SP.Parameters;
            Params.AddInputParam( "PhysicalName", 255, PhysicalName );
            // Create the return param so we know if the SP executed successfully
            Params.AddReturnParam();

            using( DataAgent DAL = this.NewDataAgent() )
            {
                try
                {
                    DAL.ExecuteNonQuery( SP );
                }
                catch( DataAgent.CouldNotRunStoredProcedureException ex )
                {
                    // Failure to run the procedure is reported as DatabaseInsertException, the
                    // same type the other write methods throw.
                    throw new DatabaseInsertException();
                }
            }
        }

        /// <summary>
        /// Sets a component's connection string through Comp_Components_UPDATE, sending only the
        /// name and the new string.
        /// </summary>
        public void UpdateComponentConnectionString( string PhysicalName, string NewConnectionString )
        {
            if( String.IsNullOrEmpty( PhysicalName ) )
            {
                throw new NullReferenceException( "PhysicalName cannot be null" );
            }

            StoredProcedure SP = new StoredProcedure( "Comp_Components_UPDATE" );
            SPParameters Params = SP.Parameters;
            Params.AddInputParam( "PhysicalName", 255, PhysicalName );
            // The parameter size is the string's own length, for example 40 for a 40-character
            // string; a null NewConnectionString throws NullReferenceException here, before any
            // database call.
            Params.AddInputParam( "ConnectionString", NewConnectionString.Length, NewConnectionString );

            // Create the return param so we know if the SP executed successfully
            Params.AddReturnParam();

            using( DataAgent DAL = this.NewDataAgent() )
            {
                try
                {
                    DAL.ExecuteNonQuery( SP );
                }
                catch( DataAgent.CouldNotRunStoredProcedureException ex )
                {
                    throw new DatabaseInsertException();
                }
            }
        }

        /// <summary>
        /// Writes a status code through the same Comp_Components_UPDATE procedure, this time with a
        /// Status parameter in place of ConnectionString.
        /// </summary>
        public void UpdateComponentStatus( string PhysicalName, SolsaVel.SolsaVelStatus Status )
        {
            if( String.IsNullOrEmpty( PhysicalName ) )
            {
                throw new NullReferenceException( "PhysicalName cannot be null" );
            }

            StoredProcedure SP = new StoredProcedure( "Comp_Components_UPDATE" );
            SPParameters Params = SP.Parameters;
            Params.AddInputParam( "PhysicalName", 255, PhysicalName );
            // Statuses map to codes 8 to 11: the five non-running states share 8, Running is 9,
            // Paused is 10 and Failed is 11.
            switch( Status )
            {
                case SolsaVel.SolsaVelStatus.Stopped:
                case SolsaVel.SolsaVelStatus.Starting:
                case SolsaVel.SolsaVelStatus.Stopping:
                case SolsaVel.SolsaVelStatus.Unknown:
                case SolsaVel.SolsaVelStatus.Closed:
                    {
                        Params.AddInputParam( "Status", 8 );
                        break;
                    }
                case SolsaVel.SolsaVelStatus.Running:
                    {
                        Params.AddInputParam( "Status", 9 );
                        break;
                    }
                case SolsaVel.SolsaVelStatus.Paused:
                    {
                        Params.AddInputParam( "Status", 10 );
                        break;
                    }
                case SolsaVel.SolsaVelStatus.Failed:
                    {
                        Params.AddInputParam( "Status", 11 );
                        break;
                    }
                // Any status value not listed, such as an integer cast to SolsaVelStatus with no
                // matching member, throws ArgumentException before an agent is created.
                default:
                    {
                        throw new ArgumentException( "The given status is invalid" );
                    }
            }

            // Create the return param so we know if the SP executed successfully
            Params.AddReturnParam();

            using( DataAgent DAL = this.NewDataAgent() )
            {
                try
                {
                    DAL.ExecuteNonQuery( SP );
                }
                catch( DataAgent.CouldNotRunStoredProcedureException ex )
                {
                    throw new DatabaseInsertException();
                }
            }
        }

        #region Exceptions

        /// <summary>
        /// These parameterless exception types carry no message, so callers tell them apart by type
        /// alone.
        /// </summary>
        public class DatabaseNameNotSpecifiedException : Exception
        {
            public DatabaseNameNotSpecifiedException()
            {
            }
        }

        public class CouldNotRetriveDatabaseDefaultDirectoryException : Exception
        {
            public CouldNotRetriveDatabaseDefaultDirectoryException()
            {
            }
        }

        public class DatabaseExistsException : Exception
        {
            public DatabaseExistsException()
            {
            }
        }

        public class DatabaseInsertException : Exception
        {
            public DatabaseInsertException()
            {
            }
        }

        public class DatabaseDeleteException : Exception
        {
            public DatabaseDeleteException()
            {
            }
        }

        /// <summary>
        /// Carries the DataAgent status so a handler can read the server's reported state.
        /// </summary>
        public class DatabaseServerException : Exception
        {
            public DataAgent.DBStatus Status;
            public DatabaseServerException( DataAgent.DBStatus prmStatus )
            {
                Status = prmStatus;
            }
        }

        /// <summary>
        /// Wraps any inner exception with an empty message.
        /// </summary>
        public class GetComponentsException : Exception
        {
            public GetComponentsException( Exception ex )
                : base( string.Empty, ex )
            {
            }

            /// <summary>
            /// Takes a message and accepts only a CouldNotRunStoredProcedureException as the inner
            /// cause.
            /// </summary>
            public GetComponentsException( string msg, DataAgent.CouldNotRunStoredProcedureException ex )
                : base( msg, ex )
            {
            }
        }
        #endregion
    }
}
