/*
 * Two severity levels, Info and Error, with implicit values 0 and 1.
 */
namespace SYLEMEX.Mobile.Models.ApiRequests
{
    public enum LogLevel
    {
        Info,
        Error
    }
}
