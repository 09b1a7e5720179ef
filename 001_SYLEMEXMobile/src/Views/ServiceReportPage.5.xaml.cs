using Xamarin.Forms;

namespace SYLEMEX.Mobile.Views
{
	public partial class ServiceReportPage : ContentPage
	{
		private DataTemplate CreatePictureTemplate()
		{
			object imageSourceConverter;
			// Looks on the page first, then the application resources; if neither has the key the
			// converter stays null and the binding passes Url through unconverted.
			if (!Resources.TryGetValue("ImageSourceConverter", out imageSourceConverter))
				Application.Current?.Resources.TryGetValue("ImageSourceConverter", out imageSourceConverter);

			// The factory runs once per photo, building a fresh card each time.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					Padding = new Thickness(0.0)
				};

				var frame = new Frame
				{
					HasShadow = true,
					BorderColor = Color.DarkGray,
					CornerRadius = 5f,
					Margin = new Thickness(5.0),
					WidthRequest = 200.0,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};

				var image = new Image();
				image.SetBinding(Image.SourceProperty, new Binding("Url", converter: (IValueConverter)imageSourceConverter));

				var tapGesture = new TapGestureRecognizer
				{
					NumberOfTapsRequired = 2
				};
				// Source is the page, so the command comes from the page's binding context rather
				// than the photo item.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemovePictureCommand", source: this));
				// Passes the photo's own Url so the command knows which picture to remove.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Url"));
				image.GestureRecognizers.Add(tapGesture);

				frame.Content = image;
				grid.Children.Add(frame);
				return grid;
			});
		}
	}
}
