/*
 * Gives every view model here change notification, shared busy, initialized, network-error and
 * title state, service lookups and popup helpers. Each property setter goes through SetProperty,
 * which raises PropertyChanged only when the value really changes. All the popup overloads build a
 * PopupConfig and pass it to one DisplayPopup, which pushes the page onto the popup stack and can
 * schedule its dismissal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using ValsaNo.Models;
using ValsaNo.Services;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy;
        bool isInitialized;
        bool networkError;
        string title = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each access asks DependencyService for the registered instance and builds a new one when
        /// none is registered, so an unregistered service is not shared between calls.
        /// </summary>
        public StoreService storeService => DependencyService.Get<StoreService>() ?? new StoreService();
        public LoyaltyService loyaltyService => DependencyService.Get<LoyaltyService>() ?? new LoyaltyService();
        public LoyaltyMetadataService loyaltyMetadataService => DependencyService.Get<LoyaltyMetadataService>() ?? new LoyaltyMetadataService();

        /// <summary>
        /// Run by the view model when its data has been rebuilt, for the page to refresh what bindings don't cover
        /// </summary>
        public Command viewUpdatedCommand { get; set; }

        public bool IsBusy { get { return isBusy; } set { SetProperty(ref isBusy, value); } }
        public bool IsInitialized { get { return isInitialized; } set { SetProperty(ref isInitialized, value); } }
        public bool NetworkError { get { return networkError; } set { SetProperty(ref networkError, value); } }
        public string Title { get { return title; } set { SetProperty(ref title, value); } }

        /// <summary>
        /// Pushes the popup and returns it once it is shown, so the caller can dismiss it later, as
        /// the loading-overlay callers do.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(PopupConfig config)
        {
            var popupPage = new PopupPage(config);
            await PopupNavigation.Instance.PushAsync(popupPage, config.animated);

            // When autoDismissTime is set in milliseconds (e.g. 3000), a detached delay closes the
            // popup on the main thread without blocking the caller, which gets the page back right
            // after the push.
            if (config.autoDismissTime != null)
                _ = Task.Delay((int)config.autoDismissTime).ContinueWith(t => Device.BeginInvokeOnMainThread(() => popupPage.DismissPopup()));
            return popupPage;
        }

        public Task<PopupPage> DisplayPopup(string message, Action dismissCallback = null)
        {
            return DisplayPopup(new PopupConfig(PopupType.Message, message: message, dismissed: dismissCallback));
        }

        public Task<PopupPage> DisplayPopup(string message, string buttonText)
        {
            return DisplayPopup(new PopupConfig(PopupType.Message, message: message, buttonText: buttonText));
        }

        public Task<PopupPage> DisplayLoading(string message, bool animate = true)
        {
            return DisplayPopup(new PopupConfig(PopupType.Loading, message: message, animate: animate));
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one under the
        /// type's default equality. Otherwise it stores the value, runs onChanged, then notifies
        /// under the caller's property name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
