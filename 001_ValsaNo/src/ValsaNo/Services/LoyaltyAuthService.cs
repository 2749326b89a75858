/*
 * Wraps the loyalty authentication client. Login checks that both credential fields are filled
 * before calling it, refresh runs at Fusillade's Background priority, and forgot-password and
 * registration pass straight through. None of these calls passes a cache key.
 */
using System;
using System.Threading.Tasks;
using ValsaNo.Models;

namespace ValsaNo.Services
{
    public class LoyaltyAuthService : BaseService<ILoyaltyAuthService>
    {
        public LoyaltyAuthService() : base(false)
        { }

        public async Task<LoyaltyToken> LoyaltyLoginAsync(LoyaltyAuthLoginRequest authRequest)
        {
            // The check uses IsNullOrWhiteSpace, so a value of only spaces counts as missing.
            // Awaiting the faulted task throws the MissingFieldException to the caller.
            // authRequest itself must not be null, or reading its property throws first.
            if (string.IsNullOrWhiteSpace(authRequest.username))
            {
                return await Task.FromException<LoyaltyToken>(new System.MissingFieldException("Email / Card Number must be supplied."));
            }

            if (string.IsNullOrWhiteSpace(authRequest.password))
            {
                return await Task.FromException<LoyaltyToken>(new System.MissingFieldException("Password must be supplied."));
            }

            try
            {
                return await ApiRequestAsync<LoyaltyToken>(serviceClient.GetService().AuthenticateLogin(authRequest));
            }
            catch (Exception ex)
            {
                // Awaiting a task faulted with ex rethrows ex, so the caller sees the same
                // exception the request raised.
                return await Task.FromException<LoyaltyToken>(ex);
            }
        }

        public async Task<LoyaltyToken> LoyaltyRefreshAsync(LoyaltyAuthRefreshRequest authRequest)
        {
            LoyaltyToken loyaltyUser = null;

            try
            {
                // Background priority lets Fusillade hold this refresh behind user-facing
                // requests. A failure reaches the caller as the original exception, and a success
                // is returned as is.
                loyaltyUser = await ApiRequestAsync<LoyaltyToken>(serviceClient.GetService(Fusillade.Priority.Background).AuthenticateRefresh(authRequest));
            }
            catch (Exception ex)
            {
                return await Task.FromException<LoyaltyToken>(ex);
            }

            return await Task.FromResult<LoyaltyToken>(loyaltyUser);
        }
        

        public async Task ForgotPassword(string username)
        {
            // Only the username matters for this call, so the login request type is reused with an
            // empty password.
            await ApiRequestAsync(serviceClient.GetService().ForgotPassword(new LoyaltyAuthLoginRequest { username = username, password = string.Empty }));
        }

        public async Task<LoyaltyToken> RegisterUser(RegistrationProfile profile)
        {
            return await ApiRequestAsync<LoyaltyToken>(serviceClient.GetService().RegisterUser(profile));
        }
    }
}
