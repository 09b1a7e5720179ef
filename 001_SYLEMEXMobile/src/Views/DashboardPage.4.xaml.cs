using Xamarin.Forms;

namespace SYLEMEX.Mobile.Views
{
    public partial class DashboardPage : ContentPage
    {
        private sealed partial class JobCardTemplate
        {
            internal object LoadDataTemplate()
            {
                // Star weights are relative and sum to 1.3, so on 260 units of width the columns
                // get 60, 100, 60 and 40.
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

                // Captions sit in columns 0 and 2, and the bound values sit to their right in
                // columns 1 and 3.
                grid.Children.Add(new Label { Text = "Job:", FontAttributes = FontAttributes.Bold }, 0, 0);
                grid.Children.Add(new Label { Text = "Store:", FontAttributes = FontAttributes.Bold }, 2, 0);
                grid.Children.Add(new Label { Text = "Dates:", FontAttributes = FontAttributes.Bold }, 0, 1);
                grid.Children.Add(new Label { Text = "Limit:", FontAttributes = FontAttributes.Bold }, 2, 1);

                var jobNumberLabel = new Label();
                // Binding paths resolve against the BindingContext that the card receives for its
                // item.
                jobNumberLabel.SetBinding(Label.TextProperty, "JobNumber");
                grid.Children.Add(jobNumberLabel, 1, 0);

                var storeNumberLabel = new Label();
                storeNumberLabel.SetBinding(Label.TextProperty, "StoreNumber");
                grid.Children.Add(storeNumberLabel, 3, 0);

                IMultiValueConverter dateTimeConverter = null;
                // Parents are searched in order and the first VisualElement holding a
                // "DateTimeConverter" resource wins, so a nearer scope overrides the application's
                // one.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue("DateTimeConverter", out var resource))
                        {
                            // A resource under this key that is not an IMultiValueConverter yields
                            // null here, and the search still stops.
                            dateTimeConverter = resource as IMultiValueConverter;
                            break;
                        }
                    }
                }
                // The application resources are used only when no parent supplied a converter; if
                // neither has one, the MultiBinding runs with a null converter.
                if (dateTimeConverter == null && Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue("DateTimeConverter", out var appResource))
                {
                    dateTimeConverter = appResource as IMultiValueConverter;
                }

                var datesLabel = new Label();
                // The converter receives these values in this order: EarliestDate, LatestDate,
                // then EstimatedDate. Reordering the bindings changes what it sees at each index.
                datesLabel.SetBinding(Label.TextProperty, new MultiBinding
                {
                    Converter = dateTimeConverter,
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
                    CornerRadius = 5f,
                    BorderColor = Color.Black,
                    Content = grid
                };
            }
        }

        private sealed partial class PageTemplateScope
        {
            internal object[] parentValues;
            internal DashboardPage root;
        }
    }
}
