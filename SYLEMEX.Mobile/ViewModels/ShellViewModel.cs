/*
 * Gives the shell a version label, built once per instance from Xamarin.Essentials
 * VersionTracking.CurrentVersion.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class ShellViewModel : BaseViewModel<AppShell>
    {
        private string _appVersion = $"App Version: {VersionTracking.CurrentVersion}";

        public string AppVersion { get { return _appVersion; } }

        public ShellViewModel()
        {
        }
    }
}
