// Stand-in for the phone: starts the web service replacement unless DORDANIX_BASE_URL names one, switches the phone
// on with the app, then runs the commands read from standard input, one a line, printing the screen after each.
using System;

namespace Phone
{
    public static class Program
    {
        public static int Main()
        {
            var server = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DORDANIX_BASE_URL")) ? EtWebServices.Server.Start() : null;
            if (server != null) Environment.SetEnvironmentVariable("DORDANIX_BASE_URL", server.BaseUrl);
            var phone = new PhoneHost();
            phone.Start();
            for (string line; (line = Console.ReadLine()) != null;)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                Console.WriteLine("> " + line);
                phone.Run(line);
                if (line == "quit") break;
            }
            phone.Stop();
            server?.Stop();
            return 0;
        }
    }
}
