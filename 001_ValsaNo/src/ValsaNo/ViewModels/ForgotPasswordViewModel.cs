/*
 * Forwards a password-reset request for a username to LoyaltyAuthService. Any exception from the
 * service reaches the caller awaiting ResetPassword.
 */
using System;
using System.Threading.Tasks;
using ValsaNo.Services;

namespace ValsaNo.ViewModels
{
    class ForgotPasswordViewModel : BaseViewModel
    {
        private readonly LoyaltyAuthService service;

        public ForgotPasswordViewModel()
        {
            service = new LoyaltyAuthService();
            IsBusy = false;
        }
        
        public async Task ResetPassword(string username)
        {
            await service.ForgotPassword(username);
        }
    }
}
