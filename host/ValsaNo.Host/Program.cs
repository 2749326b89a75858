// The platform's part of ValsaNo, as the Android activity is on a phone: it starts Forms and the app,
// and prints the page on screen after each step. Lines on standard input act as a finger would:
//   menu | tap <text> | hold <text> | type <placeholder or n>=<text> | back | rotate landscape|portrait | shake | sleep | resume | dump | quit
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading;
using Rg.Plugins.Popup.Services;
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
            return app;
        }

        // The phone was turned: the page on screen is laid out again at the turned size.
        static void Turned(object sender, DisplayInfoChangedEventArgs e)
        {
            Page page = Screen.Current;
            double longSide = Math.Max(page.Width, page.Height), shortSide = Math.Min(page.Width, page.Height);
            bool landscape = e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            page.Layout(new Rectangle(0, 0, landscape ? longSide : shortSide, landscape ? shortSide : longSide));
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
                    case "rotate": DeviceDisplay.SetOrientation(arg == "landscape" ? DisplayOrientation.Landscape : DisplayOrientation.Portrait); break;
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
