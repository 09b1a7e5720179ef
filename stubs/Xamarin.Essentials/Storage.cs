// Stand-in for the Xamarin.Essentials package's netstandard build, used because that build throws off-device.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Secrets kept on the phone (here in the phone's storage file).</summary>
    public static class SecureStorage
    {
        /// <summary>The value stored under key; null when there is none.</summary>
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            return Task.FromResult(PhoneStore.Get(PhoneStore.SecureStorageSection, key));
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            PhoneStore.Set(PhoneStore.SecureStorageSection, key, value);
            return Task.CompletedTask;
        }
    }

    /// <summary>Settings kept on the phone (here in the phone's storage file).</summary>
    public static class Preferences
    {
        public static string Get(string key, string defaultValue)
        {
            return PhoneStore.Get(PhoneStore.PreferencesSection, key) ?? defaultValue;
        }

        /// <summary>Stores the value; null removes the key, as on Android.</summary>
        public static void Set(string key, string value)
        {
            PhoneStore.Set(PhoneStore.PreferencesSection, key, value);
        }
    }
}
