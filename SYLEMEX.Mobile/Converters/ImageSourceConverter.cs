using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    /// <summary>
    /// A photo path from the server becomes an image loaded from the current endpoint; an
    /// absolute address is loaded as it is.
    /// </summary>
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string path) || string.IsNullOrWhiteSpace(path))
                return null;

            var uri = Uri.TryCreate(path, UriKind.Absolute, out var absolute) && !absolute.IsFile
                ? absolute
                : new Uri(new Uri(App.AppSettings.GetEndpoint(App.Mode)), path.TrimStart('/'));
            return ImageSource.FromUri(uri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
