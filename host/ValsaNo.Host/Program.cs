// The platform's part of ValsaNo, as the Android activity is on a phone: it starts Forms and the app,
// and prints the page on screen after each step. Lines on standard input act as a finger would:
//   menu | tap <text> | hold <text> | type <placeholder or n>=<text> | back | rotate landscape|portrait | shake | sleep | resume | dump | quit
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading;
using Rg.Plugins.Popup.Services;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo.Host
{
    public static class HostStart
    {
        public static App Start()
        {
            // A phone always has a region; a machine with none (the invariant culture) gets the chain's, en-US.
            if (CultureInfo.CurrentCulture.Name == "") CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Forms.Init();
            var app = new App();
            app.SendStart();
            DeviceDisplay.MainDisplayInfoChanged -= Turned;
            DeviceDisplay.MainDisplayInfoChanged += Turned;
            held = DeviceDisplay.MainDisplayInfo.Orientation;
            locked = DisplayOrientation.Unknown;
            // as the Android activity does: the login page locks the screen to portrait while it is up
            MessagingCenter.Subscribe<LoginPage, DisplayOrientation>(app, MessageNames.SetScreenOrientation, (page, orientation) =>
            {
                locked = orientation;
                Show();
            });
            return app;
        }

        // How the phone is held, and the orientation the app locked the screen to (Unknown: none).
        static DisplayOrientation held, locked;

        // The phone is turned: the screen follows unless the app locked it.
        public static void Rotate(DisplayOrientation orientation)
        {
            held = orientation;
            Show();
        }

        static void Show()
        {
            DisplayOrientation shown = locked == DisplayOrientation.Unknown ? held : locked;
            if (DeviceDisplay.MainDisplayInfo.Orientation != shown) DeviceDisplay.SetOrientation(shown);
        }

        // The screen turned: the main page, each page it shows, and every modal and popup page are laid out at the turned size.
        static void Turned(object sender, DisplayInfoChangedEventArgs e)
        {
            bool landscape = e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            var size = new Rectangle(0, 0, landscape ? Page.ScreenHeight : Page.ScreenWidth, landscape ? Page.ScreenWidth : Page.ScreenHeight);
            Page main = Application.Current.MainPage;
            foreach (Page page in new[] { main }.Concat(main.Navigation.ModalStack).Concat(PopupNavigation.Instance.PopupStack)) LayOut(page, size);
        }

        static void LayOut(Page page, Rectangle size)
        {
            page.Layout(size);
            foreach (Page shown in page.ShownChildren) LayOut(shown, size);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            App app = HostStart.Start();
            Settle();
            Console.WriteLine(Screen.Dump());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] parts = line.Trim().Split(new[] { ' ' }, 2);
                string arg = parts.Length > 1 ? parts[1] : "";
                switch (parts[0])
                {
                    case "tap": if (!Screen.Tap(arg)) Console.WriteLine($"nothing shows '{arg}'"); break;
                    case "hold": if (!Screen.Hold(arg, 4000)) Console.WriteLine($"no button shows '{arg}'"); break;
                    case "type":
                        string[] kv = arg.Split(new[] { '=' }, 2);
                        if (!Screen.Type(kv[0], kv.Length > 1 ? kv[1] : "")) Console.WriteLine($"no entry '{kv[0]}'");
                        break;
                    case "menu": ((MasterDetailPage)app.MainPage).IsPresented = true; break;
                    case "back": Back(); break;
                    case "rotate": HostStart.Rotate(arg == "landscape" ? DisplayOrientation.Landscape : DisplayOrientation.Portrait); break;
                    case "shake": Accelerometer.Raise(new Vector3(3, 3, 3)); break;
                    case "sleep": app.SendSleep(); break;
                    case "resume": app.SendResume(); break;
                    case "dump": break;
                    default: Console.WriteLine("menu | tap <text> | hold <text> | type <placeholder or n>=<text> | back | rotate landscape|portrait | shake | sleep | resume | dump | quit"); continue;
                }
                Settle();
                Console.WriteLine(Screen.Dump());
            }
        }

        // The back button: the top popup handles it or is closed, else the top modal, else the top page of the navigation stack.
        public static void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Any()) { if (!PopupNavigation.Instance.PopupStack.Last().SendBackButtonPressed()) PopupNavigation.Instance.PopAsync(); }
            else if (Application.Current.MainPage.Navigation.ModalStack.Any()) Application.Current.MainPage.Navigation.PopModalAsync();
            else if (Screen.Current.Navigation.NavigationStack.Count > 1) Screen.Current.Navigation.PopAsync();
        }

        // Lets the app's background loads finish before the screen is printed.
        static void Settle() => Thread.Sleep(1500);
    }
}
