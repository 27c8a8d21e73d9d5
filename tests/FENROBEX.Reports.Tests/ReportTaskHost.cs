using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;

namespace FENROBEX.Reports.Tests
{
    /// <summary>
    /// The server's side of a report task: the add-in found and activated through the build's pipeline folders, its
    /// requests (XML and binary) answered by <see cref="Answer"/> the way the server answers them, and a run's end.
    /// </summary>
    internal sealed class ReportTaskHost
    {
        private static readonly string AddOnsFolder = Path.Combine(RepositoryFolder(), "bin", "FENROBEX", "AddOns");

        public readonly List<FENROBEXRecordBase> Requests = new List<FENROBEXRecordBase>();
        public Func<FENROBEXRecordBase, FENROBEXRecordBase> Answer;
        public ITaskState FinalState;

        public ITaskFactory Activate(string addInName)
        {
            string pipeline = Path.Combine(AddOnsFolder, "Pipeline"), tasks = Path.Combine(AddOnsFolder, "Tasks");
            AddInStore.Update(pipeline);
            AddInStore.UpdateAddIns(tasks);
            AddInToken token = AddInStore.FindAddIns(typeof(ITaskFactory), pipeline, tasks).Single(t => t.Name == addInName);
            ITaskFactory factory = token.Activate<ITaskFactory>(AppDomain.CurrentDomain);
            factory.Initialize(string.Empty, null, null, Binary, Xml);
            return factory;
        }

        /// <summary>Runs the task to its end and returns the report files it lists as its outputs.</summary>
        public List<string> Run(ITaskFactory factory, ConfigurationParameterAndValueContainer configuration)
        {
            ITask task = factory.CreateInstance(Guid.NewGuid(), "report");
            task.TaskStateChanged += (sender, e) => FinalState = e.TaskState;
            task.Run(PQZxmlWriter.WriteParameterAndValueContainer(configuration));
            return task.GetOutput().Select(o => o.FullPath).ToList();
        }

        /// <summary>The texts a PDF of the report stand-in shows, in page order.</summary>
        public static List<string> PdfTexts(string path)
        {
            string pdf = File.ReadAllText(path, System.Text.Encoding.GetEncoding(1252));
            return Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\) Tj").Cast<Match>()
                .Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")).ToList();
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
            if (request.GetRecords().Count == 0) Requests.Add(new ErrorRecord(null, PQZStatus.OK));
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
