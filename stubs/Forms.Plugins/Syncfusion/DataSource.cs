// Stand-in for Syncfusion.DataSource.Portable: DataSource with GroupDescriptors that groups a source collection
// (nested by descriptor order, group keys ascending), and GroupResult (Syncfusion.DataSource.Extensions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Syncfusion.DataSource.Extensions;

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }

        internal object KeyOf(object item)
        {
            object v = item;
            foreach (var part in (PropertyName ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                v = v?.GetType().GetProperty(part)?.GetValue(v) ?? v?.GetType().GetField(part)?.GetValue(v);
            return v;
        }
    }

    public class DataSource
    {
        IEnumerable _source;
        readonly List<GroupResult> _groups = new List<GroupResult>();

        public DataSource() { GroupDescriptors.CollectionChanged += (s, e) => Refresh(); }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
        public IEnumerable SourceCollection => _source;
        public IReadOnlyList<GroupResult> Groups => _groups;

        internal event EventHandler Changed;

        internal void SetSource(IEnumerable source) { _source = source; Refresh(); }

        public void Refresh()
        {
            var items = _source?.Cast<object>().ToList() ?? new List<object>();
            var expanded = new Dictionary<string, bool>();
            void Remember(IEnumerable<GroupResult> gs, string path) { foreach (var g in gs) { expanded[path + "/" + g.Key] = g.IsExpand; Remember(g.SubGroups, path + "/" + g.Key); } }
            Remember(_groups, "");
            _groups.Clear();
            _groups.AddRange(Group(items, 0, "", expanded));
            Changed?.Invoke(this, EventArgs.Empty);
        }

        // Groups keep their expanded state across refreshes (matched by their key path); new ones start expanded.
        List<GroupResult> Group(List<object> items, int level, string path, Dictionary<string, bool> expanded)
        {
            if (level >= GroupDescriptors.Count) return new List<GroupResult>();
            var d = GroupDescriptors[level];
            return items.GroupBy(d.KeyOf)
                .OrderBy(g => g.Key, Comparer<object>.Create(CompareKeys))
                .Select(g => new GroupResult(g.Key, level + 1, g.ToList(), Group(g.ToList(), level + 1, path + "/" + g.Key, expanded))
                    { IsExpand = !expanded.TryGetValue(path + "/" + g.Key, out var e) || e })
                .ToList();
        }

        static int CompareKeys(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    public class GroupResult : INotifyPropertyChanged
    {
        bool _isExpand = true;

        internal GroupResult(object key, int level, IList<object> items, IList<GroupResult> subGroups)
        {
            Key = key; Level = level; Items = items; SubGroups = subGroups;
        }

        public object Key { get; }
        public int Level { get; }
        public IList<object> Items { get; }
        public IList<GroupResult> SubGroups { get; }
        public int Count => Items.Count;
        public bool IsBottomLevel => SubGroups.Count == 0;
        public bool IsExpand { get => _isExpand; internal set { if (_isExpand != value) { _isExpand = value; OnPropertyChanged(); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        public override string ToString() => Key?.ToString() ?? "";
    }
}
