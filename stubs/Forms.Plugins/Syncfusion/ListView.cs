// Stand-in for Syncfusion.SfListView.XForms: SfListView builds one view per visible row (group headers from
// GroupHeaderTemplate, items from ItemTemplate) out of its DataSource's groups, with expand/collapse and selection.
// TapItem / TapGroupHeader do what a finger does on a row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms;
using SfDataSource = Syncfusion.DataSource.DataSource;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum AutoFitMode { None, Height, DynamicHeight }

    public abstract class LayoutBase : BindableObject { }

    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty = BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 2);
        public int SpanCount { get => (int)GetValue(SpanCountProperty); set => SetValue(SpanCountProperty, value); }
    }

    public class ItemSelectionChangingEventArgs : CancelEventArgs
    {
        internal ItemSelectionChangingEventArgs(IList<object> added, IList<object> removed) { AddedItems = new ReadOnlyCollection<object>(added); RemovedItems = new ReadOnlyCollection<object>(removed); }
        public ReadOnlyCollection<object> AddedItems { get; }
        public ReadOnlyCollection<object> RemovedItems { get; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        internal ItemSelectionChangedEventArgs(IList<object> added, IList<object> removed) { AddedItems = new ReadOnlyCollection<object>(added); RemovedItems = new ReadOnlyCollection<object>(removed); }
        public ReadOnlyCollection<object> AddedItems { get; }
        public ReadOnlyCollection<object> RemovedItems { get; }
    }

    public class GroupExpandCollapseChangingEventArgs : CancelEventArgs
    {
        internal GroupExpandCollapseChangingEventArgs(GroupResult group) { Groups = new List<GroupResult> { group }; }
        public List<GroupResult> Groups { get; }
    }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(object), null, (l, o, n) => l.OnItemsSourceChanged(o, n));
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, (l, o, n) => l.Rebuild(true));
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, (l, o, n) => l.Rebuild(true));
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(SfDataSource), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).OnDataSourceChanged((SfDataSource)o, (SfDataSource)n), defaultValueCreator: b => ((SfListView)b).Attach(new SfDataSource()));
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), typeof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfListView)b).OnSelectedItemChanged(n), coerceValue: (b, v) => ((SfListView)b).CountSet(v));
        /// <summary>
        /// This and the properties through LayoutManager only hold their values: nothing here
        /// colours, sizes, pins headers or lays rows out in a grid from them, as SfListView does.
        /// </summary>
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = Create(nameof(AllowGroupExpandCollapse), typeof(bool), false);
        public static readonly BindableProperty IsStickyGroupHeaderProperty = Create(nameof(IsStickyGroupHeader), typeof(bool), false);
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), typeof(AutoFitMode), AutoFitMode.None);
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), typeof(double), 40d);
        public static readonly BindableProperty LayoutManagerProperty = Create(nameof(LayoutManager), typeof(LayoutBase), null);

        static BindableProperty Create(string name, Type type, object def, Action<SfListView, object, object> changed = null)
            => BindableProperty.Create(name, type, typeof(SfListView), def, propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfListView)b, o, n)));

        readonly List<View> _rows = new List<View>();
        readonly Dictionary<object, View> _views = new Dictionary<object, View>(new RefComparer());
        SfDataSource _attached;
        bool _syncingSelection;
        int _sets;
        object _lastSet;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public SfDataSource DataSource { get => (SfDataSource)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
        public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        public double ScrollOffset { get; private set; }

        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<GroupExpandCollapseChangingEventArgs> GroupExpanding;
        public event EventHandler<GroupExpandCollapseChangingEventArgs> GroupCollapsing;

        // The rows on screen: a header per group (its items and subgroups only while expanded), or the items.
        public IReadOnlyList<View> Rows { get { _ = DataSource; return _rows; } }
        public override IEnumerable<Element> LogicalChildren => Rows;

        public void ExpandGroup(GroupResult group) => SetExpand(group, true);
        public void CollapseGroup(GroupResult group) => SetExpand(group, false);
        public void ExpandAll() { foreach (var g in AllGroups()) g.IsExpand = true; Rebuild(false); }
        public void CollapseAll() { foreach (var g in AllGroups()) g.IsExpand = false; Rebuild(false); }
        /// <summary>
        /// Only records the offset; nothing scrolls and disableAnimation is ignored, whereas
        /// SfListView moves its view to that offset.
        /// </summary>
        public void ScrollTo(double offset, bool disableAnimation = false) => ScrollOffset = offset;

        // A finger on a group header: toggles it (when AllowGroupExpandCollapse), raising the cancellable events.
        public void TapGroupHeader(GroupResult group)
        {
            if (group == null || !AllowGroupExpandCollapse) return;
            var args = new GroupExpandCollapseChangingEventArgs(group);
            bool expand = !group.IsExpand;
            (expand ? GroupExpanding : GroupCollapsing)?.Invoke(this, args);
            if (!args.Cancel) SetExpand(group, expand);
        }

        // A finger on an item: selects it as SelectionMode says, raising SelectionChanging (cancellable) then SelectionChanged.
        public void TapItem(object item)
        {
            if (item == null) return;
            var added = new List<object>(); var removed = new List<object>();
            switch (SelectionMode)
            {
                case SelectionMode.None: return;
                case SelectionMode.Multiple:
                    (SelectedItems.Contains(item) ? removed : added).Add(item); break;
                default:
                    if (SelectedItems.Contains(item)) { if (SelectionMode == SelectionMode.SingleDeselect) removed.Add(item); else return; }
                    else { removed.AddRange(SelectedItems); added.Add(item); }
                    break;
            }
            var changing = new ItemSelectionChangingEventArgs(added, removed);
            int sets = _sets;
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel) return;
            _syncingSelection = true;
            foreach (var r in removed) SelectedItems.Remove(r);
            foreach (var a in added) SelectedItems.Add(a);
            SelectedItem = SelectedItems.LastOrDefault();
            if (sets != _sets)
            {
                // The handler set SelectedItem itself (e.g. cleared it after navigating): that comes last, as on a device.
                SelectedItem = _lastSet;
                SelectedItems.Clear();
                if (_lastSet != null) SelectedItems.Add(_lastSet);
            }
            _syncingSelection = false;
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(added, removed));
        }

        object CountSet(object v)
        {
            if (!_syncingSelection) { _sets++; _lastSet = v; }
            return v;
        }

        void OnSelectedItemChanged(object item)
        {
            if (_syncingSelection) return;
            SelectedItems.Clear();
            if (item != null) SelectedItems.Add(item);
        }

        void SetExpand(GroupResult group, bool expand)
        {
            if (group == null) return;
            group.IsExpand = expand;
            Rebuild(false);
        }

        IEnumerable<GroupResult> AllGroups()
        {
            var stack = new Stack<GroupResult>(_attached?.Groups ?? (IReadOnlyList<GroupResult>)new GroupResult[0]);
            while (stack.Count > 0) { var g = stack.Pop(); yield return g; foreach (var s in g.SubGroups) stack.Push(s); }
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnSourceCollectionChanged;
            DataSource?.SetSource(newValue as IEnumerable);
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => DataSource?.SetSource(ItemsSource as IEnumerable);

        SfDataSource Attach(SfDataSource ds)
        {
            if (_attached != null) _attached.Changed -= OnDataSourceRefreshed;
            _attached = ds;
            if (ds != null) { ds.Changed += OnDataSourceRefreshed; ds.SetSource(ItemsSource as IEnumerable); }
            return ds;
        }

        void OnDataSourceChanged(SfDataSource oldValue, SfDataSource newValue) { if (newValue != _attached) Attach(newValue); }
        void OnDataSourceRefreshed(object sender, EventArgs e) => Rebuild(false);

        /// <summary>
        /// Every visible row is built at once and kept in Rows, with none of the virtualization
        /// SfListView uses for off-screen rows. A view is reused only for the same item, matched by
        /// reference (by value for strings and value types). Views of items gone from the source
        /// are dropped.
        /// </summary>
        void Rebuild(bool templatesChanged)
        {
            if (templatesChanged) _views.Clear();
            var ds = _attached;
            var old = _rows.ToList();
            _rows.Clear();
            if (ds != null)
            {
                if (ds.GroupDescriptors.Count == 0) foreach (var item in ds.SourceCollection?.Cast<object>() ?? Enumerable.Empty<object>()) AddRow(item, ItemTemplate);
                else foreach (var g in ds.Groups) AddGroup(g);
            }
            foreach (var v in old.Except(_rows)) if (v.Parent == this) v.Parent = null;
            var live = new HashSet<object>((ds?.SourceCollection?.Cast<object>() ?? Enumerable.Empty<object>()).Concat(AllGroups()), new RefComparer());
            foreach (var k in _views.Keys.Where(k => !live.Contains(k)).ToList()) _views.Remove(k);
            OnPropertyChanged(nameof(Rows));
        }

        void AddGroup(GroupResult g)
        {
            AddRow(g, GroupHeaderTemplate);
            if (!g.IsExpand) return;
            if (g.IsBottomLevel) foreach (var item in g.Items) AddRow(item, ItemTemplate);
            else foreach (var s in g.SubGroups) AddGroup(s);
        }

        void AddRow(object context, DataTemplate template)
        {
            if (context == null) return;
            if (!_views.TryGetValue(context, out var view))
            {
                var content = template?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = context.ToString() };
                if (content is ViewCell cell) cell.View = null;
                _views[context] = view;
            }
            view.BindingContext = context;
            view.Parent = this;
            _rows.Add(view);
        }

        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y) || (x is ValueType || x is string) && object.Equals(x, y);
            public int GetHashCode(object o) => o is ValueType || o is string ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
        }
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    static class ListViewHelper { }
}
