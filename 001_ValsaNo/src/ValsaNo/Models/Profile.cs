/*
 * Shapes of member data. Profile is what a member edits, RegistrationProfile is what a new member
 * sends, and LoyaltyProfile extends Profile with the card, tokens, stores and badges the server
 * reports.
 */
using System;
using System.Collections.Generic;

namespace ValsaNo.Models
{
    /// <summary>
    /// Editable member details (PUT /Loyalty/Profile)
    /// </summary>
    public class Profile
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string stateProvince { get; set; }
        public string postalCode { get; set; }
        public string emailAddress { get; set; }
        public string phoneNumber { get; set; }
        /// <summary>
        /// Not nullable here, so a saved profile always carries a home store id, 0 when none is
        /// set.
        /// </summary>
        public int homeStoreId { get; set; }
        public string password { get; set; }
        public DateTime? birthday { get; set; }
    }

    /// <summary>
    /// New member sign up (POST /LoyaltyAuth/Register); the home store is optional
    /// </summary>
    public class RegistrationProfile
    {
        public string cardNumber { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string emailAddress { get; set; }
        public string phoneNumber { get; set; }
        public int? homeStoreId { get; set; }
        public string password { get; set; }
        public string referalCode { get; set; }
        public DateTime? birthday { get; set; }
    }

    /// <summary>
    /// Member profile with loyalty standing (GET /Loyalty/Profile)
    /// </summary>
    public class LoyaltyProfile : Profile
    {
        public string fullName { get; set; }
        public string cardNumber { get; set; }
        public string cardFormatted { get; set; }
        public int tokens { get; set; }
        public string homeStoreName { get; set; }
        /// <summary>
        /// Defaults to "0" so readers get a value when the server omits the field.
        /// </summary>
        public string zenvarixBeers { get; set; } = "0";   // "count|..."
        /// <summary>
        /// Not nullable, so an absent anniversary reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime anniversary { get; set; }
        /// <summary>
        /// Starts as an empty list, like badges below, so code can enumerate it when the server
        /// sends no such field.
        /// </summary>
        public List<LoyaltyVisitedStore> visitedStores { get; set; } = new List<LoyaltyVisitedStore>();
        public List<LoyaltyMemberBadge> badges { get; set; } = new List<LoyaltyMemberBadge>();
    }

    public class LoyaltyVisitedStore
    {
        public int storeId { get; set; }
        public string storeName { get; set; }
    }
}
