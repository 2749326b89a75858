/*
 * Loads loyalty transactions through the base collection view model and groups them by calendar
 * day for a grouped list, newest day first. Each group is a GroupedLoyaltyTransactions that holds
 * that day's transactions and exposes the day plus a formatted heading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Services;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class LoyaltyHistoryViewModel: BaseCollectionViewModel<LoyaltyTransaction, GroupedLoyaltyTransactions>
    {
        public LoyaltyHistoryViewModel(): base()
        {
            noItemsString = "No loyalty transactions found for your account.";
            noNetworkString = "A network connection is required to load the history of loyalty transactions on your account";
            noMatchString = "No loyalty transactions found for your account.";
            itemsCountString = "";
            refreshDeniedString = "You cannot pull an updated list of transactions without an internet connection";
        }

        protected override async Task<IEnumerable<LoyaltyTransaction>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {
            return await loyaltyService.GetTransactionsAsync(forceRefresh);
        }

        protected override void buildDisplayList(IEnumerable<LoyaltyTransaction> history)
        {
            // Each distinct date, with the time dropped, becomes one group holding that date's
            // transactions. For example, three transactions on two days give groups of 2 and 1,
            // with the later day first. Order within a group follows the input.
            List<GroupedLoyaltyTransactions> groupedHistory = history.Select(t => t.transactionDate.Date).Distinct().Select(t => new GroupedLoyaltyTransactions(history.Where(lt => lt.transactionDate.Date == t.Date)) { date = t}).OrderByDescending(t => t.date).ToList();
            // displayCollection is replaced on the main thread, but the count and empty-state
            // notifications below are raised at once on the calling thread.
            Device.BeginInvokeOnMainThread(() => 
            {
                displayCollection = new ObservableCollection<GroupedLoyaltyTransactions>(groupedHistory);

                OnPropertyChanged("displayCollection");
            });
            OnPropertyChanged("displayCount");
            OnPropertyChanged("listEmpty");
            OnPropertyChanged("NoResultsLanguage");
        }
    }

    public class GroupedLoyaltyTransactions : ObservableCollection<LoyaltyTransaction>
    {
        public GroupedLoyaltyTransactions(IEnumerable<LoyaltyTransaction> collection) : base(collection)
        {
        }

        public DateTime date { get; set; }
        public DateTime transactionDate => date;
        /// <summary>
        /// Uses the full weekday, full month name, unpadded day and four-digit year, in the current
        /// culture.
        /// </summary>
        public string dateString => date.ToString("dddd, MMMM d, yyyy");
    }
}
