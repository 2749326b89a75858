// Stand-in for Xamarin.Forms.GoogleMaps (+ .Bindings): a Map view that keeps its pins, camera and style, and raises
// pin / info-window events when SendPinClicked / SendInfoWindowClicked do what a finger on the map does.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => $"{Latitude}, {Longitude}";
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom, double bearing = 0, double tilt = 0) { Target = target; Zoom = zoom; Bearing = bearing; Tilt = tilt; }
        public Position Target { get; }
        public double Zoom { get; }
        public double Bearing { get; }
        public double Tilt { get; }
    }

    public sealed class CameraUpdate
    {
        internal CameraUpdate(CameraPosition position) { CameraPosition = position; }
        public CameraPosition CameraPosition { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(cameraPosition);
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string bundleName) { BundleName = bundleName; }
        public string BundleName { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName) => new BitmapDescriptor(bundleName);
    }

    public sealed class MapStyle
    {
        MapStyle(string json) { JsonStyle = json; }
        public string JsonStyle { get; }
        public static MapStyle FromJson(string json) => new MapStyle(json);
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin : BindableObject
    {
        /// <summary>
        /// Type, Label, Address, Position, Icon and Tag are plain properties in this stub, so
        /// setting them raises no PropertyChanged and they cannot be targets of a binding. In the
        /// library they are bindable properties.
        /// </summary>
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public object Tag { get; set; }
        public override string ToString() => $"{Label} ({Address}) @ {Position}";
    }

    public class PinClickedEventArgs : EventArgs
    {
        internal PinClickedEventArgs(Pin pin) { Pin = pin; }
        public Pin Pin { get; }
        public bool Handled { get; set; }
    }

    public class InfoWindowClickedEventArgs : EventArgs
    {
        internal InfoWindowClickedEventArgs(Pin pin) { Pin = pin; }
        public Pin Pin { get; }
    }

    public class SelectedPinChangedEventArgs : EventArgs
    {
        internal SelectedPinChangedEventArgs(Pin pin) { SelectedPin = pin; }
        public Pin SelectedPin { get; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MyLocationEnabledProperty = BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty MapStyleProperty = BindableProperty.Create(nameof(MapStyle), typeof(MapStyle), typeof(Map), null);
        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(Map), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Map)b).SelectedPinChanged?.Invoke(b, new SelectedPinChangedEventArgs((Pin)n)));

        public Map()
        {
            Pins.CollectionChanged += (s, e) => { if (SelectedPin != null && !Pins.Contains(SelectedPin)) SelectedPin = null; };
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public bool MyLocationEnabled { get => (bool)GetValue(MyLocationEnabledProperty); set => SetValue(MyLocationEnabledProperty, value); }
        public MapStyle MapStyle { get => (MapStyle)GetValue(MapStyleProperty); set => SetValue(MapStyleProperty, value); }
        public Pin SelectedPin { get => (Pin)GetValue(SelectedPinProperty); set => SetValue(SelectedPinProperty, value); }
        public CameraUpdate InitialCameraUpdate { get; set; }

        public event EventHandler<PinClickedEventArgs> PinClicked;
        public event EventHandler<SelectedPinChangedEventArgs> SelectedPinChanged;
        public event EventHandler<InfoWindowClickedEventArgs> InfoWindowClicked;

        // A finger on a pin: PinClicked, then (unless handled) the pin becomes selected and shows its info window.
        public bool SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            if (!args.Handled) SelectedPin = pin;
            return args.Handled;
        }

        // A finger on a pin's info window.
        public void SendInfoWindowClicked(Pin pin) => InfoWindowClicked?.Invoke(this, new InfoWindowClickedEventArgs(pin));
    }
}

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    // Keeps Map.Pins equal to the bound collection of pins (the behavior takes the map's BindingContext).
    public class BindingPinsBehavior : Behavior<Map>
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(ObservableCollection<Pin>), typeof(BindingPinsBehavior), null,
            propertyChanged: (b, o, n) => ((BindingPinsBehavior)b).Track((ObservableCollection<Pin>)o, (ObservableCollection<Pin>)n));

        Map _map;

        public ObservableCollection<Pin> Value { get => (ObservableCollection<Pin>)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            _map = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += Map_BindingContextChanged;
            Sync();
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            bindable.BindingContextChanged -= Map_BindingContextChanged;
            _map = null;
            base.OnDetachingFrom(bindable);
        }

        void Map_BindingContextChanged(object sender, EventArgs e) => BindingContext = _map?.BindingContext;

        void Track(ObservableCollection<Pin> old, ObservableCollection<Pin> now)
        {
            if (old != null) old.CollectionChanged -= Value_CollectionChanged;
            if (now != null) now.CollectionChanged += Value_CollectionChanged;
            Sync();
        }

        void Value_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Sync();

        void Sync()
        {
            if (_map == null) return;
            _map.Pins.Clear();
            foreach (var pin in Value ?? new ObservableCollection<Pin>()) _map.Pins.Add(pin);
        }
    }
}
