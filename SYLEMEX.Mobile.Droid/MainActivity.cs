using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace SYLEMEX.Mobile.Droid
{
    [Activity(Label = "SYLEMEX", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The scanner and carousel renderers live in the packages' Android assemblies; naming
            // them here loads those assemblies, so Forms finds their renderers.
            global::ZXing.Net.Mobile.Forms.Android.Platform.Init();
            global::CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            System.GC.KeepAlive(typeof(global::BarcodeScanner.Mobile.XamarinForms.CameraView));

            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // Closes the top popup if there is one, else goes back as usual.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
