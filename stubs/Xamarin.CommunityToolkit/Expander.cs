// Stand-in for the Xamarin.CommunityToolkit package, used because NuGet here does not serve it.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// The stub declares only Collapsed, while the toolkit's ExpandState also has Expanding,
    /// Expanded and Collapsing; this stub never reports a state at all.
    /// </summary>
    public enum ExpandState
    {
        Collapsed
    }

    /// <summary>
    /// A header that is always shown and a content shown only while expanded; tapping the header
    /// expands or collapses it. Header and a holder of the content are the children, so views in
    /// either find the expander among their ancestors.
    /// </summary>
    [ContentProperty("Content")]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
            nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o, (View)n));

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            nameof(Content), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b)._contentHolder.Content = (View)n);

        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(
            nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
            nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        private readonly ContentView _contentHolder = new ContentView { IsVisible = false };
        private readonly TapGestureRecognizer _headerTap;

        public Expander()
        {
            Spacing = 0;
            _headerTap = new TapGestureRecognizer { Command = new Command(OnHeaderTapped) };
            Children.Add(_contentHolder);
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>Builds Content the first time the expander opens with no Content set.</summary>
        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// The four animation settings are stored but never read in this stub, which shows and
        /// hides the content at once; the toolkit's Expander animates the change with them.
        /// </summary>
        public Easing ExpandAnimationEasing { get; set; }

        public Easing CollapseAnimationEasing { get; set; }

        public uint ExpandAnimationLength { get; set; } = 250;

        public uint CollapseAnimationLength { get; set; } = 250;

        private void OnHeaderChanged(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(_headerTap);
                Children.Remove(oldHeader);
            }

            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(_headerTap);
                Children.Insert(0, newHeader);
            }
        }

        private void OnHeaderTapped()
        {
            if (IsEnabled)
            {
                IsExpanded = !IsExpanded;
            }
        }

        private void UpdateContent()
        {
            if (IsExpanded && Content == null && ContentTemplate != null)
            {
                var created = ContentTemplate.CreateContent();
                Content = created as View ?? (created as ViewCell)?.View;
            }

            _contentHolder.IsVisible = IsExpanded;
        }
    }
}
