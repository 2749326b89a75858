using System.Threading.Tasks;
using ValsaNo.Models;

namespace ValsaNo.ViewModels
{
    public class LocationDetailViewModel : BaseViewModel
    {
        private Store store;

        public Store Store
        {
            get { return store; }
            set { SetProperty(ref store, value); }
        }

        /// <summary>
        /// Title is null when store is null. IsInitialized is set at once because the store is
        /// passed in and nothing needs loading.
        /// </summary>
        public LocationDetailViewModel(Store store)
        {
            Store = store;
            Title = store?.storeName;
            IsInitialized = true;
        }

        /// <summary>
        /// Makes this store the app's current store
        /// </summary>
        public void SetCurrentStore()
        {
            App.SetCurrentStore(Store);
            // Change is raised for Store even though the instance is the same, so bindings on it
            // re-evaluate.
            OnPropertyChanged(nameof(Store));
        }

        /// <summary>
        /// Gets the member's single sign-on ordering link for this store (GET /Loyalty/OrderLink/{storeId}/olo)
        /// </summary>
        public Task<OrderLink> GetOloOrderingUrl()
        {
            // Store must not be null here, because storeId is read without a check.
            return loyaltyService.GetOLOrOrderingUrlAsync(Store.storeId);
        }
    }
}
