using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.AddIn.Pipeline;
using System.Diagnostics.CodeAnalysis;
using System.AddIn.Contract;
using FENROBEX.Translator.Utils;
using FENROBEX.Translator;
using FENROBEX.AddOn.Views.Common;

#region FENROBEX.AddOn.Common.IAddOnBase.cs
namespace FENROBEX.AddOn.Views.Common
{
    /// <summary>
    /// Defines part of a base class (Utilizes Add-Ins mechanism) for modules that are used as add-ins
    /// </summary>
    public interface IAddOnBase : IDisposable
    {
        /// <summary>
        /// Get current status 
        /// </summary>
        string Status { get; }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="binaryAsyncRequest">The asynchronous binary request.</param>
        /// <param name="xmlAsyncRequest">The asynchronous XML request (string need to be the request 
        /// and Action contains response according to the request).</param>
        /// <param name="binaryRequest">The binary request.</param>
        /// <param name="xmlRequest">The XML request.</param>
        void Initialize(string configuration, Action<Byte[], Action<Byte[]>> binaryAsyncRequest
                                       , Action<string, Action<string>> xmlAsyncRequest
                                       , Func<Byte[], Byte[]> binaryRequest
                                       , Func<string, string> xmlRequest
                     );


        /// <summary>
        /// Handle request synchronously
        /// </summary>
        /// <param name="request">XML request</param>
        /// <returns>XML response</returns>
        /// <remarks>
        /// Response need to complain with the set of XML requests.
        /// Response of <c>NotImplementedException</c> is treated as an invalid assembly.
        /// </remarks>
        String Request(String request);

        /// <summary>
        /// Handle binary request synchronously
        /// </summary>
        /// <param name="request">binary request</param>
        /// <returns>binary response</returns>
        /// <remarks>
        /// Response need to complain with the set of binary requests.
        /// Response of <c>NotImplementedException</c> is treated as an invalid assembly.
        /// </remarks>
        Byte[] Request(Byte[] request);

        /// <summary>
        /// Gets a value indicating whether a license is required
        /// </summary>
        /// <value>
        ///   <c>true</c> if license required; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// the license feature allows run add-on without license
        /// </remarks>
        Boolean IsLicenseRequired { get; }  
    }
}

#endregion



#region FENROBEX.AddOn.Converter.IConverter.cs

namespace FENROBEX.AddOn.Views.Converter
{
    #region StatusCode enum


    /// <summary>
    /// Status codes of the operations for the converter
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// Operation successfully completed.
        /// </summary>
        Success,

        /// <summary>
        /// Operation failed due to some error.
        /// </summary>
        Fail,

        /// <summary>
        /// No more records left to read.
        /// </summary>
        NoMoreRecords,

        /// <summary>
        /// File was not initiated.
        /// </summary>
        FileNotInitiated,
    }


    #endregion

    #region IOperationStatus interface

    /// <summary>
    /// Describes part of the operation status exposed for the convertion 
    /// </summary>
    public interface IOperationStatus
    {
        /// <summary>
        /// Gets the status code.
        /// </summary>
        StatusCode Code { get; }

        /// <summary>
        /// Gets the status description.
        /// </summary>
        string Description { get; }
    }



    #endregion


    /// <summary>
    /// Provides converter API for FENROBEX software.
    /// </summary>
    /// <remarks>
    /// Use configuration string in order to set parameters, such as input format type, output formats etc.
    /// 
    /// Configuration string:
    /// [{
    ///  Type: Translator,
    ///  BlockSize: 10
    /// }]
    /// 
    /// Types supported: Translator, ... 
    /// </remarks>
    [AddInBase]
    public interface IConverter : IAddOnBase
    {


        /// <summary>
        /// Gets the reading percentage for <see cref="GetNextRecord"/>.
        /// </summary>
        /// <param name="ID">The ID.</param>
        /// <returns></returns>
        Double GetReadingPercentage( Guid ID );

        /// <summary>
        /// Initiates the conversion from one to another data file format.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="inputStreams">Input streams.</param>
        /// <param name="ID">The ID.</param>
        IOperationStatus InitiateConverter( string configuration , IEnumerable< Stream > inputStreams , out Guid ID );

        /// <summary>
        /// Gets the next record already conversed.
        /// </summary>
        /// <param name="ID">The ID.</param>
        /// <param name="outputStream">The output stream.</param>
        /// <param name="log">The log.</param>
        IOperationStatus GetNextRecord( Guid ID , ref Stream outputStream , out List< String > log );


        /// <summary>
        /// Converts to PQZ.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="inputStreams">Input streams.</param>
        /// <param name="outputStream">The output streams.</param>
        IOperationStatus ConvertToPQZ( String configuration , IEnumerable< Stream > inputStreams , ref Stream outputStream , out List< String > log );

        /// <summary>
        /// Converts to PQZ.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="inputStreams">Input streams.</param>
        /// <param name="output">The binary PQZ.</param>
        /// <param name="log">The log.</param>
        IOperationStatus ConvertToPQZ( String configuration , IEnumerable< Stream > inputStreams , out Byte[] output , out List< String > log );

        /// <summary>
        /// Converts to PQZ.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="inputStreams">Input streams.</param>
        /// <param name="output">The XML string.</param>
        /// <param name="log">The log.</param>
        IOperationStatus ConvertToPQZ( String configuration , IEnumerable< Stream > inputStreams , out String output , out List< String > log );


        /// <summary>
        /// Converts from PQZ.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="inputStream">The input stream containing PQZ.</param>
        /// <param name="outputStreams">The output streams.</param>
        /// <param name="log">The module communication log</param>
        IOperationStatus ConvertFromPQZ( String configuration , Stream inputStream , IEnumerable< Stream > outputStreams , out List< String > log );

        /// <summary>
        /// Converts from PQZ.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="inputPQZ">The input binary data.</param>
        /// <param name="output">The output streams.</param>
        /// <param name="log">The module communication log</param>
        IOperationStatus ConvertFromPQZ( String configuration , Byte[] inputPQZ , IEnumerable< Stream > output , out List< String > log );

        /// <summary>
        /// Converts from PQZ.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="inputXML">The input XML data.</param>
        /// <param name="output">The output streams.</param>
        /// <param name="log">The module communication log</param>
        IOperationStatus ConvertFromPQZ( String configuration , String inputXML , IEnumerable< Stream > output , out List< String > log );
    }
}

#endregion



#region FENROBEX.Tasks.IOutput.cs
namespace FENROBEX.AddOn.Views.Tasks
{
    /// <summary>
    /// Produced output from the task
    /// </summary>
    public interface IOutput
    {
        /// <summary>
        /// Gets full Filename of the output
        /// </summary>
        string OutputFullName { get; }
        /// <summary>
        /// Gets the type of the output
        /// </summary>
        string OutputType { get; }
        /// <summary>
        /// Gets the output stream.
        /// </summary>
        Stream OutputStream { get; }
        /// <summary>
        /// Gets the components that are part of the task that produced the output.
        /// </summary>
        IEnumerable< Guid > RelatedComponents { get; }
    }
}
#endregion

#region FENROBEX.Tasks.ITask.cs


namespace FENROBEX.AddOn.Views.Tasks
{

    /// <summary>
    /// Contains operation status of the task
    /// </summary>
    public interface IOperationStatus
    {
        /// <summary>
        /// Gets the status code.
        /// </summary>
        OperationCode StatusCode { get; }

        /// <summary>
        /// Gets the status description.
        /// </summary>
        string Description { get; }
    }

    /// <summary>
    /// Provides behavior of the task
    /// </summary>
    /// <remarks>
    /// Workflow of <c>ITask</c>
    ///     1. <c>CreateInstance</c> -> create new instance of the task
    ///     2. <c>Run</c> -> async call to execute task, the returned value of the task have to be accessed by <c>GetOutput</c>, during execution the state is accessed by <c>TaskStateChanged</c> event
    ///     3. <c>GetOutput</c> -> access the output of successful task 
    /// </remarks>
    [SuppressMessage( "Microsoft.Naming" , "CA1716:IdentifiersShouldNotMatchKeywords" , MessageId = "Stop" , Justification = "This is the way" )]
    public interface ITask : IDisposable
    {
        /// <summary>
        /// Run synchronously the task withconfiguration
        /// </summary>
        /// <param name="xmlConfiguration">The XML configuration.</param>
        void Run( String xmlConfiguration );

        /// <summary>
        /// Run asynchronously the task with specified configuration
        /// </summary>
        /// <param name="xmlConfiguration">The XML configuration.</param>
        void RunAsync( String xmlConfiguration );

        /// <summary>
        /// Stop immediately task execution
        /// </summary>
        IOperationStatus Stop();

        /// <summary>
        /// Suspends task execution.
        /// </summary>
        IOperationStatus Suspend();

        /// <summary>
        /// Resumes execution of the task.
        /// </summary>
        IOperationStatus Resume();

        /// <summary>
        /// Validate task's configuration
        /// </summary>
        /// <param name="xmlConfiguration">XML configuration.</param>
        IOperationStatus Validate( String xmlConfiguration );

        /// <summary>
        /// Notifies the task.
        /// </summary>
        /// <param name="request">The request.</param>
        IOperationStatus Notify( String request );

        /// <summary>
        /// Notifies the task.
        /// </summary>
        /// <param name="request">The request.</param>
        IOperationStatus Notify( Byte[] request );

        /// <summary>
        /// Gets outputs as stream(s)
        /// </summary>
        /// <returns>IEnumerable of IOutput</returns>
        /// <seealso cref="IOutput"/>
        IEnumerable< IOutput > GetOutput();

        /// <summary>
        /// Gets the processed components.
        /// </summary>
        /// <returns></returns>
        IEnumerable< Guid > GetProcessedComponents();


        /// <summary>
        /// Requests information (synchronous).
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        /// <remarks>
        /// Result of <c>String.Empty</c> request represent module status
        /// </remarks>
        string Request( string request );

        /// <summary>
        /// Requests binary information (synchronous).
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        /// <remarks>
        /// Result of <c>String.Empty</c> request represent module status
        /// </remarks>
        Byte[] Request( Byte[] request );


        /// <summary>
        /// Occurs when task state is changed.
        /// </summary>
        [SuppressMessage( "Microsoft.Performance" , "CA1819:PropertiesShouldNotReturnArrays" , Justification = "Needed for Add-in model, so has to be as not Array" )]
        event EventHandler< Events.TaskStateChangendArgs > TaskStateChanged;
    }
}

#endregion

#region FENROBEX.AddOn.ITaskFactory.cs

namespace FENROBEX.AddOn.Views.Tasks
{
    /// <summary>
    /// Task factory add-in interface, used to create task instances.
    /// </summary>
    [AddInBase]
    public interface ITaskFactory : IAddOnBase
    {
        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="taskID">The task ID.</param>
        /// <param name="taskName">Name of the task.</param>
        ITask CreateInstance( Guid taskID , String taskName );

        /// <summary>
        /// Gets the task group.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "short", Justification = "Add-In System specific")]
        [SuppressMessage( "Microsoft.Usage" , "CA2227:CollectionPropertiesShouldBeReadOnly" , Justification = "Add-In System specific" )]
        string TaskGroup { get; }

        /// <summary>
        /// Gets the type of the task.
        /// </summary>
        [SuppressMessage( "Microsoft.Usage" , "CA2227:CollectionPropertiesShouldBeReadOnly" , Justification = "Add-In System specific" )]
        string TaskType { get; }
    }
}

#endregion

#region FENROBEX.AddOn.Tasks.TaskStateChangendArgs.cs




namespace FENROBEX.AddOn.Views.Tasks.Events
{
    /// <summary>
    /// Task state changed event
    /// </summary>
    public class TaskStateChangendArgs : EventArgs
    {
        /// <summary>
        /// Contains updated state of the task
        /// </summary>
        public ITaskState TaskState { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="TaskStateChangendArgs"/> class.
        /// </summary>
        /// <param name="state">The state.</param>
        public TaskStateChangendArgs( ITaskState state ) { TaskState = state; }
    }
}

#endregion



#region FENROBEX.AddOn.Tasks.ITaskState.cs

namespace FENROBEX.AddOn.Views.Tasks
{
#region enums
    /// <summary>
    /// Codes for possible states
    /// </summary>
    public enum TaskStateCode
    {
        /// <summary>
        /// The task factory successfully loaded.
        /// </summary>
        Starting ,

        /// <summary>
        /// The task ended successfully.
        /// </summary>
        [LocalizedDescription( "Common_TaskStateCode_FinishedSuccessfully" , "Finished successfully" )]
        FinishedSuccessfully ,

        /// <summary>
        /// The task finished without output
        /// </summary>
        FinishedWithoutOutput ,

        /// <summary>
        /// The task ended with errors.
        /// </summary>
        [LocalizedDescription( "Common_TaskStateCodes_FinishedWithErrors" , "Finished with errors" )]
        FinishedWithErrors ,

        /// <summary>
        /// The task result should be skipped.
        /// </summary>
        SkipTaskResult ,

        /// <summary>
        /// Error occurred.
        /// </summary>
        Error,

        /// <summary>
        /// Requesting data in progress.
        /// </summary>
        RequestingData,

        /// <summary>
        /// Computing data in progress.
        /// </summary>
        ComputingData,

        /// <summary>
        /// Creating layout.
        /// </summary>
        CreateLayout,

        /// <summary>
        /// The resumed task state (after returning from suspension)
        /// </summary>
        Resumed,

        /// <summary>
        /// The task has been stopped
        /// </summary>
        Stopped,

        /// <summary>
        /// Requested time range is too long for report
        /// </summary>
        TimeRangeIsTooLongForReport,


        /// <summary>
        /// The feeder could not be determined because there is no network model ( event position could not be resolved on the network model )
        /// </summary>
        FeederNotHaveNetwork,

        /// <summary>
        /// The task finished successfully but failed to create output
        /// </summary>
        FinishedSuccessfullyFailToWriteOutput,

        /// <summary>
        /// The task was forced to quit when detecting a long computation process that resulted from binary investigation
        /// </summary>
        CalculationTimeIsTooLongDueToBinaryInvestigation ,

        /// <summary>
        /// Task has been configured but waiting for data to arrive
        /// </summary>
        WaitForData,

        /// <summary>
        /// Could not match the analysis configuration with the topology information
        /// </summary>
        TopologyNotMatch,

        /// <summary>
        /// Module in a "standby" mode, waiting for next cycle to start
        /// </summary>
        Idle,
        // Names the server and other parts use.
        ServerNoDataError,
        ObjectNotExistOnServerError,
        NoDataAvailbleForSpecifiedTimeError,
        ServerLicenseError,
        ComponentUnhandeledError,
        Cancelled,
        TimeIntresetOverflow,
        NoInnerNetworkData,
        ComponentSpecFileNotMatchTopology,
        Started,
    }

    /// <summary>
    /// Operation code
    /// </summary>
    public enum OperationCode
    {
        /// <summary>
        /// Successful operation
        /// </summary>
        Successfull ,

        /// <summary>
        /// Failed operation
        /// </summary>
        Failed ,

        /// <summary>
        /// Task already suspended
        /// </summary>
        TheTaskAlreadySuspended ,

        /// <summary>
        /// not defined
        /// </summary>
        NotDefined ,
    }

#endregion
    /// <summary>
    /// Carries information about current state of the task.
    /// </summary>
    public interface ITaskState
    {
        /// <summary>
        /// Code for the current state of the task
        /// </summary>
        TaskStateCode StateCode { get; }

        /// <summary>
        /// Description of the state
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Percentage of accomplished work
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// Type of the task.
        /// </summary>
        string Type { get; }

        /// <summary>
        /// This property contains identification string for task
        /// </summary>
        string Name { get; }

        /// <summary>
        /// This property is used to distinguish between multiple task that have the same task name and type
        /// </summary>
        Guid TaskID { get; }

        /// <summary>
        /// Holds the content of the additional state information.
        /// The caller should ensure what kind of data this property holds by the outer component (example: PQDATA, PCMS data etc)
        /// </summary>
        string AdditionalData { get; }

        /// <summary>
        /// Holds the content for the SMS message
        /// </summary>
        string SMSNotificationMessage { get; }

        /// <summary>
        /// Holds the content for the Email notification message
        /// </summary>
        string EmailNotificationMessage { get; }
    }
}

#endregion

#region FENROBEX.AddOn.IAddOnVersion.cs

namespace FENROBEX.AddOn.Views.Version
{
    /// <summary>
    /// Get version for the specific library
    /// </summary>
    public interface IAddOnVersion
    {
        /// <summary>
        /// Gets the version.
        /// </summary>
        string Version { get; }
    }
}

#endregion

#region FENROBEX.AddOn.Communication.IGateway.cs
namespace FENROBEX.AddOn.Views
{
    /// <summary>
    /// Contains operation status of the operation
    /// </summary>
    public interface IOperationStatus
    {
        /// <summary>
        /// Gets the status code.
        /// </summary>
        StatusCode StatusCode { get; }

        /// <summary>
        /// Gets the status description.
        /// </summary>
        string StatusDescription { get; }
    }

    /// <summary>
    /// Possible status codes response from the add-in gateway
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// Not defined
        /// </summary>
        NotDefined ,
        
        /// <summary>
        /// Success
        /// </summary>
        Success ,

        /// <summary>
        /// Failure
        /// </summary>
        Failure ,

        /// <summary>
        /// Device disconnected
        /// </summary>
        DeviceIsDisconnected,

        /// <summary>
        /// IP not configured
        /// </summary>
        IPNotDefined,

        /// <summary>
        /// Transation terminated due to Server SSL Certificate invalid
        /// </summary>
        CertificateError,
        // Names the server and other parts use.
        InvalidParameter,
        timeOut,
        cacheMiss,
        InvalidLogin,
        STATUS_FETCH_HOST_SESSION_ERROR,
    }




    /// <summary>
    /// Gateway interface for communication with the hardware.
    /// </summary>
    [AddInBase]
    public interface IGateway : IAddOnBase
    {
        /// <summary>
        /// Opens the gateway.
        /// </summary>
        IOperationStatus Open();

        /// <summary>
        /// Closes the gateway.
        /// </summary>
        IOperationStatus Close();

        /// <summary>
        /// Suspends communication with Gateway.
        /// </summary>
        IOperationStatus Suspend();

        /// <summary>
        /// Resumes communication with Gateway.
        /// </summary>
        IOperationStatus Resume();

        /// <summary>
        /// Opens the connection to a component.
        /// </summary>
        /// <param name="componentID">The component ID.</param>
        /// <param name="xmlCallback">The XML callback.</param>
        /// <param name="binaryCallback">The binary callback.</param>
        /// <param name="xmlBurstCallback">XML unsolicited data.</param>
        /// <param name="binaryBurstCallback">Binary unsolicited data.</param>
        /// <param name="connectionID">The connection ID.</param>
        IOperationStatus OpenConnection( Guid componentID
                                       , Action< Guid , Guid , String , IOperationStatus , Exception > xmlCallback
                                       , Action< Guid , Guid , Byte[] , IOperationStatus , Exception > binaryCallback
                                       , Action< Guid , String , IOperationStatus , Exception > xmlBurstCallback
                                       , Action< Guid , Byte[] , IOperationStatus , Exception > binaryBurstCallback
                                       , out Guid connectionID
                                       );


        /// <summary>
        /// Closes the connection to a component.
        /// </summary>
        IOperationStatus CloseConnection( Guid connectionID );


        #region Asynchronous Request/Response

        /// <summary>
        /// Requests device asynchronously.
        /// </summary>
        IOperationStatus RequestDeviceAsync( Guid connectionID , Guid requestID , Byte[] request );

        /// <summary>
        /// Requests device asynchronously.
        /// </summary>
        IOperationStatus RequestDeviceAsync( Guid ConnectionID , Guid requestID , String request );
        #endregion


        #region Synchronous Request/Response
        /// <summary>
        /// Requests device synchronously.
        /// </summary>
        IOperationStatus RequestDevice( Guid ConnectionID , Guid requestID , Byte[] request , out Byte[] response );

        /// <summary>
        /// Requests device synchronously.
        /// </summary>
        IOperationStatus RequestDevice( Guid ConnectionID , Guid requestID , String request , out String response );
        #endregion
    }
}
#endregion
