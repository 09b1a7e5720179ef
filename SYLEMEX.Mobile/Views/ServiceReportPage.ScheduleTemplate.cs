/*
 * Builds the item template that shows a schedule as a grid of wrapped labels, one per row from 2
 * to 6. Each label joins a bold caption span with text spans bound to a property path under
 * Schedule on the item's binding context. The static helpers make the caption spans and the bound
 * spans, and place each finished label in its grid row.
 */
using System;
using SYLEMEX.Mobile.Helpers;
using SYLEMEX.Mobile.Models;
using SYLEMEX.Mobile.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    public partial class ServiceReportPage : ContentPage
    {
        private DataTemplate CreateScheduleTemplate()
        {
            // The factory lambda runs each time an item is realized, so every item gets its own
            // grid, labels and spans, and its bindings resolve against that item.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Seven auto-sized rows are made, but labels are placed only in rows 2 through 6.
                for (int i = 0; i < 7; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                grid.Children.Add(CreateScheduleLabel(2,
                    CreateCaptionSpan("Retailer: "),
                    CreateBoundSpan("Schedule.RetailerName")));

                grid.Children.Add(CreateScheduleLabel(3,
                    CreateCaptionSpan("Acc. Mngr.: "),
                    CreateBoundSpan("Schedule.AccountManager")));

                grid.Children.Add(CreateScheduleLabel(4,
                    CreateCaptionSpan("Product: "),
                    CreateBoundSpan("Schedule.ProductName")));

                grid.Children.Add(CreateScheduleLabel(5,
                    CreateCaptionSpan("Service: "),
                    CreateBoundSpan("Schedule.ServiceType")));

                // Both dates use MMM-dd (abbreviated month, a hyphen, two-digit day), and a plain
                // span puts a dash between them.
                grid.Children.Add(CreateScheduleLabel(6,
                    CreateCaptionSpan("Dates: "),
                    CreateBoundSpan("Schedule.EarliestDate", "{0:MMM-dd}"),
                    new Span { Text = " - " },
                    CreateBoundSpan("Schedule.LatestDate", "{0:MMM-dd}")));

                return grid;
            });
        }

        private static Span CreateCaptionSpan(string text)
        {
            return new Span { Text = text, FontAttributes = FontAttributes.Bold };
        }

        private static Span CreateBoundSpan(string path, string stringFormat = null)
        {
            var span = new Span();
            // With a null stringFormat the value's text is shown unformatted; the path is resolved
            // from the item's binding context, not from the page.
            span.SetBinding(Span.TextProperty, new Binding(path, stringFormat: stringFormat));
            return span;
        }

        private static Label CreateScheduleLabel(int row, params Span[] spans)
        {
            // WordWrap lets long values span several lines, and the Auto row height grows to fit
            // them.
            var label = new Label { LineBreakMode = LineBreakMode.WordWrap };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, row);

            var formattedText = new FormattedString();
            // Spans are added in the order the arguments are given, which sets their reading order
            // in the label.
            foreach (var span in spans)
            {
                formattedText.Spans.Add(span);
            }

            label.FormattedText = formattedText;
            return label;
        }
    }
}
