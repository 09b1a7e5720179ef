/*
 * Signs a user in with an employee code and password and keeps the session for later runs. The
 * constructor prefills the last saved employee code and goes straight to the dashboard if the
 * stored token is still valid. On an OK reply, Login puts the user, both tokens and the first role
 * claim into App's static fields and into SecureStorage. It also saves the employee code in
 * Preferences, reports device details, and navigates to the dashboard. Any other reply puts the
 * server's message into ErrorMessage, which also drives ShowErrorMessage. EnvCommand opens a
 * SecurityCodePopUp.
 */
using SYLEMEX.Mobile.Models.ApiRequests;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using SYLEMEX.Mobile.Views.Popup;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace SYLEMEX.Mobile.ViewModels
{
    public class LoginViewModel : BaseViewModel<LoginPage>
    {
        /// <summary>
        /// Both services are resolved through DependencyService on each access.
        /// </summary>
        private IApiAccessService ApiAccessService => DependencyService.Get<IApiAccessService>();
        private IOrderService OrderService => DependencyService.Get<IOrderService>();
        private string _employeeCode;
        private string _password;
        private string _errorMessage;

        public string EmployeeCode
        {
            get => _employeeCode;
            set => SetProperty(ref _employeeCode, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// ShowErrorMessage is computed from this value, so its change is raised here by hand, or
        /// the view would not show or hide the message.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                SetProperty(ref _errorMessage, value);
                OnPropertyChanged(nameof(ShowErrorMessage));
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only messages all hide the message; Login sets an empty
        /// string on success.
        /// </summary>
        public bool ShowErrorMessage => !string.IsNullOrWhiteSpace(ErrorMessage);

        public Command LoginCommand { get; }

        public Command EnvCommand { get; }

        public LoginViewModel()
        {
            Title = "Login to SYLEMEX";
            LoginCommand = new Command(OnLoginClicked);
            EnvCommand = new Command(EnvLongPress);

            // Falls back to an empty code when no user has signed in successfully before.
            var username = Preferences.Get("Username", string.Empty);

            EmployeeCode = username;

            // A still-valid token skips the login form. The navigation is not waited on, since it
            // needs the main thread that builds this page.
            if (ApiAccessService.IsValidToken())
            {
                Shell.Current.GoToAsync("//DashboardPage");
            }
        }

        private void EnvLongPress()
        {
            // The popup push is not awaited.
            PopupNavigation.Instance.PushAsync(new SecurityCodePopUp());
        }

        private async void OnLoginClicked(object obj)
        {
            IsBusy = true;
            // The continuation clears IsBusy and then passes the task to ShowFault.
            await Login().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private async Task Login()
        {
            var request = new AuthenticateRequest
            {
                EmployeeCode = EmployeeCode,
                Password = Password
            };

            var response = await AppApiAccessService.Authenticate(request);

            // Only 200 OK counts as a successful sign-in; any other status falls through to
            // ErrorMessage.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                App.User = response.User;
                App.Token = response.Token;
                App.RefreshToken = response.RefreshToken;
                // Takes the first role claim in token order, or null when the token carries none.
                App.Role = GetRoles(response.Token).FirstOrDefault();
                ErrorMessage = string.Empty;

                // The employee code is saved for the next prefill only after a successful sign-in.
                Preferences.Set("Username", EmployeeCode);

                await SecureStorage.SetAsync("Token", response.Token);
                await SecureStorage.SetAsync("RefreshToken", response.RefreshToken);
                // The token's role claims are read a second time here. If the token carries no
                // role claim, an empty role is stored, since SecureStorage takes no null value.
                await SecureStorage.SetAsync("Role", GetRoles(response.Token).FirstOrDefault() ?? string.Empty);
                // The user is stored as a JSON string, because SecureStorage holds only strings.
                await SecureStorage.SetAsync("User", JsonConvert.SerializeObject(response.User));
                // SaveDeviceInfo catches and logs its own exceptions, so a failed device report
                // never stops the navigation below.
                await SaveDeviceInfo();

                await Shell.Current.GoToAsync("//DashboardPage");
            }
            else
            {
                ErrorMessage = response.ErrorMessage;
            }
        }

        private async Task SaveDeviceInfo()
        {
            try
            {
                // Read once, so height, width and density all come from the same snapshot.
                var displayInfo = DeviceDisplay.MainDisplayInfo;

                var deviceInfoModel = new DeviceInfoModel
                {
                    OSVersion = DeviceInfo.VersionString,
                    Manufacturer = DeviceInfo.Manufacturer,
                    Name = DeviceInfo.Name,
                    Idiom = DeviceInfo.Idiom.ToString(),
                    Model = DeviceInfo.Model,
                    Platform = DeviceInfo.Platform.ToString(),
                    Height = displayInfo.Height,
                    Width = displayInfo.Width,
                    Density = displayInfo.Density,
                    AppVersion = VersionTracking.CurrentVersion,
                    TimeZone = new System.DateTimeOffset(System.DateTime.Now).Offset.ToString()
                };

                await OrderService.AddOrUpdateDeviceInfo(deviceInfoModel);
            }
            catch (System.Exception ex)
            {
                await Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Writes each default only when the key is missing, that is when GetAsync returns null, so
        /// values already stored are kept. Several of the defaults are the literal string "null",
        /// which is a stored value and not a missing key.
        /// </summary>
        private async Task SetScanningSettings()
        {
            if (await SecureStorage.GetAsync("DisableAutofocus") == null)
            {
                await SecureStorage.SetAsync("DisableAutofocus", "false");
            }

            if (await SecureStorage.GetAsync("UseNativeScanning") == null)
            {
                await SecureStorage.SetAsync("UseNativeScanning", "false");
            }

            if (await SecureStorage.GetAsync("PureBarcode") == null)
            {
                await SecureStorage.SetAsync("PureBarcode", "null");
            }

            if (await SecureStorage.GetAsync("UseCode39ExtendedMode") == null)
            {
                await SecureStorage.SetAsync("UseCode39ExtendedMode", "null");
            }

            if (await SecureStorage.GetAsync("AssumeGS1") == null)
            {
                await SecureStorage.SetAsync("AssumeGS1", "null");
            }

            if (await SecureStorage.GetAsync("TryHarder") == null)
            {
                await SecureStorage.SetAsync("TryHarder", "null");
            }

            if (await SecureStorage.GetAsync("DelayBetweenContinuousScans") == null)
            {
                await SecureStorage.SetAsync("DelayBetweenContinuousScans", "1000");
            }

            if (await SecureStorage.GetAsync("DelayBetweenAnalyzingFrames") == null)
            {
                await SecureStorage.SetAsync("DelayBetweenAnalyzingFrames", "150");
            }

            if (await SecureStorage.GetAsync("InitialDelayBeforeAnalyzingFrames") == null)
            {
                await SecureStorage.SetAsync("InitialDelayBeforeAnalyzingFrames", "300");
            }
        }

        /// <summary>
        /// JwtSecurityToken(string) only decodes the token without validating it, and a malformed
        /// string throws. The claim type must match "role" exactly. The result is lazy and is
        /// evaluated by each FirstOrDefault call in Login.
        /// </summary>
        private IEnumerable<string> GetRoles(string jwtEncodedString)
        {
            var token = new JwtSecurityToken(jwtEncodedString);

            return token.Claims.Where(c => c.Type == "role").Select(x => x.Value);
        }
    }
}
