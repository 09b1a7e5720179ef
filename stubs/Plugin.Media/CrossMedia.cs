// Stand-in for the Plugin.Media package, used because NuGet here does not serve it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly Lazy<IMedia> _implementation = new Lazy<IMedia>(() => new MediaImplementation());

        public static IMedia Current => _implementation.Value;
    }

    /// <summary>
    /// The phone's camera and gallery are the "Phone.Photo" message: each names a picture file,
    /// queued in order. Taking a photo hands over the next queued file (none queued: the user
    /// cancelled); picking photos hands over all queued files, up to the most the picker allows.
    /// </summary>
    internal class MediaImplementation : IMedia
    {
        private readonly ConcurrentQueue<string> _photos = new ConcurrentQueue<string>();

        public MediaImplementation()
        {
            MessagingCenter.Subscribe<object, string>(this, "Phone.Photo", (sender, path) => _photos.Enqueue(path));
        }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(_photos.TryDequeue(out var path) ? new MediaFile(path) : null);
        }

        public Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null, MultiPickerOptions pickerOptions = null)
        {
            int most = pickerOptions != null && pickerOptions.MaximumImagesCount > 0 ? pickerOptions.MaximumImagesCount : int.MaxValue;
            var files = new List<MediaFile>();
            while (files.Count < most && _photos.TryDequeue(out var path))
            {
                files.Add(new MediaFile(path));
            }

            return Task.FromResult(files);
        }
    }
}
