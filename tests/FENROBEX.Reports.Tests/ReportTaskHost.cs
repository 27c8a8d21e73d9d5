using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Tasks.Tests;

namespace FENROBEX.Reports.Tests
{
    /// <summary>
    /// The server's side of a report task (the Tasks tests' TaskHost: found and activated through the build's pipeline
    /// folders, its requests answered by <see cref="Answer"/> the way the server answers them), and a run's end.
    /// </summary>
    internal sealed class ReportTaskHost
    {
        private readonly TaskHost _host = new TaskHost();

        public List<FENROBEXRecordBase> Requests => _host.Requests;
        public Func<FENROBEXRecordBase, FENROBEXRecordBase> Answer { set => _host.Answer = value; }
        public ITaskState FinalState => _host.States.LastOrDefault();

        public ITask Activate(string addOnCode) => _host.Create(addOnCode);

        /// <summary>Runs the task to its end and returns the report files it lists as its outputs.</summary>
        public List<string> Run(ITask task, ConfigurationParameterAndValueContainer configuration)
        {
            _host.Run(task, configuration);
            return task.GetOutput().Select(o => o.FullPath).ToList();
        }

        /// <summary>The texts a PDF of the report stand-in shows, in page order.</summary>
        public static List<string> PdfTexts(string path)
        {
            string pdf = File.ReadAllText(path, System.Text.Encoding.GetEncoding(1252));
            return Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\) Tj").Cast<Match>()
                .Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")).ToList();
        }
    }
}
