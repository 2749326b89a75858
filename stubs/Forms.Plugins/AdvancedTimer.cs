// Stand-in for AdvancedTimer.Forms.Plugin: IAdvancedTimer and a real timer (System.Timers) registered for
// Xamarin.Forms' DependencyService.
using System;
using AdvancedTimer.Forms.Plugin.Abstractions;

[assembly: Xamarin.Forms.Dependency(typeof(AdvancedTimer.Forms.Plugin.AdvancedTimerImplementation))]

namespace AdvancedTimer.Forms.Plugin.Abstractions
{
    public interface IAdvancedTimer
    {
        void InitTimer(int interval, EventHandler e, bool autoReset);
        void StartTimer();
        void StopTimer();
        bool IsTimerEnabled { get; }
        int Interval { get; set; }
    }
}

namespace AdvancedTimer.Forms.Plugin
{
    public class AdvancedTimerImplementation : IAdvancedTimer
    {
        readonly System.Timers.Timer _timer = new System.Timers.Timer { AutoReset = false };
        EventHandler _handler;

        public AdvancedTimerImplementation() { _timer.Elapsed += (s, e) => _handler?.Invoke(this, EventArgs.Empty); }

        public void InitTimer(int interval, EventHandler e, bool autoReset)
        {
            Interval = interval;
            _handler = e;
            _timer.AutoReset = autoReset;
        }

        public void StartTimer() => _timer.Start();
        public void StopTimer() => _timer.Stop();
        public bool IsTimerEnabled => _timer.Enabled;
        public int Interval { get => (int)_timer.Interval; set => _timer.Interval = Math.Max(1, value); }
    }
}
