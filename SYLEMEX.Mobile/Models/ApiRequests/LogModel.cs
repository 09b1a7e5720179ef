/*
 * Packages one log entry with its level, message, exception, and the method and class it came
 * from.
 */
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Models.Domain;
using System;

namespace SYLEMEX.Mobile.Models.ApiRequests
{
    public class LogModel
    {
        public LogLevel Level { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public string Method { get; set; }
        public string Class { get; set; }
        /// <summary>
        /// The initializer runs at construction, so each new entry takes whatever App.User holds at
        /// that moment unless the caller sets another.
        /// </summary>
        public User User { get; set; } = App.User;
    }
}
