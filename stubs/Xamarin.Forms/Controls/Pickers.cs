// Stand-in for Xamarin.Forms: Picker and DatePicker (what a finger picks is set through SelectedIndex/SelectedItem or Date).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = Bp.Create<Picker, string>(nameof(Title));
        public static readonly BindableProperty ItemsSourceProperty = Bp.Create<Picker, IList>(nameof(ItemsSource), changed: (p, o, n) => p.Reload());
        public static readonly BindableProperty SelectedIndexProperty = Bp.Create<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay, (p, o, n) =>
        {
            p.SelectedItem = p.ItemAt((int)n);
            p.SelectedIndexChanged?.Invoke(p, EventArgs.Empty);
        }, (b, v) => Math.Min(Math.Max(-1, (int)v), ((Picker)b).Items.Count - 1));
        public static readonly BindableProperty SelectedItemProperty = Bp.Create<Picker, object>(nameof(SelectedItem), null, BindingMode.TwoWay,
            (p, o, n) => p.SelectedIndex = p.IndexOf(n));

        public Picker()
        {
            ((ObservableCollection<string>)Items).CollectionChanged += (s, e) =>
            {
                if (ItemsSource == null) SelectedIndex = Math.Min(SelectedIndex, Items.Count - 1);
            };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        /// <summary>
        /// Items is a plain collection here that Reload clears and refills, so it can be edited by
        /// hand while ItemsSource is set; Xamarin.Forms throws InvalidOperationException in that
        /// case.
        /// </summary>
        public IList<string> Items { get; } = new ObservableCollection<string>();
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public event EventHandler SelectedIndexChanged;

        object ItemAt(int i) => i < 0 ? null : ItemsSource != null ? (i < ItemsSource.Count ? ItemsSource[i] : null) : (i < Items.Count ? Items[i] : null);
        int IndexOf(object item) => item == null ? -1 : ItemsSource != null ? ItemsSource.IndexOf(item) : Items.IndexOf(item as string);

        void Reload()
        {
            Items.Clear();
            foreach (var i in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()) Items.Add(i?.ToString());
            SelectedIndex = IndexOf(SelectedItem);
        }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// The coercion here only drops the time of day; Xamarin.Forms also keeps Date between
        /// MinimumDate and MaximumDate, and this stub has neither property.
        /// </summary>
        public static readonly BindableProperty DateProperty = Bp.Create<DatePicker, DateTime>(nameof(Date), DateTime.Today, BindingMode.TwoWay,
            (d, o, n) => d.DateSelected?.Invoke(d, new DateChangedEventArgs((DateTime)o, (DateTime)n)), (b, v) => ((DateTime)v).Date);
        public static readonly BindableProperty FormatProperty = Bp.Create<DatePicker, string>(nameof(Format), "d");

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }
}
