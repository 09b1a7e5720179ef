/*
 * Builds the sign-off section of the service report page as a two-column grid. Its top row holds
 * Take Picture and Upload buttons, and a 300-unit-high carousel of pictures fills the row below.
 * The buttons and the carousel get their commands and items through bindings against whatever
 * BindingContext the grid inherits.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;

using SYLEMEX.Mobile.ViewModels;


namespace SYLEMEX.Mobile.Views
{
	public partial class ServiceReportPage : ContentPage
	{
        private View CreateSignOffView()
        {
            var grid = new Grid { Margin = new Thickness(4) };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Two star columns split the width equally, so each button takes half.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var takePictureButton = new Button();
            Grid.SetRow(takePictureButton, 0);
            Grid.SetColumn(takePictureButton, 0);
            takePictureButton.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button));
            takePictureButton.Text = "Take Picture";
            // The path resolves at runtime against the inherited context; if no such property
            // exists, the button simply has no command.
            takePictureButton.SetBinding(Button.CommandProperty, "TakePictureCommand");
            // Both buttons pass this same string to their commands.
            takePictureButton.CommandParameter = "UploadSignOffForm";
            grid.Children.Add(takePictureButton);

            var uploadButton = new Button();
            Grid.SetRow(uploadButton, 0);
            Grid.SetColumn(uploadButton, 1);
            uploadButton.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button));
            uploadButton.Text = "Upload";
            uploadButton.SetBinding(Button.CommandProperty, "UploadCommand");
            uploadButton.CommandParameter = "UploadSignOffForm";
            grid.Children.Add(uploadButton);

            var signOffCarousel = new CarouselViewControl();
            signOffCarousel.HeightRequest = 300;
            signOffCarousel.InterPageSpacing = 1;
            Grid.SetColumn(signOffCarousel, 0);
            // Spanning both columns puts the carousel full-width beneath the two buttons.
            Grid.SetColumnSpan(signOffCarousel, 2);
            Grid.SetRow(signOffCarousel, 1);
            signOffCarousel.ShowArrows = true;
            // Pages appear only once SignOffOrder on the context holds items.
            signOffCarousel.SetBinding(CarouselViewControl.ItemsSourceProperty, "SignOffOrder");
            // Each carousel page is built by CreatePictureTemplate when the template is
            // instantiated.
            signOffCarousel.ItemTemplate = CreatePictureTemplate();
            grid.Children.Add(signOffCarousel);

            return grid;
        }
	}
}
