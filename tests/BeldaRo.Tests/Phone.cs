using System;
using System.IO;
using System.Linq;
using AndroidHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeldaRo.Tests
{
    /// <summary>
    /// The app as a person has it: the backend stand-in on a free local port, and the Android
    /// head's MainActivity started on the host stand-in with a fresh data folder.
    /// </summary>
    public sealed class Phone
    {
        static readonly Lazy<string> backendUrl = new Lazy<string>(() => Backend.BackendServer.Start("http://127.0.0.1:0").Urls.First());

        Phone(Screen screen)
        {
            Screen = screen;
        }

        public Screen Screen { get; }

        /// <summary>
        /// What the screen shows now.
        /// </summary>
        public string Text => Screen.Render();

        public static Phone Start(string location = "32.8746,-96.8483", string dataFolder = null)
        {
            Environment.SetEnvironmentVariable("BELDARO_API_URL", backendUrl.Value);
            Environment.SetEnvironmentVariable("BELDARO_PLACES_URL", backendUrl.Value);
            Environment.SetEnvironmentVariable("BELDARO_PAYMENTS_URL", backendUrl.Value);
            Environment.SetEnvironmentVariable("BELDARO_LOCATION", location);
            Xamarin.Essentials.FileSystem.AppDataDirectory = dataFolder ?? Directory.CreateTempSubdirectory("beldaro").FullName;
            return new Phone(Screen.Launch(typeof(BeldaRo.Droid.MainActivity)));
        }

        /// <summary>
        /// Runs text-screen commands, one a line, and returns what the screen shows after them.
        /// </summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen.Execute(command);
            }

            return Text;
        }
    }
}
