// Stand-in for the Plugin.Media package, used because NuGet here does not serve it.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    /// <summary>The phone's camera and photo gallery.</summary>
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<bool> Initialize();

        /// <summary>Takes a photo; null when the user cancels.</summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        /// <summary>Picks photos from the gallery; empty when the user cancels.</summary>
        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null, MultiPickerOptions pickerOptions = null);
    }

    public enum PhotoSize
    {
        Medium,
        Full
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class MultiPickerOptions
    {
        public int MaximumImagesCount { get; set; } = 10;
    }

    /// <summary>Where the camera stores the photo it takes.</summary>
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }
    }

    /// <summary>A photo file.</summary>
    public class MediaFile
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>Opens the file for reading.</summary>
        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }
}
