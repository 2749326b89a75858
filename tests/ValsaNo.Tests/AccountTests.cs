using System;
using System.Net.Http;
using System.Threading.Tasks;
using ValsaNo.Host;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class AccountTests : AppHarness
    {
        // Opens the side menu (without tapping an item) and waits for the text.
        async Task<string> MenuShows(string text)
        {
            ((MasterDetailPage)App.MainPage).IsPresented = true;
            // Unlike Menu it taps no item, so it can read what the menu itself shows, such as the
            // signed-in member's name or Sign In / Register.
            return await Shows(text);
        }

        // Fills the registration form with a valid member and picks the home store through the store picker.
        async Task FillRegistration(string first, string last, string email, string store)
        {
            // Entries are found by their placeholder text; the phone number and passwords below
            // are fixed values that pass the form's checks, which reject 555123 and "short".
            Screen.Type("First", first);
            Screen.Type("Last", last);
            Screen.Type("Email", email);
            Screen.Type("Phone", "5551234567");
            Screen.Type("Password", "Password1");
            Screen.Type("Confirm", "Password1");
            // Tapping the field opens the store picker; waiting for the store's name inside the
            // Home Store field proves the pick reached the form before the caller registers.
            await Tap("Home Store", "SELECT AS HOME STORE");
            await Tap(store, $"<Home Store: {store}>");
        }

        // A fresh Cellar API stand-in whose access tokens live the given seconds (the app renews 180 s early).
        async Task RestartServer(string tokenSeconds = null)
        {
            // The old server is disposed first, since the new one listens on the same EndPoint.
            await Server.DisposeAsync();
            // The variable is set only while Start runs and is cleared right after, so the server
            // the harness starts for the next test does not see it; with a null tokenSeconds it
            // stays unset here too.
            Environment.SetEnvironmentVariable("CELLAR_TOKEN_SECONDS", tokenSeconds);
            Server = CellarServer.Start(EndPoint);
            Environment.SetEnvironmentVariable("CELLAR_TOKEN_SECONDS", null);
        }

        // A tapped popup button ends its press animation 150 ms later, reading the theme: let it finish before the next app starts.
        public override async Task DisposeAsync()
        {
            // Together with the harness's own 500 ms wait, this gives the 150 ms animation a wide
            // margin.
            await Task.Delay(300);
            await base.DisposeAsync();
        }

        [Fact]
        public async Task SignInFromTheMenuShowsTheMemberInTheMenu()
        {
            await Menu("Sign In", "Enter Email Address");
            // LogIn returns the settled screen after the name shows, so the card number is read
            // from the same menu.
            string menu = await LogIn("jane@zenvarix.example", "Hoppy2024!", "Jane Porter");
            Assert.Contains("60000 1234 50001", menu);
        }

        [Fact]
        public async Task TheTokenIsRenewedAndSignOutClearsIt()
        {
            // With 182 s tokens and renewal 180 s early, the first renewal falls due about 2 s
            // after sign-in, well within Until's 15 s.
            await RestartServer("182");
            await SignIn();
            string first = UserAuthority.Current.Token.accessToken;
            // The ?. keeps a poll from throwing while no token is held; the wait ends once a
            // different access token is in place.
            await Until(() => UserAuthority.Current.Token?.accessToken != first);
            Assert.True(UserAuthority.Current.IsLoggedIn);

            await Menu("Settings", "SIGN OUT");
            await Tap("SIGN OUT", "logged out of your loyalty account");
            await MenuShows("Sign In / Register");
            // Signing out must delete the stored token as well as the one in memory; GetAsync
            // gives null for a key that is not there.
            Assert.Null(await SecureStorage.GetAsync(SecureStorageKeyNames.Token));
        }

        [Fact]
        public async Task RegisterSignsTheNewMemberIn()
        {
            await Menu("Sign In", "Enter Email Address");
            // Referral Code appears only on the registration form, so waiting for it shows that
            // page is up.
            await Tap("REGISTER NOW", "Referral Code");
            await FillRegistration("Al", "Ale", "al@ale.example", "Riverside");
            await Tap("[REGISTER]", "Welcome to the ZENVARIX Rewards program!");
            // The new member's name showing after the welcome popup closes proves that the
            // registration also signed them in.
            await Tap("GREAT", "Al Ale");
        }

        [Fact]
        public async Task ForgotPasswordSendsTheResetRequest()
        {
            await Menu("Sign In", "Enter Email Address");
            Screen.Type("1", "jane@zenvarix.example");
            // The forgot-password page must open with the address typed on the login page already
            // in its unlabelled entry.
            Assert.Contains("<: jane@zenvarix.example>", await Tap("FORGOT PASSWORD", "Can't quite remember your password"));
            await Tap("RESET PASSWORD", "The password reset request has been sent");
        }

        [Fact]
        public async Task EditProfileSavesTheChangeOnTheServer()
        {
            await SignIn();
            await Menu("Edit Profile", "<First Name: Jane>");
            Screen.Type("First", "Janet");
            await Tap("SAVE", "Your Profile was updated successfully!");
            await Tap("GREAT", "Janet Porter");
            // Opening the form again must show the new first name, so the saved change outlived
            // the page that made it.
            await Tap("Edit Profile", "<First Name: Janet>");
        }

        [Fact]
        public async Task ReferAFriendBehindTheSignInGateSendsTheInvite()
        {
            await Menu("Refer-A-Friend", "to view and participate in the Refer-A-Friend program");
            await Tap("GOT IT", "Enter Email Address");
            // After a sign-in behind the gate, the app goes on to the Refer-A-Friend page, which
            // offers SEND INVITE.
            await LogIn("jane@zenvarix.example", "Hoppy2024!", "SEND INVITE");
            Screen.Type("1", "pal@friends.example");
            Screen.Type("2", "Come for a pint");
            await Tap("[SEND INVITE]", "Your invite is on its way to pal@friends.example!");

            using var http = new HttpClient();
            // The server is asked directly with the member's token and card number, so the check
            // does not rest on what the screen says.
            http.DefaultRequestHeaders.Add("access-token", UserAuthority.Current.Token.accessToken);
            http.DefaultRequestHeaders.Add("client-id", UserAuthority.Current.Token.cardNumber);
            string sent = await http.GetStringAsync(EndPoint + "/Loyalty/Referrals");
            // The fragment is matched as exact JSON text, so it depends on the property order and
            // spacing the server writes.
            Assert.Contains("\"recipientEmailAddress\":\"pal@friends.example\",\"recipientMessage\":\"Come for a pint\"", sent);
        }

        [Fact]
        public async Task TheGateAsksAgainAfterASignOutAndBackingOutOfItsLoginGoesHome()
        {
            await Menu("Refer-A-Friend", "to view and participate in the Refer-A-Friend program");
            await Tap("GOT IT", "Enter Email Address");
            await LogIn("jane@zenvarix.example", "Hoppy2024!", "SEND INVITE");
            await Menu("Settings", "SIGN OUT");
            await Tap("SIGN OUT", "logged out of your loyalty account");
            await Menu("Refer-A-Friend", "to view and participate in the Refer-A-Friend program");
            await Tap("GOT IT", "Enter Email Address");
            // Going back from the gate's login page must land on the home screen, not on
            // Refer-A-Friend.
            ValsaNo.Host.Program.Back();
            await Shows("SIGN IN OR JOIN");
        }

        [Fact]
        public async Task LoginShowsItsMessagesForEmptyFieldsAndAWrongPassword()
        {
            await Menu("Sign In", "Enter Email Address");
            // With both fields empty, one tap must show both required messages on the same screen.
            string page = await Tap("LOGIN", "Email Address or Card Number is required.");
            Assert.Contains("Password is required.", page);
            await LogIn("jane@zenvarix.example", "NotHerPassword", "supplied credentials are invalid");
            Assert.False(UserAuthority.Current.IsLoggedIn);
        }

        [Fact]
        public async Task ASignInWhoseProfileCannotBeLoadedLeavesNoTokenBehind()
        {
            await Menu("Sign In", "Enter Email Address");
            // Cutting the network as soon as UserAuthority announces a new token makes the rest of
            // the sign-in fail after the token was received.
            MessagingCenter.Subscribe<UserAuthority>(this, MessageNames.LoyaltyUserTokenRefresh, _ => Connectivity.SetNetworkAccess(NetworkAccess.None));
            try
            {
                await LogIn("jane@zenvarix.example", "Hoppy2024!", "problem with your sign-in request");
            }
            finally
            {
                // Undoing the subscription and the network in finally keeps a failed wait from
                // leaving the process offline for later tests.
                MessagingCenter.Unsubscribe<UserAuthority>(this, MessageNames.LoyaltyUserTokenRefresh);
                Connectivity.SetNetworkAccess(NetworkAccess.Internet, ConnectionProfile.WiFi);
            }
            Assert.False(UserAuthority.Current.IsLoggedIn);
        }

        [Fact]
        public async Task AFailedRenewalSignsTheMemberOut()
        {
            await RestartServer("182");
            await SignIn();
            await MenuShows("Jane Porter");
            await RestartServer();   // the new server knows no refresh token
            // Renewal against the new server fails, and that failure must sign the member out.
            await Until(() => !UserAuthority.Current.IsLoggedIn);
            await MenuShows("Sign In / Register");
        }

        [Fact]
        public async Task RegistrationChecksEachFieldAndShowsTheServersRefusal()
        {
            await Menu("Sign In", "Enter Email Address");
            await Tap("REGISTER NOW", "Referral Code");
            Screen.Type("Email", "al.ale.example");
            Screen.Type("Phone", "555123");
            Screen.Type("Password", "short");
            Screen.Type("Confirm", "shorter");
            // A birth date 17 years back trips the age check; every other field is empty or
            // invalid, so one tap should show all eight messages.
            Screen.Type("MM/DD/YYYY", DateTime.Today.AddYears(-17).ToString("MM/dd/yyyy"));
            string page = await Tap("[REGISTER]", "Please Enter your First Name.");
            foreach (string error in new[] { "Please Enter your Last Name.", "Please Enter a valid email address", "Please Enter your phone number.",
                "Password must be at least 8 characters long", "Passwords do not match", "You must select a home store", "You must be at least 18 years old" })
                Assert.Contains(error, page);

            // Clearing the date lets the age check pass, so the only refusal left is the server's,
            // for an e-mail that is already registered.
            Screen.Type("MM/DD/YYYY", "");
            await FillRegistration("Jane", "Again", "jane@zenvarix.example", "Midtown");
            await Tap("[REGISTER]", "An account already exists for this email address.");
            Assert.False(UserAuthority.Current.IsLoggedIn);
        }

        [Fact]
        public async Task ProfileChecksEachFieldBeforeSaving()
        {
            await SignIn();
            await Menu("Edit Profile", "<First Name: Jane>");
            Screen.Type("First", "");
            Screen.Type("Email", "jane@");
            Screen.Type("4", "713");
            Screen.Type("New Password", "short");
            Screen.Type("Confirm", "other");
            // A failed save first shows a Validation Error alert; Ok closes it before the inline
            // messages are read.
            await Tap("SAVE", "Validation Error");
            string page = await Tap("Ok", "Please Enter your First Name.");
            foreach (string error in new[] { "Please Enter a valid email address", "Please Enter your phone number.",
                "Password must be at least 8 characters long", "Passwords do not match" })
                Assert.Contains(error, page);
        }
    }
}
