/*
 * Hands out console loggers: GetLogger names each one after the type's Name, which has no
 * namespace, and both Info and Error go through Write, which adds the level and that name.
 */
using System;

namespace Torritix.SupportAssist.Client.Logger
{
    public static class LogManager
    {
        /// <summary>
        /// Returns a logger that writes each entry as one line on standard output.
        /// </summary>
        public static ILogger GetLogger(Type type) => new ConsoleLogger(type.Name);

        private sealed class ConsoleLogger : ILogger
        {
            private readonly string _name;

            public ConsoleLogger(string name)
            {
                _name = name;
            }

            public void Info(string message) => Write("INFO", message);

            public void Error(string message) => Write("ERROR", message);

            private void Write(string level, string message)
            {
                // The fields are local time to the millisecond, level, logger name and message,
                // separated by single spaces.
                Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {_name} {message}");
            }
        }
    }
}
