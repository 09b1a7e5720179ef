/*
 * Builds in code the visual tree for one question row. It is an outer bordered frame holding a
 * two-row grid: the question label spans the top row, and the bottom row holds an answer picker
 * and a small comment icon button. Each control binds to the row's binding context (QuestionText,
 * DataType, QuestionListItems, Answer, Comments, ReportDetailID). Converters come from
 * FindResource and the comment command's source from FindByName. Both helpers walk parentValues,
 * so it must be set before LoadDataTemplate runs.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SYLEMEX.Mobile.Views
{
    public partial class ServiceReportPage
    {
        private sealed partial class QuestionTemplate
        {
            /// <summary>
            /// Objects searched in array order for resources and named elements by both helpers;
            /// enumerating it while null would throw, so it has to be assigned first.
            /// </summary>
            internal object[] parentValues;
            internal ServiceReportPage root;

            internal object LoadDataTemplate()
            {
                var questionFrame = new Frame
                {
                    BorderColor = Color.Black,
                    Padding = new Thickness(2),
                    Margin = new Thickness(2),
                    CornerRadius = 2f,
                    IsClippedToBounds = true
                };
                // Gives each generated row its own name scope, so names registered inside one row
                // instance stay separate from those of other rows.
                NameScope.SetNameScope(questionFrame, new NameScope());

                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star widths 8:1 split the width into ninths; for example, on 360 units the first
                // column gets 320 and the second gets 40.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var questionLabel = new Label { Margin = new Thickness(2) };
                Grid.SetRow(questionLabel, 0);
                Grid.SetColumnSpan(questionLabel, 2);
                questionLabel.SetBinding(Label.TextProperty, new Binding("QuestionText"));
                // If the converter key isn't found, the cast yields null and the binding passes
                // DataType through with no conversion.
                questionLabel.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("DataType", converter: FindResource("QuestionHeaderConverter") as IValueConverter));
                grid.Children.Add(questionLabel);

                var pickerFrame = new Frame();
                // No column is set, so the frame stays in column 0, the wide 8-star column.
                Grid.SetRow(pickerFrame, 1);
                Grid.SetColumnSpan(pickerFrame, 1);
                // The picker frame, comment frame and comment button all use this same converter
                // on DataType, so the picker and the comment icon are visible or hidden together.
                pickerFrame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("DataType", converter: FindResource("QuestionPickerIsVisibleConverter") as IValueConverter));
                pickerFrame.Padding = new Thickness(2);
                pickerFrame.Margin = new Thickness(2);
                pickerFrame.CornerRadius = 5f;
                pickerFrame.IsClippedToBounds = true;
                pickerFrame.BorderColor = Color.Black;

                var answerPicker = new Picker { Visual = VisualMarker.Material };
                Grid.SetColumnSpan(answerPicker, 1);
                answerPicker.SetBinding(Picker.ItemsSourceProperty,
                    new Binding("QuestionListItems", converter: FindResource("QuestionItemConverter") as IValueConverter));
                // SelectedItem binds two-way by default, so choosing an item writes back to the
                // row's Answer.
                answerPicker.SetBinding(Picker.SelectedItemProperty, new Binding("Answer"));
                pickerFrame.Content = answerPicker;
                grid.Children.Add(pickerFrame);

                var commentFrame = new Frame
                {
                    Padding = new Thickness(2),
                    Margin = new Thickness(2),
                    CornerRadius = 5f,
                    IsClippedToBounds = true,
                    BorderColor = Color.Black,
                    WidthRequest = 20,
                    HeightRequest = 20
                };
                commentFrame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("DataType", converter: FindResource("QuestionPickerIsVisibleConverter") as IValueConverter));
                Grid.SetRow(commentFrame, 1);
                Grid.SetColumn(commentFrame, 1);

                var commentButton = new ImageButton
                {
                    WidthRequest = 20,
                    HeightRequest = 20,
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(2)
                };
                commentButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("DataType", converter: FindResource("QuestionPickerIsVisibleConverter") as IValueConverter));
                Grid.SetRow(commentButton, 1);
                Grid.SetColumn(commentButton, 1);
                commentButton.SetBinding(ImageButton.SourceProperty,
                    new Binding("Comments", converter: FindResource("CommentIconConverter") as IValueConverter));
                // The command lives on the page's binding context rather than the row's, so the
                // binding's source is the element named Page found through the name scopes in
                // parentValues.
                commentButton.SetBinding(ImageButton.CommandProperty,
                    new Binding("BindingContext.CommentIconClicked", source: FindByName("Page")));
                // Passes this row's ReportDetailID, so the single page-level command can tell
                // which question was tapped.
                commentButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("ReportDetailID"));
                commentFrame.Content = commentButton;
                grid.Children.Add(commentFrame);

                questionFrame.Content = grid;
                return questionFrame;
            }

            /// <summary>
            /// Returns the first match among VisualElements in parentValues order and skips other
            /// objects. It then falls back to Application.Current resources and returns null when
            /// neither has the key.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var element in parentValues.OfType<VisualElement>())
                {
                    if (element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }

            /// <summary>
            /// Checks each BindableObject's name scope in order; objects without a scope are
            /// skipped via the null-conditional. Returns the first non-null hit, or null if no
            /// scope holds the name.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (var element in parentValues.OfType<BindableObject>())
                {
                    var found = NameScope.GetNameScope(element)?.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }
        }
    }
}
