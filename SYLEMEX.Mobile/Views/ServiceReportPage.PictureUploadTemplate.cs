/*
 * Builds a two-row layout for taking and uploading pictures: two command buttons share the top row
 * and an image carousel fills the row below. All three controls bind by property name against the
 * binding context the returned grid inherits, so that object must expose TakePictureCommand,
 * UploadCommand and Images.
 */
using System;
using SYLEMEX.Mobile.ViewModels;
using CarouselView.FormsPlugin.Abstractions;
using Plugin.SimpleAudioPlayer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    public partial class ServiceReportPage : ContentPage
    {
        private object CreatePictureUploadTemplate()
        {
            // Two auto-height rows size to their content, and two star columns split the width
            // evenly, so each button gets exactly half of the top row.
            var grid = new Grid { Margin = new Thickness(4) };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Both buttons pass the same "UploadPictures" parameter, so the bound commands tell
            // the actions apart by which command runs, not by argument.
            var takePictureButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button)),
                Text = "Take Picture",
                CommandParameter = "UploadPictures"
            };
            takePictureButton.SetBinding(Button.CommandProperty, "TakePictureCommand");
            Grid.SetRow(takePictureButton, 0);
            Grid.SetColumn(takePictureButton, 0);
            grid.Children.Add(takePictureButton);

            var uploadButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button)),
                Text = "Upload",
                CommandParameter = "UploadPictures"
            };
            uploadButton.SetBinding(Button.CommandProperty, "UploadCommand");
            Grid.SetRow(uploadButton, 0);
            Grid.SetColumn(uploadButton, 1);
            grid.Children.Add(uploadButton);

            // Each image in the bound Images collection becomes one swipeable page, laid out by
            // CreatePictureTemplate.
            var picturesCarousel = new CarouselViewControl
            {
                HeightRequest = 300,
                InterPageSpacing = 1,
                ShowArrows = true,
                ItemTemplate = CreatePictureTemplate()
            };
            // Spanning both columns gives the carousel the full width under the two buttons.
            Grid.SetColumn(picturesCarousel, 0);
            Grid.SetColumnSpan(picturesCarousel, 2);
            Grid.SetRow(picturesCarousel, 1);
            picturesCarousel.SetBinding(CarouselViewControl.ItemsSourceProperty, "Images");
            grid.Children.Add(picturesCarousel);

            return grid;
        }
    }
}
