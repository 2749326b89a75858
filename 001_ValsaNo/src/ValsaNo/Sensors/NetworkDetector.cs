/*
 * Forwards connectivity changes to MessagingCenter as a NetworkChanged message carrying whether
 * internet access is available. Init must run first, because it records the instance used as the
 * message sender and then subscribes.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo.Sensors
{
    /// <summary>
    /// Broadcasts "NetworkChanged" with whether the internet can be reached, each time connectivity changes
    /// </summary>
    public class NetworkDetector
    {
        static NetworkDetector current;
        static bool listening;

        public NetworkDetector()
        {
        }

        public void Init()
        {
            current = this;
            ToggleSensor();
        }

        public static void ToggleSensor(bool enable = true)
        {
            // Does nothing before Init or when already in the requested state, so the handler is
            // never attached twice or removed when absent.
            if (current == null || enable == listening) return;

            if (enable)
                Connectivity.ConnectivityChanged += connectivityChanged;
            else
                Connectivity.ConnectivityChanged -= connectivityChanged;
            listening = enable;
        }

        static void connectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            MessagingCenter.Send(current, MessageNames.NetworkChanged, e.NetworkAccess == NetworkAccess.Internet);
        }
    }
}
