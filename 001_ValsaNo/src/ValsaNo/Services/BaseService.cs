using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using MonkeyCache;
using MonkeyCache.SQLite;
using Newtonsoft.Json;
using Polly;
using Refit;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Essentials;
using ValsaNo.Models;
using ValsaNo.Views.Shared.Modals;
using System.Runtime.InteropServices;

namespace ValsaNo.Services {
    public abstract class BaseService<TService>
    {
        private const string _debugCategory = "API";

        private const string _clearCacheHeaderName = "x-zenvarix-nocache";

        private enum ClearCacheType {
            All,
            Own,
            Prefix
        };

        protected IApiService<TService> serviceClient;

        private bool _requiresAuth;

        public BaseService(bool requiresAuth = false) {
            _requiresAuth = requiresAuth;
            serviceClient = new ApiService<TService>(_requiresAuth);

            // MonkeyCache needs ApplicationId set before Barrel.Current is first used. Every
            // service constructor sets it, so order between services doesn't matter.
            Barrel.ApplicationId = AppInfo.PackageName;

            if (requiresAuth) {
                // Only authenticated services have to pick up a refreshed loyalty token.
                MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserTokenRefresh", (sender) => {
                    serviceClient.UpdateAuthenticationDetails();
                });
            }

            MessagingCenter.Subscribe<DevToolsPage>(this, "ServerChanged", (sender) => {
                // The whole cache is emptied before the endpoint switch, so data cached from the
                // previous server is not served afterwards.
                clearCache();
                serviceClient.UpdateServerEndpoint(null);
            });
        }

        /// <summary>
        /// ApiRequest to handle calling api services, where no response body is required
        /// </summary>
        protected async Task ApiRequestAsync(Task<HttpResponseMessage> task) {
            // This overload has no cache fallback, so being offline fails at once.
            if(Connectivity.NetworkAccess != NetworkAccess.Internet)
                throw new ApiServiceException("No internet connection or local data available");

            // Waits of 2, 4, 8, 16 and 32 seconds between attempts, about 62 seconds at most. Only
            // WebException, ApiException and TaskCanceledException are retried.
            await Policy
                .Handle<WebException>()
                .Or<ApiException>()
                .Or<TaskCanceledException>()
                .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                .ExecuteAsync(async () => {

                    HttpResponseMessage httpResponse;

                    try {
                        //if the task was cancelled, we shouldn't be performing the request!
                        if (task.IsCanceled)
                            return await Task.FromResult(false);

                        httpResponse = await task;
                    } catch (Exception e) {
                        Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() {
                            {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> httpResponse = await task;" }
                        });
                        return await Task.FromException<bool>(new ApiServiceException("An unexpected communication error occured, please try again later.", e));
                    }

                    if (!httpResponse.IsSuccessStatusCode) {
                        //responses that are not success could either have a error body, or no response body and just an error code.

                        try {
                            throw new ApiResponseException(JsonConvert.DeserializeObject<ApiErrorResponse>(await httpResponse.Content.ReadAsStringAsync()));
                        } catch (ApiResponseException response) {
                            //this is an expected error response from the API
                            return await Task.FromException<bool>(response);
                        } catch (Exception e) {
                            //this is unexpected!
                            return await Task.FromException<bool>(new ApiServiceException("Error while processing server response", e));
                        }
                    }

                    return await Task.FromResult(true);
                });
        }

        /// <summary>
        /// ApiRequest to handle calling api services, where a response body is required.
        /// </summary>
        protected async Task<T> ApiRequestAsync<T>(Task<HttpResponseMessage> task, [Optional] string cacheKey, [Optional] object cacheKeyId, int cacheMinutes = 240, bool forceRefresh = false, bool allowNullResponse = false) {
            // This unwraps ApiDetailRequestAsync, throwing the captured exception instead of
            // returning it.
            var response = await ApiDetailRequestAsync<T>(task, cacheKey, cacheKeyId, cacheMinutes, forceRefresh, allowNullResponse);

            if (response.DidSucceed)
                return response.Response;

            return await Task.FromException<T>(response.ExceptionDetails ?? new ApiServiceException("An unexpected communication error occured, please try again later."));
        }

        /// <summary>
        /// Request failures are returned in ExceptionDetails rather than thrown. Being offline with
        /// no cached entry is the exception, which faults the returned task.
        /// </summary>
        protected async Task<ServiceResponse<T>> ApiDetailRequestAsync<T>(Task<HttpResponseMessage> task, [Optional] string cacheKey, [Optional] object cacheKeyId, int cacheMinutes = 240, bool forceRefresh = false, bool allowNullResponse = false) {

            //our service response, that may include cache details
            ServiceResponse<T> response;

            string cacheName = null;
            if (!string.IsNullOrWhiteSpace(cacheKey)) {
                // For example, cacheKey "offers" with cacheKeyId 42 gives "offers42". An
                // [Optional] object argument that the caller leaves out arrives as Missing, which
                // must not become part of the name. A null id also adds nothing.
                cacheName = $"{cacheKey}{((cacheKeyId is Missing) ? "" : cacheKeyId)}";
            }

            //if there is no internet connection, return offline cache if it exists (throw an ApiServiceException if it does not)
            if (Connectivity.NetworkAccess != NetworkAccess.Internet) {
                // Offline, no expiry check is made, so a stale entry is still better than no data.
                if (cacheName != null && Barrel.Current.Exists(cacheName)) {
                    try {
                        return new ServiceResponse<T>() {
                            CacheDetails = new ServiceCacheDetails() {
                                FromCache = true,
                                CacheKey = cacheName,
                                CacheExpiration = Barrel.Current.GetExpiration(cacheName),
                                CacheTime = Barrel.Current.GetExpiration(cacheName)?.AddMinutes(-1 * cacheMinutes)
                            },

                            Response = Barrel.Current.Get<T>(cacheName)
                        };

                    } catch (Exception e) {
                        Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() {
                            {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> Error getting cache, as no-connection fallback" }
                        });
                        // Drop the unreadable entry so later offline calls don't fail on it again.
                        Barrel.Current.Empty(cacheName);

                        return await Task.FromException<ServiceResponse<T>>(new ApiServiceException("No internet connection or local data available", e));
                    }

                } else {
                    //no connection, and nothing in cache
                    return await Task.FromException<ServiceResponse<T>>(new ApiServiceException("No internet connection or local data available"));
                }
            }

            //if we are not told to force an API call, and the local cache exists and the cache time is less than the specified amount of time, use that
            if (cacheName != null && !forceRefresh) {
                var expire = Barrel.Current.GetExpiration(cacheName);
                // Barrel expirations are compared in UTC. A missing or past expiry falls through
                // to the network call.
                if (expire != null && expire.Value > DateTime.UtcNow) {
                    try {
                        return new ServiceResponse<T>() {
                            CacheDetails = new ServiceCacheDetails() {
                                FromCache = true,
                                CacheKey = cacheName,
                                CacheExpiration = Barrel.Current.GetExpiration(cacheName),
                                CacheTime = Barrel.Current.GetExpiration(cacheName)?.AddMinutes(-1 * cacheMinutes)
                            },

                            Response = Barrel.Current.Get<T>(cacheName)
                        };

                    } catch (Exception e) {
                        Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() {
                            {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> Error getting cache, falling back to network call" }
                        });
                        // Remove the corrupt entry and carry on to the network request below.
                        Barrel.Current.Empty(cacheName);
                    }
                }
            }

            // Two retries, waiting 2 then 4 seconds.
            var request = Policy
                .Handle<WebException>()
                .Or<ApiException>()
                .Or<TaskCanceledException>()
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                .ExecuteAsync(async () => {
                    HttpResponseMessage httpResponse;

                    try {
                        //if the task was cancelled, we shouldn't be performing the request!
                        if (task.IsCanceled)
                            return await Task.FromResult<T>(default);

                        httpResponse = await task;
                    } catch (Exception e) {
                        Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() {
                            {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> httpResponse = await task;" }
                        });
                        return await Task.FromException<T>(new ApiServiceException("An unexpected communication error occured, please try again later.", e));
                    }

                    // Set when the server asked for this response's own key to be cleared. The
                    // fresh result is then not re-cached.
                    bool clearedCache = false;
                    //handle cache clearing header, if provided in the response
                    try {
                        if (httpResponse.Headers.Contains(_clearCacheHeaderName)) {
                            var clearCacheHeader = httpResponse.Headers.GetValues(_clearCacheHeaderName).FirstOrDefault();

                            if (!string.IsNullOrWhiteSpace(clearCacheHeader)) {
                                // "-all-" and "-own-" are reserved values. Any other value is
                                // treated as a key prefix, matched with its original casing.
                                switch (clearCacheHeader?.ToLower()) {
                                    case "-all-":
                                        clearCache(ClearCacheType.All);
                                        clearedCache = true;
                                        break;
                                    case "-own-":
                                        if (cacheName != null) {
                                            clearCache(ClearCacheType.Own, cacheName);
                                        }
                                        clearedCache = true;
                                        break;
                                    default:
                                        clearCache(ClearCacheType.Prefix, clearCacheHeader);
                                        if (cacheName != null) {
                                            // Only skip caching when this request's own key falls
                                            // under the cleared prefix.
                                            clearedCache = cacheName.StartsWith(clearCacheHeader);
                                        }
                                        break;
                                }
                            }
                        }
                    } catch (Exception e) {
                        // A failure in the header handling must not lose an otherwise valid
                        // response, so it is only logged.
                        Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() {
                            {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> clear cache header logic;" }
                        });
                    }

                    string content;
                    switch (httpResponse.StatusCode) {
                        case HttpStatusCode.OK: //200 - standard OK response has content
                        case HttpStatusCode.Created: //201 - item created (e.g. POST) that should have content
                        case HttpStatusCode.Accepted: //202 - processed but may not have content, but might!!

                            content = null;
                            try {
                                //check the returned content matches up with the expected response model, if it doesnt, an exception is thrown
                                content = await httpResponse.Content.ReadAsStringAsync();

                                var item = JsonConvert.DeserializeObject<T>(content);

                                // Fresh data replaces the previous entry and restarts its expiry
                                // at cacheMinutes from now.
                                if (cacheName != null && !clearedCache) {
                                    if (Barrel.Current.Exists(cacheName))
                                        Barrel.Current.Empty(cacheName);

                                    Barrel.Current.Add(cacheName, item, TimeSpan.FromMinutes(cacheMinutes));
                                }

                                return item;

                            } catch (ArgumentNullException e) when (allowNullResponse) {
                                //we expected content from the server, but got a null response (which is allowed)
                                //this is typically when we have been expecting a single object, when the database has returned no data
                                return default(T);

                            } catch (ArgumentNullException e) {
                                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() {
                                    {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> 200/201/202 unexpected null server response" },
                                    {"Service.CacheName", cacheName },
                                    {"Service.RequestUri", $"{httpResponse.RequestMessage.Method.Method} {httpResponse.RequestMessage.RequestUri.ToString()}"},
                                    {"Service.ResponseCode", $"{httpResponse.StatusCode.ToString()}" },
                                    {"Loyalty.CardNumber", UserAuthority.Current.Token?.cardNumber }
                                });

                                //we expected content from the server, but got a null response (which is not allowed)
                                return await Task.FromException<T>(new ApiServiceException("An unexpected communication error occured, please try again later.", "Server returned no content, when content was expected", e));
                            } catch (Exception e) {
                                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() {
                                    {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> 200/201/202 unknown exception" },
                                    {"Service.CacheName", cacheName },
                                    {"Service.RequestUri", $"{httpResponse.RequestMessage.Method.Method} {httpResponse.RequestMessage.RequestUri.ToString()}"},
                                    {"Service.ResponseCode", $"{httpResponse.StatusCode.ToString()}" },
                                    {"Service.ResponseBody", content ?? string.Empty},
                                    {"Loyalty.CardNumber", UserAuthority.Current.Token?.cardNumber }
                                });

                                //some other unknown exception - just throw it
                                return await Task.FromException<T>(e);
                            }

                        // A 204 returns default(T) and is never cached.
                        case HttpStatusCode.NoContent: //204 - valid response that might have no content
                            return default(T);

                        // Only the status code is set here. The catch around the await below
                        // rewrites the error code and user message.
                        case HttpStatusCode.Unauthorized: // 401

                            //this request wasn't authorized for this error code
                            return await Task.FromException<T>(new ApiResponseException(new ApiErrorResponse { statusCode = httpResponse.StatusCode }));

                        default:

                            //all other status codes are erroneous
                            content = null;
                            try {
                                //since we got a error status code, check the returned content to determine if it meets our expected error response model, if it doesnt, an exception is thrown
                                throw new ApiResponseException(JsonConvert.DeserializeObject<ApiErrorResponse>(await httpResponse.Content.ReadAsStringAsync()));

                            } catch (ApiResponseException e) {
                                //this is an expected error response from the API
                                return await Task.FromException<T>(e);

                            } catch {
                                //not an expected error format!
                            }

                            //it wasn't a standardised error object, so treat it as a "standard" Refit ApiException
                            var ex = await ApiException.Create(httpResponse.RequestMessage, httpResponse.RequestMessage.Method, httpResponse, new RefitSettings());

                            Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() {
                                {"ErrorLocation", "ValsaNo.Services.BaseService.ApiDetailRequestAsync() -> Unknown response" },
                                {"Service.CacheName", cacheName },
                                {"Service.RequestUri", $"{httpResponse.RequestMessage.Method.Method} {httpResponse.RequestMessage.RequestUri.ToString()}"},
                                {"Service.ResponseCode", $"{httpResponse.StatusCode.ToString()}" },
                                {"Loyalty.CardNumber", UserAuthority.Current.Token?.cardNumber }
                            });

                            return await Task.FromException<T>(ex);
                    }
                });

            // Cache details are filled in before the request completes, so a failed response still
            // reports the key and the intended expiry.
            response = new ServiceResponse<T>() {
                CacheDetails = new ServiceCacheDetails() {
                    FromCache = false,
                    CacheKey = cacheName,
                    CacheExpiration = DateTime.UtcNow.AddMinutes(cacheMinutes),
                    CacheTime = DateTime.UtcNow
                },
            };

            try {
                response.Response = await request;
            } catch (ApiResponseException responseEx) {
                // A 401 is mapped to one of two fixed error codes depending on whether this
                // service sends the loyalty token.
                if (responseEx.ErrorResponse?.statusCode == HttpStatusCode.Unauthorized) {
                    //it's an unauthorized error, which by the API design (i.e. securing the loyalty token), should be an Access Token issue
                    if (_requiresAuth) {
                        responseEx.ErrorResponse.errorCode = "authorization.invalid_token";
                        responseEx.ErrorResponse.userMessage = "You have been logged out of your loyalty account, please sign back in.";
                    } else {
                        //Actually, if the endpoint doesn't require auth (i.e. webservice), it's probably a login endpoint, although for consistency checks the error codes anyway

                        //BUT this will also potentially catchp errors for the authentication endpoint - where the username/password may be incorrect
                        responseEx.ErrorResponse.errorCode = "authentication.invalid_credentials";
                        responseEx.ErrorResponse.userMessage = "Invalid email address/card number and password.";
                    }
                }

                response.ExceptionDetails = responseEx;
            } catch (ApiServiceException serviceEx) {
                response.ExceptionDetails = serviceEx;
            } catch (Exception e) {
                response.ExceptionDetails = new ApiServiceException("An unexpected communication error occured, please try again later.", e);
            }

            return response;
        }

        private void clearCache() {
            clearCache(ClearCacheType.All);
        }

        private void clearCache(ClearCacheType clearType, [Optional] string cacheKeyDetail) {
            switch (clearType) {
                case ClearCacheType.All:
                    Barrel.Current.EmptyAll();
                    break;

                case ClearCacheType.Own:
                    Barrel.Current.Empty(cacheKeyDetail);
                    break;

                case ClearCacheType.Prefix: {
                        // Only active keys are considered, so expired entries under the prefix
                        // stay. ToArray materialises the matches before they are removed.
                        var keysToClear = Barrel.Current.GetKeys(CacheState.Active).Where(k => k.StartsWith(cacheKeyDetail)).ToArray();
                        Barrel.Current.Empty(keysToClear);
                        break;
                    }
            }
        }


    }

    /// <summary>
    /// DidSucceed depends only on ExceptionDetails. A successful Response can still be default
    /// after a 204, a cancelled task or an allowed null body.
    /// </summary>
    public class ServiceResponse<T> {
        public ServiceCacheDetails CacheDetails { get; set; }

        public Exception ExceptionDetails { get; set; }

        public T Response { get; set; }

        public bool DidSucceed { get => ExceptionDetails == null; }
    }

    public class ServiceCacheDetails {
        public bool FromCache { get; set; }

        public string CacheKey { get; set; }

        public DateTime? CacheTime { get; set; }

        public DateTime? CacheExpiration { get; set; }

    }
}
