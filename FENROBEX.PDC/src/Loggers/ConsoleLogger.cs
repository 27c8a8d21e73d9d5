/*
 * Writes log messages to the console: errors go to standard error, while info and warnings share
 * standard output with no level prefix.
 */
using FENROBEX.PDC.Contracts;
using System;

namespace FENROBEX.PDC.Loggers
{
    public class ConsoleLogger : ILogger
    {
        public void LogError(string message)
        {
            Console.Error.WriteLine(message);
        }

        public void LogInfo(string message)
        {
            Console.WriteLine(message);
        }

        public void LogWarning(string message)
        {
            Console.WriteLine(message);
        }
    }
}
