/*
 * Starts the Xamarin.Forms app. The constructor enables the data grid and experimental controls,
 * loads the XAML, and registers one shared instance of each service and an AutoMapper mapper with
 * DependencyService. It then restores the saved session into static properties and shows the
 * shell. OnStart reads the session from secure storage again, and AppSettings is loaded from an
 * embedded JSON resource the first time it is read.
 */
using AutoMapper;
using SYLEMEX.Mobile.Configuration;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Implementation;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.DataGrid;

namespace SYLEMEX.Mobile
{
    public partial class App : Application
    {
        public App()
        {
            DataGridComponent.Init();
            // The flags are set before InitializeComponent so that the Expander, SwipeView and
            // RadioButton controls are enabled before any page uses them.
            Device.SetFlags(new[] { "Expander_Experimental", "SwipeView_Experimental", "RadioButton_Experimental" });
            InitializeComponent();
            // Each registration holds a single instance, so every later DependencyService.Get for
            // that interface returns this same object.
            DependencyService.RegisterSingleton<IApiAccessService>(new ApiAccessService());
            DependencyService.RegisterSingleton<IDashboardService>(new DashboardService());
            DependencyService.RegisterSingleton<IRequestService>(new RequestService());
            DependencyService.RegisterSingleton<IScheduleService>(new ScheduleService());
            DependencyService.RegisterSingleton<IServiceReportService>(new ServiceReportService());
            DependencyService.RegisterSingleton<IOrderService>(new OrderService());
            DependencyService.RegisterSingleton<IFileManagementService>(new FileManagementService());
            DependencyService.RegisterSingleton<IChargesService>(new ChargesService());
            DependencyService.RegisterSingleton<IFileServiceProvider>(new FileServiceProvider());
            DependencyService.RegisterSingleton<IJobService>(new JobService());
            DependencyService.RegisterSingleton<IMiscChargeService>(new MiscChargeService());
            DependencyService.RegisterSingleton<ILoggerService>(new LoggerService());

            DependencyService.RegisterSingleton<IMapper>(new Mapper(new MapperConfiguration(cfg =>
            {
                cfg.AddProfile<AutoMapperProfile>();
            })));

            // This runs before MainPage is set so the shell's pages start with Token, Role and
            // User already restored.
            GetAndSetToken();

            MainPage = new AppShell();
        }

        private void GetAndSetToken()
        {
            // Calling .Result blocks the calling thread until each secure-storage read finishes. A
            // key that was never saved yields null.
            var token = SecureStorage.GetAsync("Token").Result;
            var refreshToken = SecureStorage.GetAsync("RefreshToken").Result;
            var role = SecureStorage.GetAsync("Role").Result;
            // A missing "User" entry becomes an empty string, which Json.NET deserializes to null
            // rather than throwing, so User is simply null.
            var user = JsonConvert.DeserializeObject<Models.Domain.User>(SecureStorage.GetAsync("User").Result ?? string.Empty);

            Token = token;
            RefreshToken = refreshToken;
            Role = role;
            User = user;
        }

        public static Models.Domain.User User { get; set; }

        public static string Token { get; set; }

        public static string RefreshToken { get; set; }

        public static string Role { get; set; }

        public static EnvironmentModes Mode { get; set; } = EnvironmentModes.PRODUCTION;

        protected override void OnStart()
        {
            GetAndSetToken();
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }

        private static AppSettings _appSettings;
        public static AppSettings AppSettings
        {
            get
            {
                // The result is cached after the first successful load. If the resource is
                // missing, _appSettings stays null, so every access retries and returns null.
                if (_appSettings == null)
                {
                    LoadAppSettings();
                }
                return _appSettings;
            }
        }

        private static void LoadAppSettings()
        {
            // The resource name is fixed to the release settings file and is looked up in the
            // assembly that defines AppSettings.
            var settingsStream = Assembly.GetAssembly(typeof(AppSettings))
            .GetManifestResourceStream("SYLEMEX.Mobile.Configuration.appsettings.release.json");

            if (settingsStream == null)
            {
                return;
            }

            // The using block disposes the reader, and with it the resource stream, once the whole
            // file has been read.
            using (var reader = new StreamReader(settingsStream))
            {
                _appSettings = JsonConvert.DeserializeObject<AppSettings>(reader.ReadToEnd());
            }
        }
    }
}
