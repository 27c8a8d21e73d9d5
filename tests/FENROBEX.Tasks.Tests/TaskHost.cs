using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;

namespace FENROBEX.Tasks.Tests
{
    /// <summary>
    /// The server's side of a task add-in: found and activated through the build's pipeline folders, its requests
    /// (binary and XML) answered record by record by <see cref="Answer"/>, the way the server answers them.
    /// </summary>
    internal sealed class TaskHost
    {
        public static readonly string AddOnsFolder = Path.Combine(RepositoryFolder(), "bin", "FENROBEX", "AddOns");

        public readonly List<FENROBEXRecordBase> Requests = new List<FENROBEXRecordBase>();
        public Func<FENROBEXRecordBase, FENROBEXRecordBase> Answer = r => null;
        public readonly List<ITaskState> States = new List<ITaskState>();

        public static AddInToken Find<T>(string family, string addOnCode)
        {
            string pipeline = Path.Combine(AddOnsFolder, "Pipeline"), folder = Path.Combine(AddOnsFolder, family);
            AddInStore.Update(pipeline);
            AddInStore.UpdateAddIns(folder);
            return AddInStore.FindAddIns(typeof(T), pipeline, folder).Single(t => t.QualificationData[AddInSegmentType.AddIn]["AddOnCode"] == addOnCode);
        }

        public ITask Create(string addOnCode)
        {
            ITaskFactory factory = Find<ITaskFactory>("Tasks", addOnCode).Activate<ITaskFactory>(AppDomain.CurrentDomain);
            factory.Initialize(string.Empty, null, null, Binary, Xml);
            ITask task = factory.CreateInstance(Guid.NewGuid(), "test");
            task.TaskStateChanged += (sender, e) => States.Add(e.TaskState);
            return task;
        }

        /// <summary>Runs the task with the configuration as the server hands it over (PQZ XML) and gives its last state.</summary>
        public ITaskState Run(ITask task, ConfigurationParameterAndValueContainer configuration)
        {
            task.Run(PQZxmlWriter.WriteParameterAndValueContainer(configuration));
            return States.Last();
        }

        private string Xml(string request)
        {
            return PQZxmlWriter.WriteMessage(Respond((FENROBEXRequest)PQZxmlReader.ReadMessage(request)), true);
        }

        private byte[] Binary(byte[] request)
        {
            return PQZBinaryWriter.WriteMessage(Respond((FENROBEXRequest)PQZBinaryReader.ReadMessage(request, null, false)), null);
        }

        private FENROBEXResponse Respond(FENROBEXRequest request)
        {
            FENROBEXResponse response = new FENROBEXResponse(request.ID);
            foreach (FENROBEXRecordBase record in request.GetRecords())
            {
                Requests.Add(record);
                response.AddRecord(Answer(record) ?? new ErrorRecord(record.ObjectID, PQZStatus.NO_DATA));
            }
            return response;
        }

        private static string RepositoryFolder()
        {
            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }
    }
}
