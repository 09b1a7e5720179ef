// Stand-in for the Xamarin.CommunityToolkit package, used because NuGet here does not serve it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Only Top is declared here; the toolkit's TabStripPlacement also has Bottom.
    /// </summary>
    public enum TabStripPlacement
    {
        Top
    }

    /// <summary>One tab: the strip shows its Text, the tab view its Content while selected.</summary>
    [ContentProperty("Content")]
    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(TabViewItem), null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize), typeof(double), typeof(TabViewItem), 14d);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
    }

    /// <summary>
    /// A strip with one button per tab and, below it, the selected tab. Every tab is a
    /// child (so its bindings get the page's binding context); only the selected one is visible.
    /// Clicking a strip button selects its tab.
    /// </summary>
    [ContentProperty("TabItems")]
    public class TabView : ContentView
    {
        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(
            nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top);

        public static readonly BindableProperty TabStripBackgroundColorProperty = BindableProperty.Create(
            nameof(TabStripBackgroundColor), typeof(Color), typeof(TabView), Color.Default,
            propertyChanged: (b, o, n) => ((TabView)b).UpdateStrip());

        public static readonly BindableProperty TabStripHeightProperty = BindableProperty.Create(
            nameof(TabStripHeight), typeof(double), typeof(TabView), 48d,
            propertyChanged: (b, o, n) => ((TabView)b).UpdateStrip());

        public static readonly BindableProperty TabIndicatorColorProperty = BindableProperty.Create(
            nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default,
            propertyChanged: (b, o, n) => ((TabView)b).UpdateSelection());

        private readonly Grid _layout = new Grid { RowSpacing = 0 };
        private readonly Grid _strip = new Grid { ColumnSpacing = 0 };
        private readonly Grid _tabs = new Grid();
        private readonly List<Button> _buttons = new List<Button>();
        /// <summary>
        /// Kept private in this stub; the toolkit's TabView exposes the selection as a
        /// SelectedIndex property and reports changes through a SelectionChanged event, neither of
        /// which exists here.
        /// </summary>
        private int _selectedIndex;

        public TabView()
        {
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition());
            _layout.Children.Add(_strip, 0, 0);
            _layout.Children.Add(_tabs, 0, 1);
            Content = _layout;
            TabItems.CollectionChanged += (s, e) => BuildTabs();
            UpdateStrip();
        }

        public ObservableCollection<TabViewItem> TabItems { get; } = new ObservableCollection<TabViewItem>();

        /// <summary>
        /// Stored but never read in this stub, so the strip always sits above the tabs whatever the
        /// value.
        /// </summary>
        public TabStripPlacement TabStripPlacement
        {
            get => (TabStripPlacement)GetValue(TabStripPlacementProperty);
            set => SetValue(TabStripPlacementProperty, value);
        }

        public Color TabStripBackgroundColor
        {
            get => (Color)GetValue(TabStripBackgroundColorProperty);
            set => SetValue(TabStripBackgroundColorProperty, value);
        }

        public double TabStripHeight
        {
            get => (double)GetValue(TabStripHeightProperty);
            set => SetValue(TabStripHeightProperty, value);
        }

        public Color TabIndicatorColor
        {
            get => (Color)GetValue(TabIndicatorColorProperty);
            set => SetValue(TabIndicatorColorProperty, value);
        }

        private void BuildTabs()
        {
            _strip.Children.Clear();
            _strip.ColumnDefinitions.Clear();
            _buttons.Clear();
            _tabs.Children.Clear();

            for (int i = 0; i < TabItems.Count; i++)
            {
                var item = TabItems[i];
                int index = i;

                var button = new Button { BackgroundColor = Color.Transparent };
                button.SetBinding(Button.TextProperty, new Binding(nameof(TabViewItem.Text), source: item));
                button.SetBinding(Button.TextColorProperty, new Binding(nameof(TabViewItem.TextColor), source: item));
                button.SetBinding(Button.FontSizeProperty, new Binding(nameof(TabViewItem.FontSize), source: item));
                button.Clicked += (s, e) => Select(index);
                _buttons.Add(button);

                _strip.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Grid.SetColumn(button, i);
                _strip.Children.Add(button);
                _tabs.Children.Add(item);
            }

            if (_selectedIndex >= TabItems.Count)
            {
                _selectedIndex = 0;
            }

            UpdateSelection();
        }

        private void UpdateStrip()
        {
            _strip.BackgroundColor = TabStripBackgroundColor;
            _strip.HeightRequest = TabStripHeight;
        }

        private void UpdateSelection()
        {
            for (int i = 0; i < TabItems.Count; i++)
            {
                bool selected = i == _selectedIndex;
                TabItems[i].IsVisible = selected;
                // The indicator is drawn as a 2-unit border around the selected strip button,
                // unlike the toolkit, which draws a separate indicator view for the selected tab.
                _buttons[i].BorderColor = TabIndicatorColor;
                _buttons[i].BorderWidth = selected ? 2 : 0;
            }
        }

        private void Select(int index)
        {
            _selectedIndex = index;
            UpdateSelection();
        }
    }
}
