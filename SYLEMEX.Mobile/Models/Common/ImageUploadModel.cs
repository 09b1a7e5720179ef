/*
 * Pairs an image content Stream with a name.
 */
using System.IO;

namespace SYLEMEX.Mobile.Models.Common
{
    public class ImageUploadModel
    {
        public Stream Image { get; set; }
        public string Name { get; set; }
    }
}
