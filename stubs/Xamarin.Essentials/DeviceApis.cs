// Stand-in for the Xamarin.Essentials package's netstandard build, used because that build throws off-device.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        // The value the package gives it, which the app was compiled against.
        Granted = 3
    }

    /// <summary>The phone grants every permission the app asks for.</summary>
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(PermissionStatus.Granted);
            }

            public override Task<PermissionStatus> RequestAsync()
            {
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class Camera : BasePlatformPermission
        {
        }

        public class Flashlight : BasePlatformPermission
        {
        }

        public class StorageWrite : BasePlatformPermission
        {
        }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Fixed here, whereas Xamarin.Essentials reads the installed app's version.
        /// </summary>
        public static string CurrentVersion => "1.0";
    }

    /// <summary>The torch: the phone stand-in has none to light.</summary>
    public static class Flashlight
    {
        public static Task TurnOnAsync()
        {
            return Task.CompletedTask;
        }

        public static Task TurnOffAsync()
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>The browser: the phone stand-in opens nothing.</summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Only ToString is imitated; the package's DeviceIdiom also offers static values such as Phone
    /// and Tablet and equality operators.
    /// </summary>
    public readonly struct DeviceIdiom
    {
        private readonly string _idiom;

        internal DeviceIdiom(string idiom)
        {
            _idiom = idiom;
        }

        public override string ToString() => _idiom ?? string.Empty;
    }

    public readonly struct DevicePlatform
    {
        private readonly string _platform;

        internal DevicePlatform(string platform)
        {
            _platform = platform;
        }

        public override string ToString() => _platform ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Every DeviceInfo value is fixed in this stub, whereas Xamarin.Essentials reads them from
        /// the running device.
        /// </summary>
        public static string VersionString => "13";

        public static string Manufacturer => "SYLEMEX";

        public static string Name => "Phone stand-in";

        public static string Model => "Stand-in";

        public static DeviceIdiom Idiom => new DeviceIdiom("Phone");

        public static DevicePlatform Platform => new DevicePlatform("Android");
    }

    public readonly struct DisplayInfo
    {
        internal DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Fixed here, and this stub's DisplayInfo has no orientation or rotation, unlike the
        /// package, which reports the current screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 2.75);
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }

        public FeatureNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message)
            : base(message)
        {
        }
    }
}
