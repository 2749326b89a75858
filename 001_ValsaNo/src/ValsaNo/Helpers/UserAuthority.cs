/*
 * Keeps the signed-in loyalty user's token in a lazily created singleton, caching it in memory and
 * persisting it as JSON in secure storage. Reading Token loads it from storage on first use,
 * refreshes it synchronously once its buffered expiration has passed, and otherwise makes sure the
 * refresh timer is running so the token is renewed ahead of expiry. Login and refresh both go
 * through setNewToken, which shortens the lifetime, rearms the timer and then assigns Token, whose
 * setter persists the value and sends messages. Failed server refreshes and logout clear the token
 * and remove it from storage.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using AdvancedTimer.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo
{
    public sealed class UserAuthority
    {
        private const string _debugCategory = "UserAuthority";
        /// <summary>
        /// Lazy creates the one instance on first access to Current; the private constructor leaves
        /// this as the only way to get one.
        /// </summary>
        private readonly static Lazy<UserAuthority> lazyInstance = new Lazy<UserAuthority>(() => new UserAuthority());
        /// <summary>
        /// Seconds taken off the server's lifetime so the token counts as expired three minutes
        /// early: for a lifetime of 3600 s, setNewToken stores 3420 and sets expiration to now plus
        /// 3420 s.
        /// </summary>
        private const int _tokenExpirationBuffer = 180;
        private const int _defaultRefreshTimerInterval = (20 * 60 * 1000);  // 20 minute timer for automatic refresh

        private IAdvancedTimer timer = DependencyService.Get<IAdvancedTimer>();
        private readonly LoyaltyAuthService service;
        /// <summary>
        /// In-memory copy of the token; null until it is loaded from secure storage or set by a
        /// login or refresh.
        /// </summary>
        private LoyaltyToken _token;

        public static UserAuthority Current => lazyInstance.Value;

        private UserAuthority()
        {
            this.service = new LoyaltyAuthService();

            // Registers refreshTokenTimerEvent as the tick handler; setRefreshTokenTimer replaces
            // the interval before each start.
            timer.InitTimer(_defaultRefreshTimerInterval, refreshTokenTimerEvent, false);

            // Reading Token here loads any stored token, which may block on a refresh or start the
            // timer, and the App Center user id is set to its card number or null.
            setAppCenterProperties(this.Token?.cardNumber);
        }

        public LoyaltyToken Token
        {
            get
            {
                // A null result is never cached, so every read while nothing is cached goes back
                // to secure storage.
                if (_token == null)
                {
                    var getToken = SecureStorage.GetAsync(SecureStorageKeyNames.Token);
                    // Blocks on the storage read; a failed read is swallowed here and handled by
                    // the status check below.
                    try { getToken.Wait(); } catch (AggregateException) { }

                    if (getToken.Status == TaskStatus.RanToCompletion)
                    {
                        try
                        {
                            // An absent or blank stored value means no user is signed in.
                            if (String.IsNullOrWhiteSpace(getToken.Result))
                            {
                                return null;
                            }

                            _token = JsonConvert.DeserializeObject<LoyaltyToken>(getToken.Result);
                        }
                        catch (Exception)
                        {
                            // Unreadable JSON is treated as signed out, and the stored value is
                            // left in place.
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                // The expiration already includes the 180 s buffer, so this branch is taken before
                // the server's real expiry.
                if (_token.accessTokenExpiration < DateTime.Now)
                {
                    if (timer.IsTimerEnabled)
                    {
                        // Stopped so that a tick cannot start a second refresh while this one
                        // runs.
                        timer.StopTimer();
                    }

                    // Runs the refresh on the thread pool and blocks until it finishes; on
                    // Success, setNewToken has replaced _token, so the return below yields the new
                    // token.
                    var refresh = Task.Run(async () => {
                        return await this.RefreshAsync(new LoyaltyAuthRefreshRequest() { username = _token.username, refreshToken = _token.refreshToken });
                    });
                    refresh.Wait();

                    // A failed refresh returns null; when the server answered with an error
                    // response, RefreshAsync has already cleared the token.
                    if (refresh.IsFaulted || refresh.Result != LoyaltyAuthResult.Success)
                    {
                        return null;
                    }
                }
                else if (!timer.IsTimerEnabled)
                {
                    // Arms the timer for the remaining lifetime: an expiration 600 s away gives a
                    // 600,000 ms interval.
                    setRefreshTokenTimer(Math.Abs(Convert.ToInt32((_token.accessTokenExpiration - DateTime.Now).TotalSeconds)));
                }

                return _token;
            }

            private set
            {
                // Clearing removes the stored copy and sends the logged-out message before the
                // token-refresh message.
                if (value == null)
                {
                    _token = null;
                    SecureStorage.Remove(SecureStorageKeyNames.Token);
                    MessagingCenter.Send(this, MessageNames.LoyaltyUserLoggedOut);
                    MessagingCenter.Send(this, MessageNames.LoyaltyUserTokenRefresh);
                }
                else
                {
                    // The refresh message goes out as soon as the cache is set, before the
                    // blocking write to secure storage completes.
                    _token = value;
                    MessagingCenter.Send(this, MessageNames.LoyaltyUserTokenRefresh);
                    var setToken = SecureStorage.SetAsync(SecureStorageKeyNames.Token, JsonConvert.SerializeObject(value));
                    setToken.Wait();
                }
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                // Goes through the Token getter, so this check can read storage or block on a
                // refresh.
                if (this.Token != null)
                {
                    return true;
                }

                return false;
            }
        }


        public async Task<LoyaltyAuthResult> LoginAsync(string username, string password)
        {
            var loginRequest = new LoyaltyAuthLoginRequest()
            {
                username = username,
                password = password
            };

            return await this.LoginAsync(loginRequest);
        }


        public async Task<LoyaltyAuthResult> LoginAsync(LoyaltyAuthLoginRequest loginDetails)
        {
            LoyaltyToken response = null;
            try
            {
                response = await service.LoyaltyLoginAsync(loginDetails);
                // The token is stored and the timer armed before the profile fetch, so a failure
                // after this point leaves a stored token that the catch blocks clear.
                this.setNewToken(response);
                this.setAppCenterProperties(response.cardNumber);

                // Uses the registered LoyaltyService if there is one, otherwise a new instance.
                var profileResponse = await (DependencyService.Get<LoyaltyService>() ?? new LoyaltyService()).GetProfileAsync(false);

                MessagingCenter.Send(this, MessageNames.LoyaltyUserLoggedIn);
            }
            catch (ApiResponseException ex)
            {
                if (response != null) this.LogoutAsync(); // the token was kept but the profile could not be had: not signed in
                // InvalidCredentials is returned only when the login call itself was refused with
                // 401; a 401 from the profile fetch yields Unknown.
                if (response == null && ex.ErrorResponse?.statusCode == HttpStatusCode.Unauthorized)
                {
                    return await Task.FromResult(LoyaltyAuthResult.InvalidCredentials);
                }
                else
                {
                    return await Task.FromResult(LoyaltyAuthResult.Unknown);
                }
            }
            catch (Exception ex)
            {
                // Any other failure also undoes a token that was already stored.
                if (response != null) this.LogoutAsync();
                return await Task.FromResult(LoyaltyAuthResult.Unknown);
            }

            return await Task.FromResult(LoyaltyAuthResult.Success);
        }


        private async Task<LoyaltyAuthResult> RefreshAsync()
        {
            // Reads the field rather than Token, because the Token getter can itself call
            // RefreshAsync.
            if (this._token == null)
            {
                // Returns a faulted task instead of a result; the timer handler that calls this
                // discards the task.
                return await Task.FromException<LoyaltyAuthResult>(new Exception("Refresh not possible, no refresh token exists."));
            }

            var refreshRequest = new LoyaltyAuthRefreshRequest()
            {
                username = this._token.username,
                refreshToken = this._token.refreshToken
            };

            return await this.RefreshAsync(refreshRequest);
        }


        public async Task<LoyaltyAuthResult> RefreshAsync(LoyaltyAuthRefreshRequest refreshDetails)
        {
            try
            {
                var response = await service.LoyaltyRefreshAsync(refreshDetails);
                this.setNewToken(response);
            }
            catch (ApiResponseException ex)
            {
                // Any API error response clears the token, which removes it from storage and sends
                // the logout messages.
                this.Token = null;

                if (ex.ErrorResponse.statusCode == HttpStatusCode.Unauthorized)
                {
                    return await Task.FromResult(LoyaltyAuthResult.InvalidCredentials);
                }
                else
                {
                    return await Task.FromResult(LoyaltyAuthResult.Unknown);
                }
            }
            catch (Exception ex)
            {
                // Other exceptions keep the current token and report Unknown.
                return await Task.FromResult(LoyaltyAuthResult.Unknown);
            }

            return await Task.FromResult(LoyaltyAuthResult.Success);
        }


        private void setNewToken(LoyaltyToken userToken)
        {
            // Mutates the token passed in, so the stored JSON carries the shortened lifetime.
            userToken.accessTokenExpiresIn -= _tokenExpirationBuffer;
            userToken.accessTokenExpiration = DateTime.Now.AddSeconds(userToken.accessTokenExpiresIn);

            // Stopping first lets the timer restart with the new interval.
            if (this.timer.IsTimerEnabled)
            {
                this.timer.StopTimer();
            }

            this.setRefreshTokenTimer(userToken.accessTokenExpiresIn);

            // Assigned last, through the setter, which sends the refresh message and persists the
            // token.
            this.Token = userToken;
        }


        private void setRefreshTokenTimer(int intervalSeconds)
        {
            // Converts seconds to milliseconds: 3420 s becomes 3,420,000 ms.
            this.timer.Interval = intervalSeconds * 1000;
            this.timer.StartTimer();
        }


        private void refreshTokenTimerEvent(object sender, EventArgs e)
        {
            // The returned task is discarded, so the outcome shows only through the Token setter's
            // messages or a cleared token.
            Task.Factory.StartNew<Task<LoyaltyAuthResult>>(async () => { return await this.RefreshAsync(); });
        }


        public void LogoutAsync()
        {
            // The setter removes the stored token and sends the logout messages; the App Center
            // user id is cleared afterwards.
            this.Token = null;
            this.setAppCenterProperties(null);
        }


        /// <summary>
        /// Being async void, callers do not wait on it; an exception from setting the user id is
        /// reported to Crashes only when Crashes is enabled.
        /// </summary>
        private async void setAppCenterProperties(string loyaltyNumber)
        {
            try
            {
                AppCenter.SetUserId(loyaltyNumber);
            }
            catch (Exception ex)
            {
                if (await Crashes.IsEnabledAsync())
                {
                    Crashes.TrackError(ex, new Dictionary<string, string>()
                    {
                        { "ErrorLocation", "ValsaNo.UserAuthority.setAppCenterProperties()" }
                    });
                }
            }
        }
    }
} // namespace ValsaNo
