// Stand-in for Xamarin.Forms: items controls (Cell, ViewCell, TextCell, ListView, RefreshView, BindableLayout) that build one view per item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }
    public enum ListViewSelectionMode { None, Single }
    public enum SeparatorVisibility { Default, None }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = Bp.Create<Cell, bool>(nameof(IsEnabled), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public event EventHandler Tapped;
        protected internal virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        // The cell to show for an item: the template's content (a view is wrapped in a ViewCell), or the item's text.
        internal static Cell Create(DataTemplate template, object item, BindableObject container)
        {
            var content = template?.SelectDataTemplate(item, container)?.CreateContent();
            var cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : new TextCell { Text = item?.ToString() });
            cell.BindingContext = item;
            return cell;
        }
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set
            {
                if (_view == value) return;
                if (_view?.Parent == this) _view.Parent = null;
                _view = value;
                if (value != null) value.Parent = this;
                OnPropertyChanged();
            }
        }
        public override IEnumerable<Element> LogicalChildren => _view == null ? Enumerable.Empty<Element>() : new Element[] { _view };
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = Bp.Create<TextCell, string>(nameof(Text));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    // Watches a source and the collections inside it; calls back on any change.
    sealed class CollectionWatch
    {
        readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();
        readonly Action _changed;
        public CollectionWatch(Action changed) { _changed = changed; }
        void OnChanged(object s, NotifyCollectionChangedEventArgs e) => _changed();
        public void Reset(IEnumerable<object> sources)
        {
            foreach (var w in _watched) w.CollectionChanged -= OnChanged;
            _watched.Clear();
            foreach (var w in sources.OfType<INotifyCollectionChanged>().Distinct()) { w.CollectionChanged += OnChanged; _watched.Add(w); }
        }
    }

    // The list views' common base: ListView is an ItemsView of cells.
    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = ListView.ItemsSourceProperty;
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty ItemsSourceProperty = Bp.Create<ListView, IEnumerable>(nameof(ItemsSource), changed: (l, o, n) => l.Rebuild());
        public static readonly BindableProperty ItemTemplateProperty = Bp.Create<ListView, DataTemplate>(nameof(ItemTemplate), changed: (l, o, n) => l.Rebuild());
        public static readonly BindableProperty GroupHeaderTemplateProperty = Bp.Create<ListView, DataTemplate>(nameof(GroupHeaderTemplate), changed: (l, o, n) => l.Rebuild());
        public static readonly BindableProperty IsGroupingEnabledProperty = Bp.Create<ListView, bool>(nameof(IsGroupingEnabled), changed: (l, o, n) => l.Rebuild());
        public static readonly BindableProperty SelectedItemProperty = Bp.Create<ListView, object>(nameof(SelectedItem), null, BindingMode.OneWayToSource,
            (l, o, n) => l.ItemSelected?.Invoke(l, new SelectedItemChangedEventArgs(n, l.IndexOf(n))));
        public static readonly BindableProperty SelectionModeProperty = Bp.Create<ListView, ListViewSelectionMode>(nameof(SelectionMode), ListViewSelectionMode.Single,
            changed: (l, o, n) => { if ((ListViewSelectionMode)n == ListViewSelectionMode.None) l.SelectedItem = null; });
        public static readonly BindableProperty HasUnevenRowsProperty = Bp.Create<ListView, bool>(nameof(HasUnevenRows));
        public static readonly BindableProperty SeparatorVisibilityProperty = Bp.Create<ListView, SeparatorVisibility>(nameof(SeparatorVisibility));
        public static readonly BindableProperty SeparatorColorProperty = Bp.Create<ListView, Color>(nameof(SeparatorColor), Color.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = Bp.Create<ListView, bool>(nameof(IsPullToRefreshEnabled));
        public static readonly BindableProperty IsRefreshingProperty = Bp.Create<ListView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = Bp.Create<ListView, ICommand>(nameof(RefreshCommand));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = Bp.Create<ListView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));

        // One row per item; a group's header row has IsHeader set.
        sealed class Row { public object Group, Item; public Cell Cell; public bool IsHeader; public int Index; }
        List<Row> _rows = new List<Row>();
        BindingBase _groupDisplayBinding;
        readonly CollectionWatch _watch;

        public ListView() { _watch = new CollectionWatch(Rebuild); }
        /// <summary>
        /// The strategy is only stored. Every row gets its own new cell whatever it says, while
        /// Xamarin.Forms reuses cells under RecycleElement.
        /// </summary>
        public ListView(ListViewCachingStrategy cachingStrategy) : this() { CachingStrategy = cachingStrategy; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ListViewCachingStrategy CachingStrategy { get; set; }
        public BindingBase GroupDisplayBinding { get => _groupDisplayBinding; set { _groupDisplayBinding = value; Rebuild(); } }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler Refreshing;

        // Every row in order: group headers and item cells.
        public override IEnumerable<Element> LogicalChildren => _rows.Select(r => (Element)r.Cell).ToList();


        /// <summary>
        /// Every change rebuilds all rows with new cells. That covers the source, a watched group,
        /// either template, grouping and the display binding. A cell taken from the list before the
        /// change is no longer in it afterwards. Xamarin.Forms instead applies a collection change
        /// to the rows it affects.
        /// </summary>
        void Rebuild()
        {
            foreach (var r in _rows) if (r.Cell.Parent == this) r.Cell.Parent = null;
            var rows = new List<Row>();
            var source = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var watched = new List<object> { ItemsSource };
            if (IsGroupingEnabled)
                foreach (var group in source)
                {
                    watched.Add(group);
                    Cell header = GroupHeaderTemplate != null ? Cell.Create(GroupHeaderTemplate, group, this) : null;
                    if (header == null && GroupDisplayBinding != null) { header = new TextCell { BindingContext = group }; header.SetBinding(TextCell.TextProperty, GroupDisplayBinding); }
                    if (header != null) rows.Add(new Row { Group = group, Cell = header, IsHeader = true, Index = rows.Count(r => r.IsHeader) });
                    int i = 0;
                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                        rows.Add(new Row { Group = group, Item = item, Cell = Cell.Create(ItemTemplate, item, this), Index = i++ });
                }
            else
                for (int i = 0; i < source.Count; i++) rows.Add(new Row { Item = source[i], Cell = Cell.Create(ItemTemplate, source[i], this), Index = i });
            _rows = rows;
            foreach (var r in rows) r.Cell.Parent = this;
            _watch.Reset(watched);
            OnPropertyChanged(nameof(LogicalChildren));
        }

        int IndexOf(object item) => _rows.FirstOrDefault(r => !r.IsHeader && Equals(r.Item, item))?.Index ?? -1;

        // What a finger on a row does: selects the item (unless selection is off), taps the cell, raises ItemTapped.
        public void NotifyRowTapped(int index, Cell cell = null) => Tap(_rows.Where(r => !r.IsHeader).ElementAtOrDefault(index), cell);
        public void NotifyRowTapped(int groupIndex, int inGroupIndex, Cell cell = null)
        {
            var groups = _rows.Select(r => r.Group).Distinct().ToList();
            var group = groupIndex >= 0 && groupIndex < groups.Count ? groups[groupIndex] : null;
            Tap(_rows.FirstOrDefault(r => !r.IsHeader && r.Group == group && r.Index == inGroupIndex), cell);
        }
        public void SendItemTapped(object item) => Tap(_rows.FirstOrDefault(r => !r.IsHeader && Equals(r.Item, item)), null);

        void Tap(Row row, Cell cell)
        {
            if (row == null) throw new ArgumentException("No such row in the list");
            cell = cell ?? row.Cell;
            if (!IsEnabled || !cell.IsEnabled) return;
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = row.Item;
            cell.OnTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(row.Group, row.Item, row.Index));
        }

        // A pull on the list: marks it refreshing, raises Refreshing and runs the refresh command.
        public void BeginRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null);
        }
        public void EndRefresh() => IsRefreshing = false;

        // Nothing scrolls off a headless screen: every row is always listed.
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated) { }
    }

    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = Bp.Create<RefreshView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay, (r, o, n) =>
        {
            if (!(bool)n) return;
            r.Refreshing?.Invoke(r, EventArgs.Empty);
            if (r.Command?.CanExecute(r.CommandParameter) == true) r.Command.Execute(r.CommandParameter);
        });
        public static readonly BindableProperty CommandProperty = Bp.Create<RefreshView, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Bp.Create<RefreshView, object>(nameof(CommandParameter));
        public static readonly BindableProperty RefreshColorProperty = Bp.Create<RefreshView, Color>(nameof(RefreshColor), Color.Default);

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }
        public event EventHandler Refreshing;
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Builder(b).Build());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Builder(b).Build());
        static readonly BindableProperty BuilderProperty = BindableProperty.CreateAttached("BindableLayoutBuilder", typeof(LayoutBuilder), typeof(Layout<View>), null,
            defaultValueCreator: b => new LayoutBuilder((Layout<View>)b));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);

        static LayoutBuilder Builder(BindableObject b) => (LayoutBuilder)b.GetValue(BuilderProperty);

        // Fills the layout's children with one view per item, again whenever the source changes.
        sealed class LayoutBuilder
        {
            readonly Layout<View> _layout;
            readonly CollectionWatch _watch;
            public LayoutBuilder(Layout<View> layout) { _layout = layout; _watch = new CollectionWatch(Build); }

            public void Build()
            {
                var source = GetItemsSource(_layout);
                _watch.Reset(new object[] { source });
                // Any change to the source clears all children and creates new views for every
                // item, so views made for earlier items are dropped. Xamarin.Forms applies adds
                // and removes one by one and keeps the other views.
                _layout.Children.Clear();
                if (source == null) return;
                foreach (var item in source)
                {
                    var content = GetItemTemplate(_layout)?.SelectDataTemplate(item, _layout)?.CreateContent();
                    var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    _layout.Children.Add(view);
                }
            }
        }
    }
}
