/*
 * Wraps one image location as a Url string.
 */
namespace SYLEMEX.Mobile.Models.Common
{
    public class ImageViewModel
    {
        public string Url { get; set; }
    }
}
