// The phone stand-in's console: one command a line on standard input, the screen printed after each.
using System;

namespace Stubs.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null, data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            }
            using var phone = PhoneSession.Boot(server, data);
            Console.WriteLine($"phone booted; server {phone.ServerUrl}; data {phone.DataDirectory}");
            Console.WriteLine(phone.Output());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Console.WriteLine("> " + line);
                try { phone.Do(line); }
                catch (Exception ex) { Console.WriteLine("! " + ex.Message); }
                Console.WriteLine(phone.Output());
            }
            return 0;
        }
    }
}
