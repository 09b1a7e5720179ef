/*
 * Builds, in code, the card for one dashboard job: a bordered frame around a two-row, four-column
 * grid of bold captions and bound values. The values come from the item's JobNumber, StoreNumber
 * and TimeLimit, plus a date text from a multi-binding. The converter for that multi-binding is
 * looked up by key, first in the objects given through parentValues and then in application
 * resources. The creator must fill parentValues before calling LoadDataTemplate, or the lookup has
 * nothing to search.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Views
{
    public partial class DashboardPage : ContentPage
    {
        private sealed partial class JobCardTemplate
        {
            /// <summary>
            /// Objects searched for resources, in order. The first one holding the key wins.
            /// </summary>
            internal object[] parentValues;
            internal DashboardPage root;

            /// <summary>
            /// Key of the multi-value converter that turns the three date bindings into one text.
            /// </summary>
            private const string DateTimeConverterKey = "DateTimeConverter";

            /// <summary>
            /// Builds a new view tree on every call, so each item gets its own controls. The
            /// bindings resolve against whatever BindingContext the host gives the returned frame.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Padding = new Thickness(1d),
                    CornerRadius = 5f,
                    BorderColor = Color.Black
                };

                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The star widths share the width by ratio out of 1.3. On 260 units the columns
                // get 60, 100, 60 and 40.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });

                // Captions sit in columns 0 and 2 and their values in columns 1 and 3 of the same
                // row.
                grid.Children.Add(CreateCaption(0, 0, "Job:"));
                grid.Children.Add(CreateCaption(0, 2, "Store:"));
                grid.Children.Add(CreateCaption(1, 0, "Dates:"));
                grid.Children.Add(CreateCaption(1, 2, "Limit:"));

                var jobLabel = new Label();
                Grid.SetRow(jobLabel, 0);
                Grid.SetColumn(jobLabel, 1);
                jobLabel.SetBinding(Label.TextProperty, "JobNumber");
                grid.Children.Add(jobLabel);

                var storeLabel = new Label();
                Grid.SetRow(storeLabel, 0);
                Grid.SetColumn(storeLabel, 3);
                storeLabel.SetBinding(Label.TextProperty, "StoreNumber");
                grid.Children.Add(storeLabel);

                var datesLabel = new Label();
                Grid.SetRow(datesLabel, 1);
                Grid.SetColumn(datesLabel, 1);
                // The converter is resolved now, at template load, so the resource must already
                // exist. Otherwise FindResource throws here.
                var datesBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindResource(DateTimeConverterKey)
                };
                // The converter receives values in the order added: earliest date, latest date,
                // then the estimated date.
                datesBinding.Bindings.Add(new Binding("EarliestDate"));
                datesBinding.Bindings.Add(new Binding("LatestDate"));
                datesBinding.Bindings.Add(new Binding("ServiceConfirmation.EstimatedDate"));
                datesLabel.SetBinding(Label.TextProperty, datesBinding);
                grid.Children.Add(datesLabel);

                var limitLabel = new Label();
                Grid.SetRow(limitLabel, 1);
                Grid.SetColumn(limitLabel, 3);
                limitLabel.SetBinding(Label.TextProperty, "TimeLimit");
                grid.Children.Add(limitLabel);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Returns a bold, fixed caption already placed at the given cell; the caller still
            /// adds it to the grid.
            /// </summary>
            private static Label CreateCaption(int row, int column, string text)
            {
                var label = new Label
                {
                    Text = text,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                return label;
            }

            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    // A parent that is a visual element is checked through its own Resources,
                    // which may be null.
                    if (parent is VisualElement element
                        && element.Resources != null
                        && element.Resources.TryGetValue(key, out object elementResource))
                    {
                        return elementResource;
                    }

                    // A parent may also be a bare ResourceDictionary; other parent types are
                    // skipped.
                    if (parent is ResourceDictionary dictionary
                        && dictionary.TryGetValue(key, out object dictionaryResource))
                    {
                        return dictionaryResource;
                    }
                }

                // Application resources are the last place searched. Each step is null-checked,
                // because there may be no current application.
                if (Application.Current != null
                    && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object applicationResource))
                {
                    return applicationResource;
                }

                // Throws instead of returning null, so a missing key fails while the card is
                // built.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
