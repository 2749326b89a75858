using MonkeyCache.SQLite;
using Newtonsoft.Json;
using ValsaNo.Models.BeerFilterDefinitions;
using ValsaNo.Themes;
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    /// <summary>
    /// Values follow declaration order, so inserting a member shifts the numbers of every later
    /// one.
    /// </summary>
    public enum MenuItemType
    {
        Home,
        Rewards,
        BeerProfile,
        Beer,
        Food,
        Cocktails,
        Locations,
        Events,
        GiftCards,
        Support,
        Login,
        ReferAFriend,
        Account,
        Challenge,
        MyZENVARIXAccount,
        Rating
    }

    public enum ModalItemType
    {
        Locations,
        Settings,
        Login,
        Profile, 
        BeerDetail,
        Dev,
        CheckIn // loyalty user in-store presence code
    }

    public enum ChallengeItemType
    {
        BEER, 
        FOOD,
        ALCOHOL,
        LOCATION,
        OTHER,
        BADGE,
        RWRD,
        INFO,
        Survey,
        TreasureHunt,
        ScavengerHunt,
        URL
    }

    public enum MarketingTileType
    {
        Challenge,
        ZENVARIXGivesBack,
        Rating,
        Delivery,
        Popup,
        Static,
        Other,
        Link,
        Ordering,
        DailyGiveaway,
        Leaderboard,
        EventCalendar
    }

    /// <summary>
    /// This tells us what URL is assigned as the loyalty Achievement Item
    /// </summary>
    public enum BadgeItemType
    {
        BEER,
        FOOD,
        KVBR,
        KVFD    // It's "KVFD", NOT KVDF
    }

    /// <summary>
    /// Tells us what button we get and what the button does when there is a Reward ID
    /// </summary>
    public enum ChallengeRewardType
    {
        Reward,
        Badge,
        Link,
        Other
    }

    /// <summary>
    /// Kept apart from the view models' PopupType, which adds ConfirmationDialog; Loading and
    /// Message have the same values in both.
    /// </summary>
    public enum PopupTypeNew
    {
        Loading, 
        Message
    }

    /// <summary>
    /// Shared contract for list items identified by an integer id.
    /// </summary>
    public interface ICollectionModel
    {
        int id { get; }
    }
}
