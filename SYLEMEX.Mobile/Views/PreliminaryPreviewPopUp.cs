/*
 * Builds an invoice preview page in code. It has a Download PDF button and a Submit button shown
 * only for preliminary invoices. Below them are grids of billable and miscellaneous lines, each
 * with a total, and a subtotal, GST and grand total summary. Everything binds to an
 * InvoicePreviewViewModel that the page creates.
 */
using SYLEMEX.Mobile.Converters;
using SYLEMEX.Mobile.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.DataGrid;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreliminaryPreviewPopUp : ContentPage
    {
        /// <summary>
        /// Builds the whole page in code; the view model is created here, so each page instance
        /// owns its own.
        /// </summary>
        public PreliminaryPreviewPopUp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: bindings and resources must exist before child views resolve them.
        /// </summary>
        private void InitializeComponent()
        {
            var decimalRoundConverter = new DecimalRoundConverter();
            var customBgProvider = new ScheduleRowBgProvider();

            this.SetBinding(TitleProperty, "Title");
            BindingContext = new InvoicePreviewViewModel();
            Resources.Add("FalseValue", false);
            Resources.Add("TrueValue", true);
            Resources.Add(new ResourceDictionary
            {
                { "DecimalRoundConverter", decimalRoundConverter },
                { "CustomBgProvider", customBgProvider }
            });

            Binding RoundedBinding(string path)
            {
                return new Binding(path, converter: decimalRoundConverter, converterParameter: true);
            }

            DataGrid CreateLinesGrid(string itemsSourcePath, Func<object> completeCell, Func<object> hoursCell, Func<object> rateCell, Func<object> amountCell)
            {
                var grid = new DataGrid
                {
                    RowsBackgroundColorPalette = customBgProvider,
                    RowHeight = 40,
                    HeaderHeight = 40,
                    BorderColor = Color.FromHex("#CCCCCC"),
                    HeaderBackground = Color.FromHex("#E0E6F8"),
                    ActiveRowColor = Color.FromHex("#8899AA"),
                    IsSortable = false,
                    Margin = new Thickness(0, 3, 0, 0),
                    HeaderFontSize = new OnIdiom<double> { Tablet = 15, Phone = 12 }
                };
                grid.SetBinding(DataGrid.ItemsSourceProperty, itemsSourcePath);
                grid.Columns.Add(new DataGridColumn
                {
                    Title = "Complete",
                    Width = new GridLength(1.5, GridUnitType.Star),
                    CellTemplate = new DataTemplate(completeCell)
                });
                grid.Columns.Add(new DataGridColumn
                {
                    Title = "Description",
                    PropertyName = "Description",
                    Width = new GridLength(3, GridUnitType.Star)
                });
                grid.Columns.Add(new DataGridColumn
                {
                    Title = "Hours",
                    Width = GridLength.Star,
                    CellTemplate = new DataTemplate(hoursCell)
                });
                grid.Columns.Add(new DataGridColumn
                {
                    Title = "Rate $",
                    Width = GridLength.Star,
                    CellTemplate = new DataTemplate(rateCell)
                });
                grid.Columns.Add(new DataGridColumn
                {
                    Title = "GST $",
                    PropertyName = "LineGST",
                    Width = GridLength.Star
                });
                grid.Columns.Add(new DataGridColumn
                {
                    Title = "Amount $",
                    Width = new GridLength(1.5, GridUnitType.Star),
                    CellTemplate = new DataTemplate(amountCell)
                });
                return grid;
            }

            Frame CreateTotalFrame(string caption, string totalPath)
            {
                var totalGrid = new Grid();
                totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var captionLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    Text = caption
                };
                Grid.SetColumn(captionLabel, 0);
                totalGrid.Children.Add(captionLabel);

                var totalLabel = new Label
                {
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(totalLabel, 1);
                totalLabel.SetBinding(Label.TextProperty, RoundedBinding(totalPath));
                totalGrid.Children.Add(totalLabel);

                return new Frame
                {
                    BorderColor = Color.Black,
                    Padding = new Thickness(2),
                    CornerRadius = 5f,
                    Margin = new Thickness(4, 0, 4, 0),
                    Content = totalGrid
                };
            }

            var rootLayout = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var buttonsGrid = new Grid { Margin = new Thickness(2) };
            Grid.SetRow(buttonsGrid, 0);
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var downloadButton = new Button
            {
                CornerRadius = 5,
                Padding = new Thickness(5),
                Text = "Download PDF",
                BackgroundColor = Color.FromHex("#FFC107"),
                Margin = new Thickness(5)
            };
            Grid.SetColumn(downloadButton, 0);
            downloadButton.SetBinding(Button.CommandProperty, "DownloadPDFCommand");
            buttonsGrid.Children.Add(downloadButton);

            var submitButton = new Button
            {
                CornerRadius = 5,
                Padding = new Thickness(5),
                Text = "Submit",
                BackgroundColor = Color.Green,
                Margin = new Thickness(5)
            };
            Grid.SetColumn(submitButton, 1);
            submitButton.SetBinding(VisualElement.IsVisibleProperty, "IsPreliminary");
            submitButton.SetBinding(Button.CommandProperty, "SubmitCommand");
            buttonsGrid.Children.Add(submitButton);

            mainGrid.Children.Add(buttonsGrid);

            var cellParents = new object[] { this };
            var billableGrid = CreateLinesGrid("PreviewInvoiceModels.Billable",
                DateEnteredTemplate.CreateContent, HoursTemplate.CreateContent, RateTemplate.CreateContent, AmountTemplate.CreateContent);
            Grid.SetRow(billableGrid, 1);
            mainGrid.Children.Add(billableGrid);

            var billableTotalFrame = CreateTotalFrame("Total Billable:", "PreviewInvoiceModels.Header.TotalBillable");
            Grid.SetRow(billableTotalFrame, 2);
            Grid.SetColumn(billableTotalFrame, 0);
            mainGrid.Children.Add(billableTotalFrame);

            var miscellaneousGrid = CreateLinesGrid("PreviewInvoiceModels.Miscellaneous",
                DateEnteredTemplate.CreateContent,
                new HoursCellTemplate { parentValues = cellParents, root = this }.LoadDataTemplate,
                new RateCellTemplate { parentValues = cellParents, root = this }.LoadDataTemplate,
                new AmountCellTemplate { parentValues = cellParents, root = this }.LoadDataTemplate);
            Grid.SetRow(miscellaneousGrid, 3);
            mainGrid.Children.Add(miscellaneousGrid);

            var miscellaneousTotalFrame = CreateTotalFrame("Total Miscellaneous:", "PreviewInvoiceModels.Header.TotalMiscellaneous");
            Grid.SetRow(miscellaneousTotalFrame, 4);
            Grid.SetColumn(miscellaneousTotalFrame, 0);
            mainGrid.Children.Add(miscellaneousTotalFrame);

            var summaryGrid = new Grid();
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var subtotalCaption = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                Text = "SUB TOTAL :"
            };
            Grid.SetRow(subtotalCaption, 0);
            Grid.SetColumn(subtotalCaption, 0);
            summaryGrid.Children.Add(subtotalCaption);

            var subtotalLabel = new Label
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(subtotalLabel, 0);
            Grid.SetColumn(subtotalLabel, 1);
            subtotalLabel.SetBinding(Label.TextProperty, RoundedBinding("PreviewInvoiceModels.Header.Subtotal"));
            summaryGrid.Children.Add(subtotalLabel);

            var gstPercentSpan = new Span();
            gstPercentSpan.SetBinding(Span.TextProperty, "PreviewInvoiceModels.Header.GSTPercent");
            var gstText = new FormattedString();
            gstText.Spans.Add(new Span { Text = "HST/GST " });
            gstText.Spans.Add(gstPercentSpan);
            gstText.Spans.Add(new Span { Text = "% :" });

            var gstCaption = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FormattedText = gstText
            };
            Grid.SetRow(gstCaption, 1);
            Grid.SetColumn(gstCaption, 0);
            summaryGrid.Children.Add(gstCaption);

            var gstLabel = new Label
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(gstLabel, 1);
            Grid.SetColumn(gstLabel, 1);
            gstLabel.SetBinding(Label.TextProperty, RoundedBinding("PreviewInvoiceModels.Header.TotalGST"));
            summaryGrid.Children.Add(gstLabel);

            var grandTotalCaption = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                Text = "GRAND TOTAL :"
            };
            Grid.SetRow(grandTotalCaption, 2);
            Grid.SetColumn(grandTotalCaption, 0);
            summaryGrid.Children.Add(grandTotalCaption);

            var grandTotalLabel = new Label
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(grandTotalLabel, 2);
            Grid.SetColumn(grandTotalLabel, 1);
            grandTotalLabel.SetBinding(Label.TextProperty, RoundedBinding("PreviewInvoiceModels.Header.TotalAmount"));
            summaryGrid.Children.Add(grandTotalLabel);

            var summaryFrame = new Frame
            {
                BorderColor = Color.Black,
                Padding = new Thickness(2),
                CornerRadius = 5f,
                Margin = new Thickness(4, 0, 4, 4),
                Content = summaryGrid
            };
            Grid.SetRow(summaryFrame, 5);
            Grid.SetColumn(summaryFrame, 0);
            mainGrid.Children.Add(summaryFrame);

            ((ICollection<View>)rootLayout.Children).Add(mainGrid);

            var busyIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            RelativeLayout.SetXConstraint(busyIndicator, Constraint.RelativeToParent(parent => parent.Width * 0.4));
            RelativeLayout.SetYConstraint(busyIndicator, Constraint.RelativeToParent(parent => parent.Height * 0.2));
            ((ICollection<View>)rootLayout.Children).Add(busyIndicator);

            Content = rootLayout;
        }
    }
}
