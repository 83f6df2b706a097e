using System;
using System.Collections.Generic;
using System.IO;
using EtWebServices;
using Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dordanix.Tests
{
    /// <summary>
    /// Base of every test: one web service replacement for the process (the app reads its address once),
    /// reset to its seed for each test, a fresh app data folder, and the phone stand-in driving the app.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected static readonly Server Server = StartServer();
        protected readonly PhoneHost Phone = new PhoneHost();
        protected readonly string DataFolder = Directory.CreateTempSubdirectory("dordanix-test-").FullName;

        static Server StartServer()
        {
            Server server = Server.Start();
            Environment.SetEnvironmentVariable("DORDANIX_BASE_URL", server.BaseUrl);
            return server;
        }

        protected PhoneTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Server.Reset();
            Server.Failing = false;
        }

        /// <summary>Runs the commands in turn; returns what the last one printed, its screen last.</summary>
        protected string Run(params string[] commands)
        {
            string printed = "";
            foreach (string command in commands) printed = Phone.Run(command);
            return printed;
        }

        protected string Login(string email = "mario.rossi@example.it", string password = "mario123") =>
            Run("type E-Mail " + email, "type Password " + password, "tap Login");

        /// <summary>Starts the app, logs in and opens the flat named (by its row on the home page).</summary>
        protected string OpenFlat(string flat = "Casa Rossi")
        {
            Phone.Start();
            Login();
            return Run("tap \"" + flat + "\"");
        }

        /// <summary>The "#N" of the first numbered line of the screen that holds part.</summary>
        protected static string Numbered(string screen, string part)
        {
            foreach (string line in screen.Split('\n'))
            {
                if (line.StartsWith("#") && line.Contains(part)) return line.Substring(0, line.IndexOf(' '));
            }
            throw new Xunit.Sdk.XunitException("nothing numbered holds " + part + " on:\n" + screen);
        }

        /// <summary>The names of the pages the app makes its main page from now on, filled as it does.</summary>
        protected List<string> PagesShown()
        {
            var pages = new List<string>();
            Phone.Main.Invoke(() =>
            {
                Phone.App.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") pages.Add(Phone.App.MainPage.GetType().Name); };
                return 0;
            });
            return pages;
        }

        /// <summary>Shows the page again as a platform does when it comes back to it (it disappears and appears once more); returns the screen.</summary>
        protected string ShowAgain(Func<Xamarin.Forms.Page> page)
        {
            Phone.Main.Invoke(() => { Xamarin.Forms.Page shown = page(); shown.SendDisappearing(); shown.SendAppearing(); return 0; });
            return Phone.Screen();
        }

        protected string Stored(string name)
        {
            string path = Path.Combine(DataFolder, name + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public void Dispose() => Phone.Stop();
    }
}
