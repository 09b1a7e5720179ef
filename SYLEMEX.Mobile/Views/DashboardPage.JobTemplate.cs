/*
 * Builds, in code, the DataTemplate that shows one job as a bordered card: two rows of bold
 * captions, each next to a bound value. CreateJobTemplate returns a template whose factory lambda
 * runs once for each item the consumer realizes, so every card gets its own Grid and Labels.
 * CreateCaption supplies the bold caption labels. The bindings resolve against the BindingContext
 * the host gives each card, and the dates cell depends on the converter returned by
 * FindMultiValueConverter.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.DataGrid;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Extensions;
using SYLEMEX.Mobile.Helpers;

namespace SYLEMEX.Mobile.Views
{
    public partial class DashboardPage : ContentPage
    {
        private DataGrid ResourceGrid { get; set; }

        private DataTemplate CreateJobTemplate()
        {
            return new DataTemplate(() =>
            {
                // Captions sit in columns 0 and 2, and their values in columns 1 and 3. The star
                // widths 0.3, 0.5, 0.3 and 0.2 add up to 1.3, so column 1, which holds the job
                // number and dates, gets 0.5/1.3, about 38% of the width.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) }
                    }
                };

                grid.Children.Add(CreateCaption("Job:"), 0, 0);
                grid.Children.Add(CreateCaption("Store:"), 2, 0);
                grid.Children.Add(CreateCaption("Dates:"), 0, 1);
                grid.Children.Add(CreateCaption("Limit:"), 2, 1);

                var jobNumber = new Label();
                jobNumber.SetBinding(Label.TextProperty, new Binding("JobNumber"));
                grid.Children.Add(jobNumber, 1, 0);

                var storeNumber = new Label();
                storeNumber.SetBinding(Label.TextProperty, new Binding("StoreNumber"));
                grid.Children.Add(storeNumber, 3, 0);

                var dates = new Label();
                // The converter receives the three values by position, in this order:
                // EarliestDate, LatestDate, then the nested ServiceConfirmation.EstimatedDate.
                // Reordering these bindings changes what each slot means to the converter.
                dates.SetBinding(Label.TextProperty, new MultiBinding
                {
                    Converter = FindMultiValueConverter("DateTimeConverter"),
                    Bindings =
                    {
                        new Binding("EarliestDate"),
                        new Binding("LatestDate"),
                        new Binding("ServiceConfirmation.EstimatedDate")
                    }
                });
                grid.Children.Add(dates, 1, 1);

                var timeLimit = new Label();
                timeLimit.SetBinding(Label.TextProperty, new Binding("TimeLimit"));
                grid.Children.Add(timeLimit, 3, 1);

                // The 1-unit padding keeps the grid just inside the black rounded border.
                return new Frame
                {
                    Padding = new Thickness(1),
                    CornerRadius = 5,
                    BorderColor = Color.Black,
                    Content = grid
                };
            });
        }

        /// <summary>
        /// Captions have fixed text and no binding, so they read the same on every card.
        /// </summary>
        private static Label CreateCaption(string text)
        {
            return new Label
            {
                Text = text,
                FontAttributes = FontAttributes.Bold
            };
        }
    }
}
