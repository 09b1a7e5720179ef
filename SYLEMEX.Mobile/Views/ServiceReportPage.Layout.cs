/*
 * Builds the service report page in code. It holds action buttons, job details, date and time
 * pickers, expandable photo, deficiency and sign-off sections, questions and comment editors, all
 * bound to a ServiceReportViewModel.
 */
using SYLEMEX.Mobile.Converters;
using SYLEMEX.Mobile.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SYLEMEX.Mobile.Views
{
    public partial class ServiceReportPage : ContentPage
    {
        /// <summary>
        /// Set to this page and registered as "Page" in its name scope.
        /// </summary>
        private ServiceReportPage Page;
        private Grid JobInfo;
        private Grid DateAndTimeEntry;
        private Grid Questions;
        private Expander DeficiencyFormExpander;
        private Expander SignOffOrderExpander;

        /// <summary>
        /// Builds the whole page in code; resources must precede bindings using converters.
        /// </summary>
        private void InitializeComponent()
        {
            Page = this;
            NameScope.SetNameScope(this, new NameScope());
            NameScope.GetNameScope(this).RegisterName("Page", this);

            Resources = new ResourceDictionary
            {
                { "QuestionItemConverter", new QuestionItemConverter() },
                { "QuestionHeaderConverter", new QuestionHeaderConverter() },
                { "QuestionPickerIsVisibleConverter", new QuestionPickerIsVisibleConverter() },
                { "CommentIconConverter", new CommentIconConverter() },
                { "ReportTimeConverter", new ReportTimeConverter() },
                { "TimeInOutConverter", new TimeInOutConverter() },
                { "ImageSourceConverter", new SYLEMEX.Mobile.Converters.ImageSourceConverter() }
            };

            this.SetBinding(TitleProperty, "Title");
            BindingContext = new ServiceReportViewModel();

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Action buttons
            var buttonsGrid = new Grid
            {
                Margin = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var submitButton = new Button
            {
                CornerRadius = 5,
                Padding = 5,
                BackgroundColor = Color.FromHex("#28A745")
            };
            submitButton.SetBinding(Button.TextProperty, "SubmitOrUnSubmit");
            submitButton.SetBinding(IsVisibleProperty, "IsSubmitOrUnSubmitVisible");
            submitButton.SetBinding(Button.CommandProperty, "SubmitCommand");
            Grid.SetColumn(submitButton, 0);
            buttonsGrid.Children.Add(submitButton);

            var saveButton = new Button
            {
                CornerRadius = 5,
                Padding = 5,
                Text = "Save",
                BackgroundColor = Color.FromHex("#007BFF")
            };
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            Grid.SetColumn(saveButton, 1);
            buttonsGrid.Children.Add(saveButton);

            var closeButton = new Button
            {
                CornerRadius = 5,
                Padding = 5,
                Text = "Close",
                BackgroundColor = Color.FromHex("#FFC107")
            };
            closeButton.SetBinding(Button.CommandProperty, "CloseCommand");
            Grid.SetColumn(closeButton, 2);
            buttonsGrid.Children.Add(closeButton);

            Grid.SetRow(buttonsGrid, 0);
            mainGrid.Children.Add(buttonsGrid);

            // Order required notice
            var orderRequiredGrid = new Grid();
            var orderRequiredLabel = new Label
            {
                Margin = 5,
                TextColor = Color.Red
            };
            orderRequiredLabel.SetBinding(Label.TextProperty, "OrderRequiredText");
            orderRequiredLabel.SetBinding(IsVisibleProperty, "IsVisibleOrderRequired");
            orderRequiredGrid.Children.Add(orderRequiredLabel);
            Grid.SetRow(orderRequiredGrid, 1);
            mainGrid.Children.Add(orderRequiredGrid);

            // Job information
            var jobInfoGrid = new Grid();

            var jobHeader = new Grid { Margin = 4 };
            jobHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            jobHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            jobHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            jobHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            jobHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            jobHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var expandImage = new Image
            {
                Source = "expand.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            var expandImageTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True"
            };
            expandImageTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("collapse.png") });
            expandImage.Triggers.Add(expandImageTrigger);
            Grid.SetRow(expandImage, 1);
            Grid.SetColumn(expandImage, 2);
            jobHeader.Children.Add(expandImage);

            var jobLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
            var jobText = new FormattedString();
            jobText.Spans.Add(new Span { Text = "Job: ", FontAttributes = FontAttributes.Bold });
            var jobNumberSpan = new Span();
            jobNumberSpan.SetBinding(Span.TextProperty, "Schedule.JobNumber");
            jobText.Spans.Add(jobNumberSpan);
            jobLabel.FormattedText = jobText;
            Grid.SetColumn(jobLabel, 0);
            Grid.SetRow(jobLabel, 0);
            jobHeader.Children.Add(jobLabel);

            var limitLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
            var limitText = new FormattedString();
            limitText.Spans.Add(new Span { Text = "Limit: ", FontAttributes = FontAttributes.Bold });
            var timeLimitSpan = new Span();
            timeLimitSpan.SetBinding(Span.TextProperty, "Schedule.TimeLimit");
            limitText.Spans.Add(timeLimitSpan);
            limitLabel.FormattedText = limitText;
            Grid.SetColumn(limitLabel, 1);
            Grid.SetRow(limitLabel, 0);
            jobHeader.Children.Add(limitLabel);

            var storeLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
            var storeText = new FormattedString();
            storeText.Spans.Add(new Span { Text = "Store: ", FontAttributes = FontAttributes.Bold });
            var storeNumberSpan = new Span();
            storeNumberSpan.SetBinding(Span.TextProperty, "Schedule.StoreNumber");
            storeText.Spans.Add(storeNumberSpan);
            storeText.Spans.Add(new Span { Text = " " });
            var storeNameSpan = new Span();
            storeNameSpan.SetBinding(Span.TextProperty, "Schedule.StoreName");
            storeText.Spans.Add(storeNameSpan);
            storeLabel.FormattedText = storeText;
            Grid.SetColumn(storeLabel, 0);
            Grid.SetRow(storeLabel, 1);
            jobHeader.Children.Add(storeLabel);

            var jobInfoExpander = new Expander
            {
                Margin = 4,
                ExpandAnimationEasing = Easing.SpringIn,
                ExpandAnimationLength = 500,
                CollapseAnimationEasing = Easing.SpringOut,
                CollapseAnimationLength = 500,
                BackgroundColor = Color.LightGray,
                Header = jobHeader,
                ContentTemplate = CreateScheduleTemplate()
            };
            Grid.SetRow(jobInfoExpander, 0);
            jobInfoGrid.Children.Add(jobInfoExpander);

            JobInfo = jobInfoGrid;
            Grid.SetRow(jobInfoGrid, 2);
            mainGrid.Children.Add(jobInfoGrid);

            // Date and time entry
            var dateAndTimeGrid = new Grid();
            dateAndTimeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dateAndTimeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dateAndTimeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var completeDateGrid = new Grid { Margin = 3 };
            completeDateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            completeDateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var completeDateLabel = new Label
            {
                Text = "CompleteDate",
                Margin = new Thickness(3, 15, 0, 0)
            };
            Grid.SetColumn(completeDateLabel, 0);
            completeDateGrid.Children.Add(completeDateLabel);

            var completeDatePicker = new DatePicker
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(DatePicker))
            };
            completeDatePicker.SetBinding(DatePicker.DateProperty, "ServiceReport.CompletedDate");
            Grid.SetColumn(completeDatePicker, 1);
            completeDateGrid.Children.Add(completeDatePicker);

            Grid.SetRow(completeDateGrid, 0);
            dateAndTimeGrid.Children.Add(completeDateGrid);

            var timeGrid = new Grid { Margin = 3 };
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var timeInLabel = new Label
            {
                Text = "Time In",
                Margin = new Thickness(3, 10, 0, 0)
            };
            Grid.SetColumn(timeInLabel, 0);
            timeGrid.Children.Add(timeInLabel);

            var timeInPicker = new Picker
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                Title = "Select..."
            };
            timeInPicker.SetBinding(Picker.ItemsSourceProperty, "TimeIn", BindingMode.TwoWay);
            timeInPicker.SetBinding(Picker.SelectedItemProperty, "SelectedTimeIn", BindingMode.TwoWay);
            Grid.SetColumn(timeInPicker, 1);
            timeGrid.Children.Add(timeInPicker);

            var timeOutLabel = new Label
            {
                Text = "Time Out",
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetColumn(timeOutLabel, 2);
            timeGrid.Children.Add(timeOutLabel);

            var timeOutPicker = new Picker
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                Title = "Select..."
            };
            timeOutPicker.SetBinding(Picker.ItemsSourceProperty, "TimeOut", BindingMode.TwoWay);
            timeOutPicker.SetBinding(Picker.SelectedItemProperty, "SelectedTimeOut", BindingMode.TwoWay);
            Grid.SetColumn(timeOutPicker, 3);
            timeGrid.Children.Add(timeOutPicker);

            var billableLabel = new Label
            {
                Text = "Billable",
                Margin = new Thickness(3, 10, 0, 0)
            };
            Grid.SetColumn(billableLabel, 4);
            timeGrid.Children.Add(billableLabel);

            var billableValueLabel = new Label { Margin = new Thickness(3, 10, 0, 0) };
            var billableText = new FormattedString();
            var billableSpan = new Span();
            billableSpan.SetBinding(Span.TextProperty, new Binding("Billable", stringFormat: "{0:N}"));
            billableText.Spans.Add(billableSpan);
            billableValueLabel.FormattedText = billableText;
            Grid.SetColumn(billableValueLabel, 5);
            timeGrid.Children.Add(billableValueLabel);

            Grid.SetRow(timeGrid, 1);
            dateAndTimeGrid.Children.Add(timeGrid);

            var sectionsGrid = new Grid { Margin = 3 };
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Photos
            var photosLabel = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var photosText = new FormattedString();
            photosText.Spans.Add(new Span { Text = "Photos", FontAttributes = FontAttributes.Bold });
            photosText.Spans.Add(new Span { Text = " (" });
            var photoCountSpan = new Span();
            photoCountSpan.SetBinding(Span.TextProperty, "PhotoCount");
            photosText.Spans.Add(photoCountSpan);
            photosText.Spans.Add(new Span { Text = ")" });
            photosLabel.FormattedText = photosText;
            photosLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True"
            });

            var photosFrame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.FromHex("#007BFF"),
                Padding = 15,
                Content = photosLabel
            };
            var photosHeader = new Grid { Margin = 4 };
            photosHeader.Children.Add(photosFrame);

            var photosExpander = new Expander
            {
                ExpandAnimationEasing = Easing.SpringIn,
                ExpandAnimationLength = 500,
                CollapseAnimationEasing = Easing.SpringOut,
                CollapseAnimationLength = 500,
                BackgroundColor = Color.White,
                Header = photosHeader,
                ContentTemplate = new DataTemplate(CreatePictureUploadTemplate)
            };
            Grid.SetRow(photosExpander, 0);
            sectionsGrid.Children.Add(photosExpander);

            // Deficiency
            var deficiencyLabel = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var deficiencyText = new FormattedString();
            deficiencyText.Spans.Add(new Span { Text = "Deficiency", FontAttributes = FontAttributes.Bold });
            deficiencyLabel.FormattedText = deficiencyText;
            deficiencyLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True"
            });

            var deficiencyFrame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.FromHex("#007BFF"),
                Padding = 15,
                Content = deficiencyLabel
            };
            var deficiencyHeader = new Grid { Margin = 4 };
            deficiencyHeader.Children.Add(deficiencyFrame);

            var deficiencyExpander = new Expander
            {
                ExpandAnimationEasing = Easing.SpringIn,
                ExpandAnimationLength = 500,
                CollapseAnimationEasing = Easing.SpringOut,
                CollapseAnimationLength = 500,
                BackgroundColor = Color.White,
                Header = deficiencyHeader,
                ContentTemplate = new DataTemplate(new DeficiencyFormTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate)
            };
            deficiencyExpander.SetBinding(IsVisibleProperty, "IsVisibleDeficiencyForm");
            Grid.SetRow(deficiencyExpander, 1);
            sectionsGrid.Children.Add(deficiencyExpander);
            DeficiencyFormExpander = deficiencyExpander;

            // Sign-off / order
            var signOffLabel = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var signOffText = new FormattedString();
            signOffText.Spans.Add(new Span { Text = "Sign-off/order", FontAttributes = FontAttributes.Bold });
            signOffLabel.FormattedText = signOffText;
            signOffLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True"
            });

            var signOffFrame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.FromHex("#007BFF"),
                Padding = 15,
                Content = signOffLabel
            };
            var signOffHeader = new Grid { Margin = 4 };
            signOffHeader.Children.Add(signOffFrame);

            var signOffExpander = new Expander
            {
                ExpandAnimationEasing = Easing.SpringIn,
                ExpandAnimationLength = 500,
                CollapseAnimationEasing = Easing.SpringOut,
                CollapseAnimationLength = 500,
                BackgroundColor = Color.White,
                Header = signOffHeader,
                ContentTemplate = new DataTemplate(CreateSignOffView)
            };
            signOffExpander.SetBinding(IsVisibleProperty, "IsVisibleSignOffOrder");
            Grid.SetRow(signOffExpander, 2);
            sectionsGrid.Children.Add(signOffExpander);
            SignOffOrderExpander = signOffExpander;

            Grid.SetColumn(sectionsGrid, 0);
            Grid.SetRow(sectionsGrid, 2);
            dateAndTimeGrid.Children.Add(sectionsGrid);

            DateAndTimeEntry = dateAndTimeGrid;
            Grid.SetRow(dateAndTimeGrid, 3);
            mainGrid.Children.Add(dateAndTimeGrid);

            // Questions and comments
            var questionsGrid = new Grid { Margin = 2 };
            questionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            questionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var detailsLayout = new StackLayout { VerticalOptions = LayoutOptions.Start };
            detailsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ServiceReport.Details");
            BindableLayout.SetItemTemplate(detailsLayout, new DataTemplate(new QuestionTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate));
            Grid.SetRow(detailsLayout, 0);
            questionsGrid.Children.Add(detailsLayout);

            var commentsGrid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            commentsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            commentsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            commentsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            commentsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var clientCommentsLabel = new Label { Text = "Client Comments" };
            Grid.SetRow(clientCommentsLabel, 0);
            commentsGrid.Children.Add(clientCommentsLabel);

            var clientCommentsEditor = new Editor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Plain,
                AutoSize = EditorAutoSizeOption.TextChanges
            };
            clientCommentsEditor.SetBinding(Editor.TextProperty, "ServiceReport.ClientComments", BindingMode.TwoWay);
            var clientCommentsFrame = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Black,
                Padding = 2,
                Margin = 2,
                CornerRadius = 2,
                IsClippedToBounds = true,
                Content = clientCommentsEditor
            };
            Grid.SetRow(clientCommentsFrame, 1);
            commentsGrid.Children.Add(clientCommentsFrame);

            var commentsLabel = new Label { Text = "Comments" };
            Grid.SetRow(commentsLabel, 2);
            commentsGrid.Children.Add(commentsLabel);

            var commentsEditor = new Editor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Plain,
                AutoSize = EditorAutoSizeOption.TextChanges
            };
            commentsEditor.SetBinding(Editor.TextProperty, "ServiceReport.Comments", BindingMode.TwoWay);
            var commentsFrame = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Black,
                Padding = 2,
                Margin = 2,
                CornerRadius = 2,
                IsClippedToBounds = true,
                Content = commentsEditor
            };
            Grid.SetRow(commentsFrame, 3);
            commentsGrid.Children.Add(commentsFrame);

            Grid.SetRow(commentsGrid, 1);
            questionsGrid.Children.Add(commentsGrid);

            Questions = questionsGrid;
            Grid.SetRow(questionsGrid, 4);
            mainGrid.Children.Add(questionsGrid);

            // Busy indicator
            var busyIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            busyIndicator.SetBinding(IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            RelativeLayout.SetXConstraint(busyIndicator, Constraint.RelativeToParent(parent => parent.Width * 0.4));
            RelativeLayout.SetYConstraint(busyIndicator, Constraint.RelativeToParent(parent => parent.Height * 0.2));
            Grid.SetRow(busyIndicator, 0);
            mainGrid.Children.Add(busyIndicator);

            Content = new ScrollView { Content = mainGrid };
        }
    }
}
