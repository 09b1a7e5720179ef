/*
 * Builds the item template for a list of pictures, plus a helper that looks up value converters by
 * key. Each item is shown as a framed image whose source comes from the item's Url, and
 * double-tapping it runs the page's remove command with that Url.
 */
using SYLEMEX.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    public partial class ServiceReportPage : ContentPage
    {
        private DataTemplate CreatePictureTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own grid, image and
            // tap recognizer.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0)
                };

                var image = new Image();
                image.SetBinding(Image.SourceProperty, new Binding("Url", converter: FindConverter("ImageSourceConverter")));

                var doubleTap = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 2
                };
                // The item's binding context is the picture, so the command is reached through the
                // element named "Page".
                doubleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemovePictureCommand", source: FindByName("Page")));
                // The Url tells the command which picture to remove.
                doubleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Url"));
                image.GestureRecognizers.Add(doubleTap);

                var frame = new Frame
                {
                    HasShadow = true,
                    BorderColor = Color.DarkGray,
                    CornerRadius = 5f,
                    Margin = new Thickness(5),
                    WidthRequest = 200,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Content = image
                };

                grid.Children.Add(frame);
                return grid;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources win; a key that exists there but isn't a converter yields null
            // without checking application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as IValueConverter;
            }

            object appValue = null;
            // If there is no current application or no resources, appValue stays null.
            Application.Current?.Resources?.TryGetValue(key, out appValue);
            return appValue as IValueConverter;
        }
    }
}
