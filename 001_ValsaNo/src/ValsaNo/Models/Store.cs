/*
 * Models a store location with its contact, social, location and ordering details, plus read-only
 * strings built from those fields for display. GroupedStore collects stores under a group name for
 * grouped lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    public class Store : SelectableListItem, ICollectionModel
    {
        /// <summary>
        /// Starts at -1 until a real id is assigned; id returns this value.
        /// </summary>
        public int storeId { get; set; } = -1;
        public string storeName { get; set; }
        public string internalName { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string stateName { get; set; }
        public string zip { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string legalText { get; set; }
        public string facebookUrl { get; set; }
        public string facebookAccount { get; set; }
        public string twitterUrl { get; set; }
        public string twitterAccount { get; set; }
        public string instagramUrl { get; set; }
        public string instagramAccount { get; set; }
        public string flickrUrl { get; set; }
        public string flickrAccount { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public bool isOpen { get; set; }
        public bool displayPrices { get; set; }
        public string websiteUrl { get; set; }
        public string storeHoursText { get; set; }
        public string orderingUrl { get; set; }
        public bool hasLocation { get; set; }
        public bool displayComingSoon { get; set; }
        public string statusText { get; set; }
        public Dictionary<string, string> deliveryServices { get; set; }

        public string cityState { get { return city + ", " + state; } }
        public string shortAddressString { get { return address + " -- " + city; } }
        /// <summary>
        /// Puts the street address on the first line, then city, state and zip, with a comma and a
        /// space after the city.
        /// </summary>
        public string addressString { get { return address + "\n" + city + ", " + state + " " + zip; } }
        public double storeDistance { get; set; }
        /// <summary>
        /// Formats to one decimal place in the current culture: 3.14159 gives "3.1 mi".
        /// </summary>
        public string storeDistanceString { get { return string.Format("{0:0.0} mi", storeDistance); } }
        /// <summary>
        /// Compares against the app-wide current store id, so the result changes whenever that id
        /// changes.
        /// </summary>
        public bool isCurrentStore { get { return App.currentStoreId == id; } }
        /// <summary>
        /// A null dictionary gives a null count, and a null compared with 0 is false.
        /// </summary>
        public bool hasDelivery { get { return deliveryServices?.Count > 0; } }
        public bool hasWebOrdering { get { return string.IsNullOrWhiteSpace(orderingUrl) == false; } }
        /// <summary>
        /// Either any delivery service or a non-blank ordering URL counts.
        /// </summary>
        public bool hasOrdering { get { return hasDelivery || hasWebOrdering; } }

        public int id => storeId;

        public override string ToString()
        {
            // Joins name, address, state name and a "Coming Soon" marker into one string, leaving
            // a trailing space when that marker is off.
            return storeName + " " + addressString + " " + stateName + " " + (displayComingSoon ? "Coming Soon" : "" );
        }
    }

    /// <summary>
    /// The base constructor fills the collection from the given stores; groupName and shortName are
    /// set separately.
    /// </summary>
    public class GroupedStore : ObservableCollection<Store>
    {
        public string groupName { get; set; }
        public string shortName { get; set; }

        public GroupedStore(IEnumerable<Store> collection) : base(collection)
        {
        }
    }
}
