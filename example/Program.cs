using System;
using System.IO;

namespace ATV212SystemServices.Example
{
    /// <summary>
    /// Console host of the ATV212 system services: opens the project on a drive file (default stubs/Drive.xml)
    /// and runs the commands read from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Entry point: the optional argument is the drive file.
        /// </summary>
        public static void Main(string[] args)
        {
            ProjectHost host = new ProjectHost(args.Length > 0 ? args[0] : Path.Combine("stubs", "Drive.xml"));
            Console.WriteLine("ATV212 system services example; type a command, or help.");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                host.Execute(line);
            }
        }
    }
}
