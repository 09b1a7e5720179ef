/*
 * Backs a scanner settings page whose options live in SecureStorage. The constructor reads each
 * stored value into its property, and every property setter writes the value straight back,
 * keeping storage and page in step. Boolean options are stored as "True", "False" or the text
 * "null", and numeric delays are stored with a per-option minimum. A reset restores fixed defaults
 * through the same setters, and closing returns to the root and then to the dashboard route.
 */
using SYLEMEX.Mobile.Views;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class ScannerConfigViewModel : BaseViewModel<ScannerConfigPage>
    {
        private bool? _tryHarder;
        private bool? _pureBarcode;
        private bool? _useCode39ExtendedMode;
        private bool? _assumeGS1;
        private bool? _useNativeScanning;
        private bool? _disableAutofocus;
        private int? _delayBetweenContinuousScans;
        private int? _delayBetweenAnalyzingFrames;
        private int? _initialDelayBeforeAnalyzingFrames;

        public ICommand ResetScanningOptionCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        public ScannerConfigViewModel()
        {
            Title = @"Scanner settings";

            ResetScanningOptionCommand = new Command(ResetScanningOption);

            CloseCommand = new Command(Close);

            InitializeValuesFromCache();
        }

        private void ResetScanningOption()
        {
            // Reset goes through the property setters, so each default is also written to storage;
            // the options set to null show as false but are stored as "null", while
            // UseNativeScanning is stored as "False".
            DisableAutofocus = null;
            UseNativeScanning = false;
            PureBarcode = null;
            UseCode39ExtendedMode = null;
            AssumeGS1 = null;
            TryHarder = null;

            DelayBetweenContinuousScans = 1000;
            DelayBetweenAnalyzingFrames = 150;
            InitialDelayBeforeAnalyzingFrames = 300;
        }

        public bool? TryHarder
        {
            get => _tryHarder;
            set
            {
                // The field gets null replaced by false, but SetValue receives the original value,
                // so a null option displays false while storage keeps "null"; the other boolean
                // properties follow the same pattern.
                SetProperty(ref _tryHarder, value ?? false);
                SetValue("TryHarder", value);
            }
        }

        public bool? PureBarcode
        {
            get => _pureBarcode;
            set
            {
                SetProperty(ref _pureBarcode, value ?? false);
                SetValue("PureBarcode", value);
            }
        }

        public bool? UseCode39ExtendedMode
        {
            get => _useCode39ExtendedMode;
            set
            {
                SetProperty(ref _useCode39ExtendedMode, value ?? false);
                SetValue("UseCode39ExtendedMode", value);
            }
        }

        public bool? AssumeGS1
        {
            get => _assumeGS1;
            set
            {
                SetProperty(ref _assumeGS1, value ?? false);
                SetValue("AssumeGS1", value);
            }
        }

        public bool? UseNativeScanning
        {
            get => _useNativeScanning;
            set
            {
                SetProperty(ref _useNativeScanning, value ?? false);
                SetValue("UseNativeScanning", value);
            }
        }

        public bool? DisableAutofocus
        {
            get => _disableAutofocus;
            set
            {
                SetProperty(ref _disableAutofocus, value ?? false);
                SetValue("DisableAutofocus", value);
            }
        }

        public int? DelayBetweenContinuousScans
        {
            get => _delayBetweenContinuousScans;
            set
            {
                SetProperty(ref _delayBetweenContinuousScans, value);
                // SetValue raises values below 1000 to 1000 in storage while the field keeps the
                // value given: setting 200 shows 200 but stores "1000"; null is stored as "null".
                SetValue("DelayBetweenContinuousScans", value, 1000);
            }
        }

        public int? DelayBetweenAnalyzingFrames
        {
            get => _delayBetweenAnalyzingFrames;
            set
            {
                SetProperty(ref _delayBetweenAnalyzingFrames, value);
                SetValue("DelayBetweenAnalyzingFrames", value, 150);
            }
        }

        public int? InitialDelayBeforeAnalyzingFrames
        {
            get => _initialDelayBeforeAnalyzingFrames;
            set
            {
                SetProperty(ref _initialDelayBeforeAnalyzingFrames, value);
                SetValue("InitialDelayBeforeAnalyzingFrames", value, 300);
            }
        }

        /// <summary>
        /// Blocks on SecureStorage; the text "null" becomes null and any other value goes through
        /// Convert.ToBoolean, so a missing key, which reads as null, yields false.
        /// </summary>
        private bool? ToBoolValue(string key)
        {
            var storedValue = SecureStorage.GetAsync(key).Result;
            return storedValue == "null"
                ? (bool?)null
                : Convert.ToBoolean(storedValue);
        }

        /// <summary>
        /// Clamps to defaultValue before storing: with defaultValue 150, a value of 100 is stored
        /// as "150" and 200 as "200"; Wait makes the write finish before the setter returns.
        /// </summary>
        private void SetValue(string name, int? value, int defaultValue)
            => SecureStorage.SetAsync(name, value == null
                ? "null"
                : value < defaultValue ? defaultValue.ToString() : value.Value.ToString())
                .Wait();

        private void SetValue(string name, bool? value)
           => SecureStorage.SetAsync(name, value == null ? "null" : value.Value.ToString())
               .Wait();

        private void InitializeValuesFromCache()
        {
            TryHarder = ToBoolValue(nameof(TryHarder));
            PureBarcode = ToBoolValue(nameof(PureBarcode));
            UseCode39ExtendedMode = ToBoolValue(nameof(UseCode39ExtendedMode));
            AssumeGS1 = ToBoolValue(nameof(AssumeGS1));
            UseNativeScanning = ToBoolValue(nameof(UseNativeScanning));
            DisableAutofocus = ToBoolValue(nameof(DisableAutofocus));
            // Convert.ToInt32 turns a missing stored value into 0, which the setter then stores as
            // the option's minimum, 1000 here, while the field shows 0.
            DelayBetweenContinuousScans = Convert.ToInt32(SecureStorage.GetAsync(nameof(DelayBetweenContinuousScans)).Result);
            DelayBetweenAnalyzingFrames = Convert.ToInt32(SecureStorage.GetAsync(nameof(DelayBetweenAnalyzingFrames)).Result);
            InitialDelayBeforeAnalyzingFrames = Convert.ToInt32(SecureStorage.GetAsync(nameof(InitialDelayBeforeAnalyzingFrames)).Result);
        }

        /// <summary>
        /// Pops to the root of the main page's navigation stack, then sends Shell to the absolute
        /// DashboardPage route.
        /// </summary>
        private async void Close()
        {
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            await Shell.Current.GoToAsync("//DashboardPage");
        }
    }
}
