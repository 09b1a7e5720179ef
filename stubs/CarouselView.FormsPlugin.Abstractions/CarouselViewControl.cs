// Stand-in for the CarouselView.FormsPlugin.Abstractions package, used because NuGet here does not serve it.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// Shows one page per item of ItemsSource, each built from ItemTemplate with the item as its
    /// binding context. The phone stand-in lays the pages side by side rather than one at a time,
    /// so all of them are on screen. The pages follow ItemsSource: a new source or a change to an
    /// observable one rebuilds them.
    /// </summary>
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnItemsSourceChanged((IEnumerable)n));

        private readonly StackLayout _pages = new StackLayout { Orientation = StackOrientation.Horizontal };
        private INotifyCollectionChanged _observedSource;
        private DataTemplate _itemTemplate;

        public CarouselViewControl()
        {
            Content = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = _pages };
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                BuildPages();
            }
        }

        /// <summary>Space between two pages.</summary>
        public int InterPageSpacing
        {
            get => (int)_pages.Spacing;
            set => _pages.Spacing = value;
        }

        /// <summary>Whether arrows to the previous and next page are shown; with every page on
        /// screen there is nothing to move to.</summary>
        public bool ShowArrows { get; set; }

        private void OnItemsSourceChanged(IEnumerable newSource)
        {
            if (_observedSource != null)
            {
                _observedSource.CollectionChanged -= OnItemsChanged;
            }

            _observedSource = newSource as INotifyCollectionChanged;
            if (_observedSource != null)
            {
                _observedSource.CollectionChanged += OnItemsChanged;
            }

            BuildPages();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildPages();
        }

        private void BuildPages()
        {
            _pages.Children.Clear();
            if (ItemsSource == null || _itemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                var template = _itemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, this)
                    : _itemTemplate;
                var content = template.CreateContent();
                var page = content as View ?? (content as ViewCell)?.View;
                if (page != null)
                {
                    page.BindingContext = item;
                    _pages.Children.Add(page);
                }
            }
        }
    }
}
