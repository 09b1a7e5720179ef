/*
 * Code-behind for a dashboard page that shows jobs in seven day lists, Monday to Sunday. The
 * constructor stores the signed-in user's id and gives every day list an item template built by
 * one JobCardTemplate. OnAppearing compares that stored id with App.User.Id and swaps in a new
 * DashboardViewModel when they differ. CreateJobItemTemplate builds a framed job card in code and
 * gets its date converter through FindResource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SYLEMEX.Mobile.ViewModels;
using SYLEMEX.Mobile.Models;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and only read in OnAppearing to detect a change of user.
        /// </summary>
        private readonly int _userId;

        public DashboardPage()
        {
            InitializeComponent();
            // App.User is dereferenced here, so a user must already be set before this page is
            // constructed.
            _userId = App.User.Id;

            // One JobCardTemplate, with this page as parent value and root, is shared by all seven
            // lists.
            var jobCard = new JobCardTemplate { parentValues = new object[] { this }, root = this };
            foreach (var dayList in new[] { MondayList, TuesdayList, WednesdayList, ThursdayList, FridayList, SaturdayList, SundayList })
            {
                // Each list gets its own DataTemplate, and each template calls LoadDataTemplate to
                // create the view for every item.
                BindableLayout.SetItemTemplate(dayList, new DataTemplate(jobCard.LoadDataTemplate));
            }
        }

        protected override void OnAppearing()
        {
            // A different user since construction gets a fresh view model, which loads their own
            // notices and week.
            if (_userId != App.User.Id)
            {
                BindingContext = new DashboardViewModel();
            }
        }

        private DataTemplate CreateJobItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Star widths 0.3, 0.5, 0.3 and 0.2 add up to 1.3. The value column for the job
                // number therefore gets about 38% of the width, each caption column about 23%, and
                // the store and limit value column about 15%.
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

                // Captions sit in columns 0 and 2, and their bound values sit in the column to the
                // right of each caption, in the same row.
                var jobCaption = new Label { Text = "Job:", FontAttributes = FontAttributes.Bold };
                Grid.SetRow(jobCaption, 0);
                Grid.SetColumn(jobCaption, 0);
                grid.Children.Add(jobCaption);

                var storeCaption = new Label { Text = "Store:", FontAttributes = FontAttributes.Bold };
                Grid.SetRow(storeCaption, 0);
                Grid.SetColumn(storeCaption, 2);
                grid.Children.Add(storeCaption);

                var datesCaption = new Label { Text = "Dates:", FontAttributes = FontAttributes.Bold };
                Grid.SetRow(datesCaption, 1);
                Grid.SetColumn(datesCaption, 0);
                grid.Children.Add(datesCaption);

                var limitCaption = new Label { Text = "Limit:", FontAttributes = FontAttributes.Bold };
                Grid.SetRow(limitCaption, 1);
                Grid.SetColumn(limitCaption, 2);
                grid.Children.Add(limitCaption);

                var jobNumberLabel = new Label();
                Grid.SetRow(jobNumberLabel, 0);
                Grid.SetColumn(jobNumberLabel, 1);
                jobNumberLabel.SetBinding(Label.TextProperty, new Binding("JobNumber"));
                grid.Children.Add(jobNumberLabel);

                var storeNumberLabel = new Label();
                Grid.SetRow(storeNumberLabel, 0);
                Grid.SetColumn(storeNumberLabel, 3);
                storeNumberLabel.SetBinding(Label.TextProperty, new Binding("StoreNumber"));
                grid.Children.Add(storeNumberLabel);

                var datesLabel = new Label();
                Grid.SetRow(datesLabel, 1);
                Grid.SetColumn(datesLabel, 1);
                // The converter is looked up each time the template creates a card, so the
                // resource must exist by then.
                var datesBinding = new MultiBinding
                {
                    Converter = FindResource("DateTimeConverter") as IMultiValueConverter
                };
                // The converter receives the values in the order they are added: earliest date,
                // latest date, then the estimated date from ServiceConfirmation.
                datesBinding.Bindings.Add(new Binding("EarliestDate"));
                datesBinding.Bindings.Add(new Binding("LatestDate"));
                datesBinding.Bindings.Add(new Binding("ServiceConfirmation.EstimatedDate"));
                datesLabel.SetBinding(Label.TextProperty, datesBinding);
                grid.Children.Add(datesLabel);

                var timeLimitLabel = new Label();
                Grid.SetRow(timeLimitLabel, 1);
                Grid.SetColumn(timeLimitLabel, 3);
                timeLimitLabel.SetBinding(Label.TextProperty, new Binding("TimeLimit"));
                grid.Children.Add(timeLimitLabel);

                // The grid is wrapped in a black-bordered frame with 1-unit padding and a corner
                // radius of 5.
                return new Frame
                {
                    Padding = new Thickness(1),
                    CornerRadius = 5f,
                    BorderColor = Color.Black,
                    Content = grid
                };
            });
        }

        /// <summary>
        /// Returns the page's own resource first, so a page entry with the same key hides an
        /// application-level one. Returns null when neither dictionary exists or neither holds the
        /// key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
