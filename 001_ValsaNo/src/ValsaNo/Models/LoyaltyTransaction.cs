/*
 * One entry of a member's loyalty history, exposing transactionId as its id for ICollectionModel.
 */
using System;

namespace ValsaNo.Models
{
    public class LoyaltyTransaction : ICollectionModel
    {
        public int transactionId { get; set; }
        public DateTime transactionDate { get; set; }
        public string transactionName { get; set; }
        public string transactionDetails { get; set; }
        public string icon { get; set; }

        public int id => transactionId;
    }
}
