/*
 * Builds the view for one job's details: a black-bordered, rounded frame around a two-row,
 * four-column grid of bold captions and values bound to the item's binding context. The
 * DataTemplate property passes CreateJobDetailsView as its factory, and the property builds a new
 * template on every read. The dates cell merges three source properties through a multi-value
 * converter found by key with FindMultiValueConverter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace SYLEMEX.Mobile.Views
{
    public partial class DashboardPage : ContentPage
    {
        private DataTemplate JobDetailsTemplate => new DataTemplate(CreateJobDetailsView);

        private object CreateJobDetailsView()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star weights are shared out in proportion: 0.3, 0.5, 0.3 and 0.2 sum to 1.3, so
            // value column 1 gets 0.5/1.3, about 38% of the width. Columns 0 and 2 hold captions,
            // and columns 1 and 3 hold their values.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });

            // This Add overload takes the column before the row, so "Store:" goes to column 2 of
            // row 0.
            grid.Children.Add(new Label { Text = "Job:", FontAttributes = FontAttributes.Bold }, 0, 0);
            grid.Children.Add(new Label { Text = "Store:", FontAttributes = FontAttributes.Bold }, 2, 0);
            grid.Children.Add(new Label { Text = "Dates:", FontAttributes = FontAttributes.Bold }, 0, 1);
            grid.Children.Add(new Label { Text = "Limit:", FontAttributes = FontAttributes.Bold }, 2, 1);

            var jobNumberLabel = new Label();
            jobNumberLabel.SetBinding(Label.TextProperty, "JobNumber");
            grid.Children.Add(jobNumberLabel, 1, 0);

            var storeNumberLabel = new Label();
            storeNumberLabel.SetBinding(Label.TextProperty, "StoreNumber");
            grid.Children.Add(storeNumberLabel, 3, 0);

            var datesLabel = new Label();
            // The converter gets the values in the order the bindings are added: earliest date,
            // latest date, then the estimated date.
            var datesBinding = new MultiBinding
            {
                Converter = FindMultiValueConverter("DateTimeConverter")
            };
            datesBinding.Bindings.Add(new Binding("EarliestDate"));
            datesBinding.Bindings.Add(new Binding("LatestDate"));
            datesBinding.Bindings.Add(new Binding("ServiceConfirmation.EstimatedDate"));
            datesLabel.SetBinding(Label.TextProperty, datesBinding);
            grid.Children.Add(datesLabel, 1, 1);

            var timeLimitLabel = new Label();
            timeLimitLabel.SetBinding(Label.TextProperty, "TimeLimit");
            grid.Children.Add(timeLimitLabel, 3, 1);

            // The frame's one-unit padding keeps the grid just inside the border.
            return new Frame
            {
                Padding = new Thickness(1),
                CornerRadius = 5f,
                BorderColor = Color.Black,
                Content = grid
            };
        }
    }
}
