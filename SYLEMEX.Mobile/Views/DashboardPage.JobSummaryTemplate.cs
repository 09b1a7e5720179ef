/*
 * Builds the data template for job summary rows on the dashboard. For each item,
 * CreateJobSummaryCell builds a bordered two-row, four-column grid. Bold captions sit in columns 0
 * and 2, each followed by a label bound to the item's job, store, date or limit value. The date
 * text comes from a multi-value converter, looked up in the page resources first and then in the
 * application resources.
 */
using System;
using System.Collections.Generic;
using SYLEMEX.Mobile.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;
using System.Linq;
using SYLEMEX.Mobile.Services;
using SYLEMEX.Mobile.Models;

namespace SYLEMEX.Mobile.Views
{
    public partial class DashboardPage : ContentPage
    {
        DataTemplate JobSummaryTemplate
        {
            // Each read builds a new template, and the template calls CreateJobSummaryCell for
            // every rendered item, so each cell gets its own controls bound to that item.
            get { return new DataTemplate(CreateJobSummaryCell); }
        }

        object CreateJobSummaryCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star weights 0.3, 0.5, 0.3 and 0.2 add up to 1.3, so value columns 1 and 3 get
            // about 38% and 15% of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });

            // Children.Add takes the column and then the row.
            grid.Children.Add(new Label { Text = "Job:", FontAttributes = FontAttributes.Bold }, 0, 0);
            grid.Children.Add(new Label { Text = "Store:", FontAttributes = FontAttributes.Bold }, 2, 0);
            grid.Children.Add(new Label { Text = "Dates:", FontAttributes = FontAttributes.Bold }, 0, 1);
            grid.Children.Add(new Label { Text = "Limit:", FontAttributes = FontAttributes.Bold }, 2, 1);

            var jobNumber = new Label();
            jobNumber.SetBinding(Label.TextProperty, "JobNumber");
            grid.Children.Add(jobNumber, 1, 0);

            var storeNumber = new Label();
            storeNumber.SetBinding(Label.TextProperty, "StoreNumber");
            grid.Children.Add(storeNumber, 3, 0);

            object converter;
            // The application dictionary is checked only when the page has no entry and an
            // application exists.
            if (!Resources.TryGetValue("DateTimeConverter", out converter) && Application.Current != null)
            {
                Application.Current.Resources.TryGetValue("DateTimeConverter", out converter);
            }

            var dates = new Label();
            // If no converter is found, or it is not an IMultiValueConverter, the as cast leaves
            // Converter null. The three values reach the converter in the order listed.
            var datesBinding = new MultiBinding
            {
                Converter = converter as IMultiValueConverter,
                Bindings =
                {
                    new Binding("EarliestDate"),
                    new Binding("LatestDate"),
                    new Binding("ServiceConfirmation.EstimatedDate")
                }
            };
            dates.SetBinding(Label.TextProperty, datesBinding);
            grid.Children.Add(dates, 1, 1);

            var timeLimit = new Label();
            timeLimit.SetBinding(Label.TextProperty, "TimeLimit");
            grid.Children.Add(timeLimit, 3, 1);

            return new Frame
            {
                Padding = new Thickness(1),
                CornerRadius = 5,
                BorderColor = Color.Black,
                Content = grid
            };
        }

    }
}
