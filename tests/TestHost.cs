using System;
using System.IO;
using ATV212SystemServices.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ATV212SystemServices.Tests
{
    /// <summary>
    /// The example's host on a drive file of the tests' output, and the console text of a command.
    /// </summary>
    internal static class TestHost
    {
        /// <summary>
        /// Path of a file copied into the tests' output: stubs/Drive.xml, Data/..., stubs/Loader....
        /// </summary>
        public static string File(string relativePath)
        {
            return Path.Combine(AppContext.BaseDirectory, relativePath);
        }

        /// <summary>
        /// A project opened on a drive file (default: the stand-in's stubs/Drive.xml).
        /// </summary>
        public static ProjectHost Open(string driveFile = "stubs/Drive.xml")
        {
            return new ProjectHost(File(driveFile));
        }

        /// <summary>
        /// What a command of the example writes to the console.
        /// </summary>
        public static string Run(this ProjectHost host, string commandLine)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                host.Execute(commandLine);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
