/*
 * Builds the dashboard's job card: a data template whose factory, each time the list needs a view
 * for an item, lays out a bordered yellow frame around a two-row grid of bold captions and bound
 * values. The values bind by path to the item's binding context. The dates cell joins three date
 * bindings through a converter looked up by key, first in the page's resources and then in the
 * application's.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Essentials;
using SYLEMEX.Mobile.ViewModels;
using SYLEMEX.Mobile.Models;
using SYLEMEX.Mobile.Converters;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;
using Frame = Xamarin.Forms.Frame;
using Color = Xamarin.Forms.Color;
using System.Timers;

namespace SYLEMEX.Mobile.Views
{
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs once per realized item, so every card gets its own views, and
        /// the converter lookup inside it sees the resources as they are when that item is created.
        /// </summary>
        private DataTemplate CreateJobCardTemplate()
        {
            return new DataTemplate(() =>
            {
                // Star widths are relative, so the four columns split 0.3, 0.5, 0.3 and 0.2 of a
                // 1.3 total: on a card 260 units wide that is 60, 100, 60 and 40 units. Both rows
                // take their content's height.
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

                // Children.Add takes the column before the row, so captions sit in columns 0 and 2
                // and each value goes right of its caption, in column 1 or 3.
                grid.Children.Add(CreateCaptionLabel("Job:"), 0, 0);
                grid.Children.Add(CreateCaptionLabel("Store:"), 2, 0);
                grid.Children.Add(CreateCaptionLabel("Dates:"), 0, 1);
                grid.Children.Add(CreateCaptionLabel("Limit:"), 2, 1);

                var jobNumberLabel = new Label();
                // Paths are resolved at run time against the item, so a renamed property leaves
                // the label empty instead of failing to build.
                jobNumberLabel.SetBinding(Label.TextProperty, "JobNumber");
                grid.Children.Add(jobNumberLabel, 1, 0);

                var storeNumberLabel = new Label();
                storeNumberLabel.SetBinding(Label.TextProperty, "StoreNumber");
                grid.Children.Add(storeNumberLabel, 3, 0);

                var datesLabel = new Label();
                // The converter receives the three values by position in this order (earliest,
                // latest, estimated), so reordering these bindings changes what it reads.
                datesLabel.SetBinding(Label.TextProperty, new MultiBinding
                {
                    Converter = FindMultiValueConverter("DateTimeConverter"),
                    Bindings =
                    {
                        new Binding("EarliestDate"),
                        new Binding("LatestDate"),
                        new Binding("ServiceConfirmation.EstimatedDate")
                    }
                });
                grid.Children.Add(datesLabel, 1, 1);

                var timeLimitLabel = new Label();
                timeLimitLabel.SetBinding(Label.TextProperty, "TimeLimit");
                grid.Children.Add(timeLimitLabel, 3, 1);

                return new Frame
                {
                    Padding = new Thickness(1),
                    CornerRadius = 5,
                    BorderColor = Color.Black,
                    BackgroundColor = Color.Yellow,
                    Content = grid
                };
            });
        }

        /// <summary>
        /// A new label per call, because a view can have only one parent and can't be shared
        /// between cells or cards.
        /// </summary>
        private static Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                Text = text,
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// A match in the page's resources wins even when it is not a multi-value converter; then
        /// null comes back without trying the application's resources.
        /// </summary>
        private IMultiValueConverter FindMultiValueConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IMultiValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IMultiValueConverter;
            return null;
        }
    }
}
