// Stand-in for the Plugin.SimpleAudioPlayer package, used because NuGet here does not serve it.
using System.IO;
using Xamarin.Forms;

namespace Plugin.SimpleAudioPlayer
{
    /// <summary>Plays one loaded sound.</summary>
    public interface ISimpleAudioPlayer
    {
        /// <summary>Loads the sound; false when there is none.</summary>
        bool Load(Stream audioStream);

        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return new SimpleAudioPlayerImplementation();
        }
    }

    /// <summary>
    /// The phone's speaker is the "Phone.Sound" message: playing sends it with the size of the
    /// loaded sound, and the phone host shows that a sound played.
    /// </summary>
    internal class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        private byte[] _sound;

        public bool Load(Stream audioStream)
        {
            _sound = null;
            if (audioStream == null)
            {
                return false;
            }

            using (var buffer = new MemoryStream())
            {
                audioStream.CopyTo(buffer);
                _sound = buffer.ToArray();
            }

            return _sound.Length > 0;
        }

        public void Play()
        {
            if (_sound != null && _sound.Length > 0)
            {
                MessagingCenter.Send<object, string>(this, "Phone.Sound", $"{_sound.Length} bytes");
            }
        }
    }
}
