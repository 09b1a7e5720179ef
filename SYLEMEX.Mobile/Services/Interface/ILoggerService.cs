/*
 * Asynchronous logging of errors, information and exceptions; an exception may carry an optional
 * message.
 */
using System;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface ILoggerService
    {
        Task LogError(string message);

        Task LogInfo(string message);

        Task LogException(Exception exception, string message = null);
    }
}
