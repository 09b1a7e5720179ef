// The phone stand-in's console: one command a line on standard input, the screen after each.
using System;
using System.IO;

namespace Phone
{
    /// <summary>
    /// Echoes and runs each input line as a phone command until "quit" or end of input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataIndex = Array.IndexOf(args, "--data");
            var dataDirectory = dataIndex >= 0 && dataIndex + 1 < args.Length
                ? args[dataIndex + 1]
                : Environment.GetEnvironmentVariable("SYLEMEX_PHONE_DATA") ?? Path.Combine(Path.GetTempPath(), "sylemex-phone");

            var phone = new PhoneHost();
            Console.Write(phone.Start(Path.GetFullPath(dataDirectory)));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine($"> {line}");
                Console.Write(phone.Run(line));
            }
            phone.Stop();
        }
    }
}
