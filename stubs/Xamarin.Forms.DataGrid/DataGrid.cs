// Stand-in for the Xamarin.Forms.DataGrid package, used because NuGet here does not serve it.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

namespace Xamarin.Forms.DataGrid
{
    public static class DataGridComponent
    {
        /// <summary>Nothing to register: the stand-in has no platform renderers.</summary>
        public static void Init()
        {
        }
    }

    /// <summary>Gives the background color of each row.</summary>
    public interface IColorProvider
    {
        Color GetColor(int rowIndex, object item);
    }

    /// <summary>
    /// A column: its cells show the item's PropertyName, or what CellTemplate builds for the item.
    /// </summary>
    public class DataGridColumn : BindableObject
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(DataGridColumn), string.Empty);

        public static readonly BindableProperty PropertyNameProperty = BindableProperty.Create(
            nameof(PropertyName), typeof(string), typeof(DataGridColumn), null);

        public static readonly BindableProperty WidthProperty = BindableProperty.Create(
            nameof(Width), typeof(GridLength), typeof(DataGridColumn), GridLength.Star);

        public static readonly BindableProperty CellTemplateProperty = BindableProperty.Create(
            nameof(CellTemplate), typeof(DataTemplate), typeof(DataGridColumn), null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string PropertyName
        {
            get => (string)GetValue(PropertyNameProperty);
            set => SetValue(PropertyNameProperty, value);
        }

        public GridLength Width
        {
            get => (GridLength)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public DataTemplate CellTemplate
        {
            get => (DataTemplate)GetValue(CellTemplateProperty);
            set => SetValue(CellTemplateProperty, value);
        }
    }

    /// <summary>
    /// A header row with the column titles, then one row per item of ItemsSource with a cell per
    /// column, inside a pull-to-refresh view. Tapping a row selects it and raises ItemSelected.
    /// The rows follow ItemsSource: a new source or a change to an observable one rebuilds them.
    /// </summary>
    public class DataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null,
            propertyChanged: (b, o, n) => ((DataGrid)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty RowsBackgroundColorPaletteProperty = BindableProperty.Create(
            nameof(RowsBackgroundColorPalette), typeof(IColorProvider), typeof(DataGrid), null,
            propertyChanged: (b, o, n) => ((DataGrid)b).BuildRows());

        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(
            nameof(RowHeight), typeof(int), typeof(DataGrid), 40,
            propertyChanged: (b, o, n) => ((DataGrid)b).BuildRows());

        public static readonly BindableProperty HeaderHeightProperty = BindableProperty.Create(
            nameof(HeaderHeight), typeof(int), typeof(DataGrid), 40,
            propertyChanged: (b, o, n) => ((DataGrid)b).BuildHeader());

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor), typeof(Color), typeof(DataGrid), Color.Black,
            propertyChanged: (b, o, n) => ((DataGrid)b).UpdateBorder());

        public static readonly BindableProperty HeaderBackgroundProperty = BindableProperty.Create(
            nameof(HeaderBackground), typeof(Color), typeof(DataGrid), Color.White,
            propertyChanged: (b, o, n) => ((DataGrid)b).BuildHeader());

        public static readonly BindableProperty ActiveRowColorProperty = BindableProperty.Create(
            nameof(ActiveRowColor), typeof(Color), typeof(DataGrid), Color.FromRgb(128, 144, 160),
            propertyChanged: (b, o, n) => ((DataGrid)b).UpdateRowColors());

        public static readonly BindableProperty IsSortableProperty = BindableProperty.Create(
            nameof(IsSortable), typeof(bool), typeof(DataGrid), true);

        public static readonly BindableProperty HeaderFontSizeProperty = BindableProperty.Create(
            nameof(HeaderFontSize), typeof(double), typeof(DataGrid), 13d,
            propertyChanged: (b, o, n) => ((DataGrid)b).BuildHeader());

        public static readonly BindableProperty PullToRefreshCommandProperty = BindableProperty.Create(
            nameof(PullToRefreshCommand), typeof(ICommand), typeof(DataGrid), null);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(
            nameof(IsRefreshing), typeof(bool), typeof(DataGrid), false, BindingMode.TwoWay);

        private readonly Grid _header = new Grid { ColumnSpacing = 0 };
        /// <summary>
        /// Every row is built at once into this StackLayout inside a ScrollView, unlike the
        /// package, which lists its rows in a ListView; rows stay one unit apart, with no
        /// BorderThickness setting to change that as the package has.
        /// </summary>
        private readonly StackLayout _rows = new StackLayout { Spacing = 1 };
        private readonly StackLayout _layout = new StackLayout { Spacing = 1 };
        private INotifyCollectionChanged _observedSource;
        /// <summary>
        /// Held privately in this stub; the package's DataGrid also exposes the selection as a
        /// bindable SelectedItem property, which does not exist here.
        /// </summary>
        private object _selectedItem;

        public DataGrid()
        {
            Columns.CollectionChanged += OnColumnsChanged;

            var refreshView = new RefreshView { Content = new ScrollView { Content = _rows } };
            refreshView.SetBinding(RefreshView.CommandProperty, new Binding(nameof(PullToRefreshCommand), source: this));
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding(nameof(IsRefreshing), BindingMode.TwoWay, source: this));

            _layout.Children.Add(_header);
            _layout.Children.Add(refreshView);
            Content = _layout;
            UpdateBorder();
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public IColorProvider RowsBackgroundColorPalette
        {
            get => (IColorProvider)GetValue(RowsBackgroundColorPaletteProperty);
            set => SetValue(RowsBackgroundColorPaletteProperty, value);
        }

        public int RowHeight
        {
            get => (int)GetValue(RowHeightProperty);
            set => SetValue(RowHeightProperty, value);
        }

        public int HeaderHeight
        {
            get => (int)GetValue(HeaderHeightProperty);
            set => SetValue(HeaderHeightProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color HeaderBackground
        {
            get => (Color)GetValue(HeaderBackgroundProperty);
            set => SetValue(HeaderBackgroundProperty, value);
        }

        public Color ActiveRowColor
        {
            get => (Color)GetValue(ActiveRowColorProperty);
            set => SetValue(ActiveRowColorProperty, value);
        }

        /// <summary>Whether tapping a title sorts the rows; the app always turns it off.</summary>
        public bool IsSortable
        {
            // This stub never reads the value, unlike the package: the title labels take no taps
            // and the rows are never sorted, whatever it holds.
            get => (bool)GetValue(IsSortableProperty);
            set => SetValue(IsSortableProperty, value);
        }

        public double HeaderFontSize
        {
            get => (double)GetValue(HeaderFontSizeProperty);
            set => SetValue(HeaderFontSizeProperty, value);
        }

        public ICommand PullToRefreshCommand
        {
            get => (ICommand)GetValue(PullToRefreshCommandProperty);
            set => SetValue(PullToRefreshCommandProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (DataGridColumn column in e.OldItems ?? new DataGridColumn[0])
            {
                column.PropertyChanged -= OnColumnPropertyChanged;
            }

            foreach (DataGridColumn column in e.NewItems ?? new DataGridColumn[0])
            {
                column.PropertyChanged += OnColumnPropertyChanged;
            }

            BuildHeader();
            BuildRows();
        }

        private void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BuildHeader();
            BuildRows();
        }

        private void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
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

            BuildRows();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildRows();
        }

        private void BuildHeader()
        {
            _header.Children.Clear();
            _header.ColumnDefinitions.Clear();
            _header.HeightRequest = HeaderHeight;
            _header.BackgroundColor = HeaderBackground;
            for (int i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i];
                _header.ColumnDefinitions.Add(new ColumnDefinition { Width = column.Width });
                var title = new Label
                {
                    Text = column.Title,
                    FontSize = HeaderFontSize,
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(5, 0)
                };
                Grid.SetColumn(title, i);
                _header.Children.Add(title);
            }
        }

        private void BuildRows()
        {
            _rows.Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            int index = 0;
            foreach (var item in ItemsSource)
            {
                var row = new Grid { ColumnSpacing = 0, HeightRequest = RowHeight, BindingContext = item };
                for (int i = 0; i < Columns.Count; i++)
                {
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = Columns[i].Width });
                    var cell = CreateCell(Columns[i]);
                    Grid.SetColumn(cell, i);
                    row.Children.Add(cell);
                }

                int rowIndex = index++;
                row.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => OnRowTapped(item, rowIndex))
                });
                _rows.Children.Add(row);
            }

            UpdateRowColors();
        }

        private static View CreateCell(DataGridColumn column)
        {
            if (column.CellTemplate != null)
            {
                var content = column.CellTemplate.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                if (view != null)
                {
                    return view;
                }
            }

            var label = new Label { VerticalTextAlignment = TextAlignment.Center, Padding = new Thickness(5, 0) };
            if (!string.IsNullOrEmpty(column.PropertyName))
            {
                label.SetBinding(Label.TextProperty, column.PropertyName);
            }

            return label;
        }

        private void OnRowTapped(object item, int index)
        {
            _selectedItem = item;
            UpdateRowColors();
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
        }

        private void UpdateRowColors()
        {
            var palette = RowsBackgroundColorPalette;
            for (int i = 0; i < _rows.Children.Count; i++)
            {
                var row = _rows.Children[i];
                var item = row.BindingContext;
                if (_selectedItem != null && Equals(item, _selectedItem))
                {
                    row.BackgroundColor = ActiveRowColor;
                }
                else
                {
                    row.BackgroundColor = palette != null ? palette.GetColor(i, item) : Color.White;
                }
            }
        }

        private void UpdateBorder()
        {
            // The rows are spaced one unit apart on a background of the border color.
            _layout.BackgroundColor = BorderColor;
            _rows.BackgroundColor = BorderColor;
        }
    }
}
