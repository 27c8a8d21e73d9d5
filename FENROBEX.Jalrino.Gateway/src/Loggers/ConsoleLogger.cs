/*
 * Writes messages to the console prefixed with T's short type name.
 */
using FENROBEX.Jalrino.Gateway.Contracts;

using System;

namespace FENROBEX.Jalrino.Gateway.Loggers
{
    internal class ConsoleLogger<T> : ILogger<T>
    {
        public void LogError(string message) => Console.Error.WriteLine($"[{typeof(T).Name}] {message}");

        public void LogInfo(string message) => Console.WriteLine($"[{typeof(T).Name}] {message}");

        /// <summary>
        /// Warnings share standard output with info messages, and only errors go to standard error.
        /// </summary>
        public void LogWarning(string message) => Console.WriteLine($"[{typeof(T).Name}] {message}");
    }
}
