/*
 * Runs the app end to end for tests by starting the back-end server and a phone host on one data
 * directory, then feeding the phone text commands and keeping the screen text each one returns.
 * Test parallelization is turned off for the assembly, so sessions run one at a time.
 */
using System;
using System.IO;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Phone;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SYLEMEX.Mobile.Tests
{
    /// <summary>
    /// One run of the app: the back-end stand-in and the phone stand-in, driven as a person would.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly WebApplication _server;

        public Session(int tokenLifetimeSeconds = 3600, string dataDirectory = null)
        {
            // With no directory given, a new temp folder named by a GUID keeps each session's
            // phone storage apart.
            DataDirectory = dataDirectory ?? Path.Combine(Path.GetTempPath(), "sylemex-test-" + Guid.NewGuid().ToString("N"));
            _server = ApiServerHost.Start(tokenLifetimeSeconds: tokenLifetimeSeconds);
            Screen = Phone.Start(DataDirectory);
        }

        public string DataDirectory { get; }

        public Store Store => _server.Services.GetRequiredService<Store>();

        public PhoneHost Phone { get; } = new PhoneHost();

        public string Screen { get; private set; }

        public string Do(params string[] commands)
        {
            // Only the screen after the last command is kept; with no commands the current screen
            // is returned unchanged.
            foreach (var command in commands)
                Screen = Phone.Run(command);
            return Screen;
        }

        public string SignIn(string code = "1001", string password = "merch1") =>
            Do($"type Employee Code = {code}", $"type Password = {password}", "tap Login", "wait");

        /// <summary>
        /// Starts the app again on the same phone, as a person reopening it.
        /// </summary>
        public string Restart()
        {
            // Restarting on the same DataDirectory lets data the phone stored survive into the new
            // run.
            Phone.Stop();
            return Screen = Phone.Start(DataDirectory);
        }

        public void Dispose()
        {
            Phone.Stop();
            // Dispose cannot be async, so the server's stop and dispose tasks are waited on
            // synchronously.
            _server.StopAsync().Wait();
            _server.DisposeAsync().AsTask().Wait();
        }
    }
}
