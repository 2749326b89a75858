using System;
using System.Numerics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo.Sensors
{
    /// <summary>
    /// Listens to the accelerometer and broadcasts "ShakeGestureTriggered" with the last acceleration when the phone is shaken
    /// </summary>
    public class ShakeDetector
    {
        static ShakeDetector current;
        static Vector3 lastAcceleration;

        public ShakeDetector()
        {
        }

        public void Init()
        {
            current = this;
            Accelerometer.ReadingChanged += (sender, e) => lastAcceleration = e.Reading.Acceleration;
            Accelerometer.ShakeDetected += (sender, e) => MessagingCenter.Send(this, MessageNames.ShakeGestureTriggered, lastAcceleration);
            ToggleSensor();
        }

        /// <summary>
        /// Starts (when the user's shake setting allows it) or stops listening; persist saves the setting
        /// </summary>
        public static void ToggleSensor(bool enable = true, bool persist = false)
        {
            if (persist)
                Preferences.Set(PreferenceKeySettings.ShakeGesture.ToString(), enable, PreferenceKeyShareName.Settings.ToString());

            enable = enable && current != null && Preferences.Get(PreferenceKeySettings.ShakeGesture.ToString(), true, PreferenceKeyShareName.Settings.ToString());

            try
            {
                if (enable && !Accelerometer.IsMonitoring)
                    Accelerometer.Start(SensorSpeed.Game);
                else if (!enable && Accelerometer.IsMonitoring)
                    Accelerometer.Stop();
            }
            catch (FeatureNotSupportedException)
            {
                // no accelerometer on this device
            }
        }
    }
}
