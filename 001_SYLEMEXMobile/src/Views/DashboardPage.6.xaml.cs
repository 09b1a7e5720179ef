using System;
using System.Collections.Generic;
using SYLEMEX.Mobile.Helpers;
using SYLEMEX.Mobile.ViewModels.Job;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;
using System.Linq;
using SYLEMEX.Mobile.Services.Lookup;
using SYLEMEX.Mobile.Services;
using SYLEMEX.Mobile.Models;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        List<ServiceConfirmHeader> serviceConfimationHeader;
        List<ServiceConfirmHeader> serviceConfirmedHeader;
        List<DateTime> latestDates;
        List<DateTime> earliestDates;
        public DashboardPage()
        {
            // Assigning the view model sets BindingContext, so bindings resolve against this
            // instance; the loops below read ViewModel.Job from it and need Job and both header
            // collections non-null.
            ViewModel = BootstrapService.GetService<JobViewModel>();           
            serviceConfimationHeader = new List<ServiceConfirmHeader>();
            serviceConfirmedHeader = new List<ServiceConfirmHeader>();
            latestDates = new List<DateTime>();
            earliestDates = new List<DateTime>();
            Debug.Write("here");
            InitializeComponent();
            // Only scopes of work that exist contribute a header; a confirmation without one is
            // skipped rather than failing.
            foreach (ServiceConfirmationHeader scf in ViewModel.Job.ServiceConfirmationHeaders)
            {
                if(scf.ScopeOfWork != null)
                {
                    serviceConfimationHeader.Add(scf.ScopeOfWork.Header);
                }
            }
            foreach (ServiceConfirmationHeader scf in ViewModel.Job.ServiceConfirmedHeaders)
            {
                if(scf.ScopeOfWork != null)
                {
                    serviceConfirmedHeader.Add(scf.ScopeOfWork.Header);
                }

            }
            // Pending and confirmed headers feed the same two lists, so each list mixes both
            // sources and may hold duplicates; an empty list means no header carried that date.
            foreach (ServiceConfirmHeader scf in serviceConfimationHeader)
            {
                if (scf.LatestDate != null)
                {
                    // The cast only runs after the null check, so a header missing a date is left
                    // out instead of throwing.
                    latestDates.Add((DateTime)scf.LatestDate);
                }

                if (scf.EarliestDate != null)
                {
                    earliestDates.Add((DateTime)scf.EarliestDate);
                }
            }
            foreach (ServiceConfirmHeader scf in serviceConfirmedHeader)
            {
                if (scf.LatestDate != null)
                {
                    latestDates.Add((DateTime)scf.LatestDate);
                }

                if (scf.EarliestDate != null)
                {
                    earliestDates.Add((DateTime)scf.EarliestDate);
                }
            }
            Debug.WriteLine("here1" + serviceConfimationHeader.Count);

            Debug.WriteLine("here");
        }

        public JobViewModel ViewModel
        {
            get { return (JobViewModel)BindingContext; }
            set { BindingContext = value; }
        }

        /// <summary>
        /// A new template is built on each read, and each cell it creates runs CreateJobSummaryCell
        /// once.
        /// </summary>
        DataTemplate JobSummaryTemplate
        {
            get { return new DataTemplate(CreateJobSummaryCell); }
        }

        object CreateJobSummaryCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths are relative: the four columns share 1.3 parts, so the 0.5 value column
            // gets 0.5/1.3, about 38% of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });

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

            // The page's own resources are checked first and the application resources only as a
            // fallback; if neither defines the key, the converter stays null.
            object converter;
            if (!Resources.TryGetValue("DateTimeConverter", out converter) && Application.Current != null)
            {
                Application.Current.Resources.TryGetValue("DateTimeConverter", out converter);
            }

            var dates = new Label();
            // The three values reach the converter in this order, so the converter must read them
            // by position; reordering these bindings changes what it receives.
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
