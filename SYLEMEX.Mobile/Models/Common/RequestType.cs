/*
 * HTTP verbs Get through Patch, numbered 0 to 4 in declaration order.
 */
namespace SYLEMEX.Mobile.Models.Common
{
    public enum RequestType
    {
        Get,
        Post,
        Put,
        Delete,
        Patch
    }
}
