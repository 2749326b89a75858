/*
 * Base for list rows that highlight when selected. IsSelected raises change notices for itself and
 * for the derived BgColor and TextColor, which look up theme colors by resource key through
 * ResourceColor. Subclasses use SetProperty and OnPropertyChanged for their own bindable
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    /// <summary>
    /// A list row that can be highlighted: its colors come from the app's theme resources, by reference name
    /// </summary>
    public class SelectableListItem : INotifyPropertyChanged
    {
        bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Resource key of the background color when the item is not selected (transparent when unset)
        /// </summary>
        public string defaultBgColorRef { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // BgColor and TextColor have no setters, so bindings refresh them only through
                // these extra notices. They are raised only when the selection actually changed.
                if (SetProperty(ref isSelected, value))
                {
                    OnPropertyChanged(nameof(BgColor));
                    OnPropertyChanged(nameof(TextColor));
                }
            }
        }

        /// <summary>
        /// Selected rows use the BgOverlay2 resource. Unselected rows use defaultBgColorRef, and an
        /// unset key gives Transparent.
        /// </summary>
        public Color BgColor => IsSelected ? ResourceColor("BgOverlay2", Color.Default) : ResourceColor(defaultBgColorRef, Color.Transparent);

        public Color TextColor => ResourceColor(IsSelected ? "Accent" : "Fg", Color.Default);

        public static Color ResourceColor(string key, Color fallback)
        {
            // With no key or no running application, the fallback is used. A missing key, or a
            // resource that is not a Color, throws and is caught below, which also gives the
            // fallback.
            if (string.IsNullOrEmpty(key) || Application.Current == null) return fallback;
            try
            {
                return (Color)Application.Current.Resources[key];
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            // Returns false and raises nothing when the value is unchanged; IsSelected relies on
            // this to skip its dependent notices.
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;
            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
