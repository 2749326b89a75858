// Stand-in for Xamarin.Essentials: handing work to other apps (browser, launcher, e-mail, maps) and the clipboard.
// Each writes what it was asked to the console and keeps the last request for the host or a test to read.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static string LastUri { get; private set; }
        public static BrowserLaunchMode LastLaunchMode { get; private set; }

        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri)) throw new ArgumentNullException(nameof(uri));
            LastUri = uri;
            LastLaunchMode = launchMode;
            Console.WriteLine($"[Browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static string LastUri { get; private set; }

        // The phone has a dialer and a mail app.
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(!string.IsNullOrWhiteSpace(uri));

        public static Task OpenAsync(string uri)
        {
            LastUri = uri;
            Console.WriteLine($"[Launcher] {uri}");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static EmailMessage LastMessage { get; private set; }

        public static Task ComposeAsync(EmailMessage message)
        {
            LastMessage = message;
            Console.WriteLine($"[Email] to {string.Join(", ", message?.To ?? new List<string>())}");
            return Task.CompletedTask;
        }
    }

    public enum NavigationMode { None, Default, Bicycling, Driving, Transit, Walking }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Location LastLocation { get; private set; }
        public static MapLaunchOptions LastOptions { get; private set; }

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            LastLocation = location;
            LastOptions = options;
            Console.WriteLine(FormattableString.Invariant($"[Map] {options?.Name} at {location.Latitude},{location.Longitude} ({options?.NavigationMode})"));
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        static string text;

        public static Task SetTextAsync(string text)
        {
            // The text is kept in this process only, where Xamarin.Essentials uses the system
            // clipboard that other apps share.
            Clipboard.text = text;
            Console.WriteLine($"[Clipboard] {text}");
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }
}
