/*
 * Builds the service report page and a reusable cell for its deficiency form: a two-row grid with
 * a picture button and an upload button on top and a carousel below, bound to the "DeficiencyForm"
 * collection. If the constructor cannot build the page's visual tree, it takes the page off the
 * navigation stack and rethrows. Each call to LoadDataTemplate makes a new grid and gives the
 * carousel an item template whose loader receives the page and an extended context array. Set
 * parentValues and root before LoadDataTemplate runs.
 */
using System;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    public partial class ServiceReportPage : ContentPage
    {
        public ServiceReportPage(string serviceReport)
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
                Navigation.RemovePage(this);
                // The caller gets the fault, not a half-built page.
                throw;
            }
        }

        private sealed partial class DeficiencyFormTemplate
        {
            /// <summary>
            /// Context from enclosing elements, nearest first. It must be non-null before
            /// LoadDataTemplate, which reads its Length.
            /// </summary>
            internal object[] parentValues;
            internal ServiceReportPage root;

            internal object LoadDataTemplate()
            {
                var grid = new Grid { Margin = new Thickness(4d) };
                // Each grid gets its own name scope, so every generated cell can register
                // "DeficiencySource" without sharing a scope with other cells.
                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);

                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var deficiencySource = new Button();
                ((INameScope)nameScope).RegisterName("DeficiencySource", deficiencySource);
                // When no StyleId is set, the button takes its registered name as its StyleId.
                if (deficiencySource.StyleId == null)
                {
                    deficiencySource.StyleId = "DeficiencySource";
                }
                Grid.SetRow(deficiencySource, 0);
                Grid.SetColumn(deficiencySource, 0);
                deficiencySource.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button));
                deficiencySource.Text = "Take Picture";
                // Both commands resolve against the binding context the grid inherits. They share
                // the parameter "UploadDeficiencyForm", so the handlers can tell which section
                // raised them.
                deficiencySource.SetBinding(Button.CommandProperty, "TakePictureCommand");
                deficiencySource.CommandParameter = "UploadDeficiencyForm";
                grid.Children.Add(deficiencySource);

                var uploadButton = new Button();
                Grid.SetRow(uploadButton, 0);
                Grid.SetColumn(uploadButton, 1);
                uploadButton.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button));
                uploadButton.Text = "Upload";
                uploadButton.SetBinding(Button.CommandProperty, "UploadCommand");
                uploadButton.CommandParameter = "UploadDeficiencyForm";
                grid.Children.Add(uploadButton);

                // Sits in row 1 and spans both columns under the two buttons. Its height is fixed
                // at 300.
                var carousel = new CarouselViewControl
                {
                    HeightRequest = 300d,
                    InterPageSpacing = 1,
                    ShowArrows = true
                };
                Grid.SetColumn(carousel, 0);
                Grid.SetColumnSpan(carousel, 2);
                Grid.SetRow(carousel, 1);
                carousel.SetBinding(CarouselViewControl.ItemsSourceProperty, "DeficiencyForm");

                var itemTemplate = new DataTemplate();
                var itemTemplateLoader = new DeficiencyItemTemplate();
                // The item loader's context is the nearest elements followed by the outer context.
                // For example, an outer array of length 2 gives length 5: slots 0–2 hold the
                // template, carousel and grid, and slots 3–4 hold the copied values.
                var itemParentValues = new object[parentValues.Length + 3];
                Array.Copy(parentValues, 0, itemParentValues, 3, parentValues.Length);
                itemParentValues[0] = itemTemplate;
                itemParentValues[1] = carousel;
                itemParentValues[2] = grid;
                itemTemplateLoader.parentValues = itemParentValues;
                itemTemplateLoader.root = root;
                ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
                carousel.ItemTemplate = itemTemplate;
                grid.Children.Add(carousel);

                return grid;
            }

            internal sealed partial class DeficiencyItemTemplate
            {
                internal object[] parentValues;
                internal ServiceReportPage root;

                public DeficiencyItemTemplate()
                {
                }

                /// <summary>
                /// Each item asks the page for its picture template and creates new content from
                /// it, so items never share a view tree.
                /// </summary>
                internal object LoadDataTemplate() => root.CreatePictureTemplate().CreateContent();
            }
        }
    }
}
