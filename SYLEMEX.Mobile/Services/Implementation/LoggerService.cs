/*
 * Builds log entries tagged with class and method names taken from the call stack and posts them
 * to the "logs" endpoint in the background. The public methods differ only in level and payload,
 * and none of them waits for the post to finish. An AsyncLocal flag drops any log that is raised
 * while a post is running in the same async flow.
 */
using SYLEMEX.Mobile.Models.ApiRequests;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class LoggerService : ILoggerService
    {
        private IRequestService RequestService => DependencyService.Get<IRequestService>();

        // Set while a log is being posted, so that a failing post does not post another log.
        private static readonly AsyncLocal<bool> Posting = new AsyncLocal<bool>();

        private async Task Log(LogModel log)
        {
            // The stack frame one level above the current one is taken, and whatever method it
            // reports becomes the recorded Class and Method.
            var sf = new StackFrame(1, true);
            var method = sf.GetMethod();

            // DeclaringType can be null, so Class may end up null.
            log.Class = method.DeclaringType?.FullName;
            log.Method = method.Name;

            // The flag is checked only after caller details have been filled. Inside a posting
            // flow, the entry is silently dropped.
            if (Posting.Value)
                return;

            // The post runs on a background task that is not awaited, so Log completes before the
            // request is sent and never sees its result.
            Task.Run(() =>
            {
                // The flag is set inside Task.Run, so it reaches only the posting work started
                // here and never flows back to the caller that logged.
                Posting.Value = true;
                RequestService.SendRequest("logs", RequestType.Post, log);
            });

            // Log always returns an already completed task.
            await Task.CompletedTask;
        }

        public async Task LogError(string message)
        {
            await Log(new LogModel { Message = message, Level = LogLevel.Error });
        }

        public async Task LogInfo(string message)
        {
            await Log(new LogModel { Message = message, Level = LogLevel.Info });
        }

        /// <summary>
        /// The message may be null. The exception object then carries the detail, and the entry is
        /// logged at Error level.
        /// </summary>
        public async Task LogException(Exception exception, string message = null)
        {
            await Log(new LogModel { Message = message, Level = LogLevel.Error, Exception = exception });
        }
    }
}
