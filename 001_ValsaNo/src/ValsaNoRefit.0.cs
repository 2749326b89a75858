/*
 * Each class here implements one ValsaNo.Services interface by handing every call to Refit's
 * IRequestBuilder. A class's constructor receives an HttpClient and a builder and stores both, and
 * every method follows the same three steps. It packs its parameters into an object array, asks
 * the builder for a delegate by method name and parameter types, then invokes that delegate with
 * the stored client and casts the result to Task<HttpResponseMessage>. Each interface method
 * appears twice, once public and once as an explicit interface implementation, and both copies
 * pass identical names and types. No state is shared between classes, and within a class only the
 * two constructor-set members are read.
 */
#pragma warning disable
namespace Refit.Implementation
{
    using System;
using System.Collections.Generic;
using System.Net.Http;
    using System.Threading.Tasks;
    using ValsaNoRefitInternalGenerated;

    /// <summary>
    /// Static container for the implementing classes. ExcludeFromCodeCoverage keeps them out of
    /// coverage reports, DebuggerNonUserCode makes the debugger step over them, and
    /// EditorBrowsable(Never) hides them from editor completion.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    static class Generated
    {
        
        /// <summary>
        /// Implements IBeerMetadataService with five parameterless calls. Each call reaches the
        /// server only through the delegate the builder returns, so what request is sent is decided
        /// by the interface's declarations, not by anything in this class.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class ValsaNoServicesIBeerMetadataService: global::ValsaNo.Services.IBeerMetadataService
        {
            
	/// <inheritdoc />
	public HttpClient Client { get; }
	/// <summary>
	/// Set once in the constructor and read by every method. The constructor does not check it for
	/// null, so a null builder surfaces only when the first method calls
	/// BuildRestResultFuncForMethod and throws NullReferenceException.
	/// </summary>
	readonly IRequestBuilder requestBuilder;
	
	/// <inheritdoc />
	public ValsaNoServicesIBeerMetadataService(HttpClient client, IRequestBuilder requestBuilder)
	{
		// Stored exactly as passed; a null client is not rejected here and is handed on to each
		// delegate unchanged.
		Client = client;
		this.requestBuilder = requestBuilder;
	}
    
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetStyles()
	
	{
		// Empty because GetStyles takes no parameters; the array length has to match the Type
		// array on the next line, zero in both.
		var arguments = new object[] {};
		// The string must equal the interface method's name, and the empty Type array picks the
		// overload with no parameters. Renaming the interface method without changing this string
		// breaks the lookup at call time, not at compile time.
		var func = requestBuilder.BuildRestResultFuncForMethod("GetStyles", new Type[] {  });
		// The delegate receives the stored client and the argument array and returns object. The
		// cast throws InvalidCastException if that object is not a Task<HttpResponseMessage>. The
		// response is returned without inspecting its status, so callers handle failures.
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetColors()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetColors", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetPackages()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetPackages", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetOrigins()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetOrigins", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetGlasses()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetGlasses", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IBeerMetadataService.GetStyles()
	
	{
		// Calls made through an IBeerMetadataService reference land here rather than on the public
		// GetStyles above, as C# routes interface calls to explicit implementations. Both build
		// the same request, so a change to one must be mirrored in the other.
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetStyles", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IBeerMetadataService.GetColors()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetColors", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IBeerMetadataService.GetPackages()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetPackages", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IBeerMetadataService.GetOrigins()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetOrigins", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IBeerMetadataService.GetGlasses()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetGlasses", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
        }
        
        /// <summary>
        /// Implements IConfigurationService with two parameterless calls, following the same
        /// store-then-delegate pattern as the other classes.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class ValsaNoServicesIConfigurationService: global::ValsaNo.Services.IConfigurationService
        {
            
	/// <inheritdoc />
	public HttpClient Client { get; }
	/// <summary>
	/// Shared by both methods and their explicit counterparts; never reassigned after construction
	/// because it is readonly.
	/// </summary>
	readonly IRequestBuilder requestBuilder;
	
	/// <inheritdoc />
	public ValsaNoServicesIConfigurationService(HttpClient client, IRequestBuilder requestBuilder)
	{
		Client = client;
		this.requestBuilder = requestBuilder;
	}
    
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetMarketingTiles()
	
	{
		var arguments = new object[] {};
		// Lookup by name with no parameter types; if the interface gained a parameter on
		// GetMarketingTiles, this empty Type array would no longer match it.
		var func = requestBuilder.BuildRestResultFuncForMethod("GetMarketingTiles", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetAlerts()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetAlerts", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IConfigurationService.GetMarketingTiles()
	
	{
		// Reached when the caller holds an IConfigurationService; mirrors the public
		// GetMarketingTiles exactly.
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetMarketingTiles", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IConfigurationService.GetAlerts()
	
	{
		// Explicit copy of GetAlerts; its name and empty Type array match the public version, so
		// both resolve to the same interface method.
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetAlerts", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
        }
        /// <summary>
        /// Implements ILoyaltyAuthService, whose methods each take a single request object. That
        /// object is placed in the argument array for the builder's delegate to turn into the
        /// request.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class ValsaNoServicesILoyaltyAuthService: global::ValsaNo.Services.ILoyaltyAuthService
        {
            
	/// <inheritdoc />
	public HttpClient Client { get; }
	/// <summary>
	/// Readonly builder used by all eight methods in this class.
	/// </summary>
	readonly IRequestBuilder requestBuilder;
	
	/// <inheritdoc />
	public ValsaNoServicesILoyaltyAuthService(HttpClient client, IRequestBuilder requestBuilder)
	{
		Client = client;
		this.requestBuilder = requestBuilder;
	}
    
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> AuthenticateLogin(global::ValsaNo.Models.LoyaltyAuthLoginRequest loginRequest)
	
	{
		// The argument is stored as a reference without copying or validation. A null loginRequest
		// is passed to the delegate as a null element.
		var arguments = new object[] { loginRequest };
		// The Type array lists the declared parameter type, not the runtime type of the argument,
		// so the lookup succeeds even when loginRequest is null.
		var func = requestBuilder.BuildRestResultFuncForMethod("AuthenticateLogin", new Type[] { typeof(global::ValsaNo.Models.LoyaltyAuthLoginRequest) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> AuthenticateRefresh(global::ValsaNo.Models.LoyaltyAuthRefreshRequest refreshRequest)
	
	{
		var arguments = new object[] { refreshRequest };
		var func = requestBuilder.BuildRestResultFuncForMethod("AuthenticateRefresh", new Type[] { typeof(global::ValsaNo.Models.LoyaltyAuthRefreshRequest) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> ForgotPassword(global::ValsaNo.Models.LoyaltyAuthLoginRequest loginRequest)
	
	{
		// Same argument shape as AuthenticateLogin; only the method name on the next line
		// distinguishes the two requests.
		var arguments = new object[] { loginRequest };
		// ForgotPassword and AuthenticateLogin share the parameter type LoyaltyAuthLoginRequest,
		// so the name string alone separates them in the lookup.
		var func = requestBuilder.BuildRestResultFuncForMethod("ForgotPassword", new Type[] { typeof(global::ValsaNo.Models.LoyaltyAuthLoginRequest) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> RegisterUser(global::ValsaNo.Models.RegistrationProfile profile)
	
	{
		// The profile object is passed by reference in slot zero; the array order must match the
		// Type array order.
		var arguments = new object[] { profile };
		var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUser", new Type[] { typeof(global::ValsaNo.Models.RegistrationProfile) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyAuthService.AuthenticateLogin(global::ValsaNo.Models.LoyaltyAuthLoginRequest loginRequest)
	
	{
		// Explicit implementation reached through an ILoyaltyAuthService reference; identical
		// lookup to the public AuthenticateLogin.
		var arguments = new object[] { loginRequest };
		var func = requestBuilder.BuildRestResultFuncForMethod("AuthenticateLogin", new Type[] { typeof(global::ValsaNo.Models.LoyaltyAuthLoginRequest) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyAuthService.AuthenticateRefresh(global::ValsaNo.Models.LoyaltyAuthRefreshRequest refreshRequest)
	
	{
		var arguments = new object[] { refreshRequest };
		var func = requestBuilder.BuildRestResultFuncForMethod("AuthenticateRefresh", new Type[] { typeof(global::ValsaNo.Models.LoyaltyAuthRefreshRequest) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyAuthService.ForgotPassword(global::ValsaNo.Models.LoyaltyAuthLoginRequest loginRequest)
	
	{
		// Explicit copy of ForgotPassword; must keep the same name and parameter type as the
		// public one.
		var arguments = new object[] { loginRequest };
		var func = requestBuilder.BuildRestResultFuncForMethod("ForgotPassword", new Type[] { typeof(global::ValsaNo.Models.LoyaltyAuthLoginRequest) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyAuthService.RegisterUser(global::ValsaNo.Models.RegistrationProfile profile)
	
	{
		// Explicit copy of RegisterUser with the same single RegistrationProfile argument.
		var arguments = new object[] { profile };
		var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUser", new Type[] { typeof(global::ValsaNo.Models.RegistrationProfile) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
        }
        /// <summary>
        /// Implements ILoyaltyMetadataService, which has a single parameterless call.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class ValsaNoServicesILoyaltyMetadataService: global::ValsaNo.Services.ILoyaltyMetadataService
        {
            
	/// <inheritdoc />
	public HttpClient Client { get; }
	readonly IRequestBuilder requestBuilder;
	
	/// <inheritdoc />
	public ValsaNoServicesILoyaltyMetadataService(HttpClient client, IRequestBuilder requestBuilder)
	{
		Client = client;
		this.requestBuilder = requestBuilder;
	}
    
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetBadges()
	
	{
		var arguments = new object[] {};
		// Resolved by the name GetBadges with no parameter types; the delegate is requested anew
		// on every call from this method.
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBadges", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyMetadataService.GetBadges()
	
	{
		// Explicit implementation of GetBadges; mirrors the public method above.
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBadges", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
        }
        /// <summary>
        /// Implements ILoyaltyService, the largest interface here. Its methods mix parameterless
        /// reads with calls that take ids, a Guid or a request body, all following the same pack,
        /// look up, invoke pattern.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class ValsaNoServicesILoyaltyService: global::ValsaNo.Services.ILoyaltyService
        {
            
	/// <inheritdoc />
	public HttpClient Client { get; }
	/// <summary>
	/// Readonly builder shared by all fifteen methods and their explicit counterparts.
	/// </summary>
	readonly IRequestBuilder requestBuilder;
	
	/// <inheritdoc />
	public ValsaNoServicesILoyaltyService(HttpClient client, IRequestBuilder requestBuilder)
	{
		Client = client;
		this.requestBuilder = requestBuilder;
	}
    
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetProfile()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetProfile", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> SetProfile(global::ValsaNo.Models.Profile profile)
	
	{
		// The Profile reference goes into slot zero unchanged; null is not rejected here.
		var arguments = new object[] { profile };
		var func = requestBuilder.BuildRestResultFuncForMethod("SetProfile", new Type[] { typeof(global::ValsaNo.Models.Profile) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetRewards()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetRewards", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetTransactions()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetTransactions", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetChallenges()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetChallenges", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetBeers()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBeers", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetLeaderboards(int storeId)
	
	{
		// The int is boxed into the object array. For example, storeId 42 becomes an object
		// holding 42 at index 0, matching typeof(int) at index 0 of the Type array.
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetLeaderboards", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetTastingNote(int beerId)
	
	{
		// beerId is boxed the same way; the Type array on the next line has one entry, int, to
		// match.
		var arguments = new object[] { beerId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetTastingNote", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> PutTastingNote(int beerId, global::ValsaNo.Models.TastingNotes notes)
	
	{
		// Two arguments in declared order, beerId then notes. Swapping them here while leaving the
		// Type array as int then TastingNotes would misalign values and types for the delegate.
		var arguments = new object[] { beerId, notes };
		// Both parameter types are listed so the lookup matches the two-parameter PutTastingNote
		// signature.
		var func = requestBuilder.BuildRestResultFuncForMethod("PutTastingNote", new Type[] { typeof(int), typeof(global::ValsaNo.Models.TastingNotes) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetBeerRatings()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBeerRatings", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> PutBeerRating(int beerId, KeyValuePair<int, int> rating)
	
	{
		// KeyValuePair<int, int> is a struct, so boxing it into the array stores a copy; later
		// changes to the caller's variable do not affect the request.
		var arguments = new object[] { beerId, rating };
		// The generic type KeyValuePair<int, int> must match the interface declaration exactly for
		// the lookup to succeed.
		var func = requestBuilder.BuildRestResultFuncForMethod("PutBeerRating", new Type[] { typeof(int), typeof(KeyValuePair<int, int>) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetBadgeItems(Guid badgeId)
	
	{
		// Guid is a struct and is boxed as a copy into the single array slot.
		var arguments = new object[] { badgeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBadgeItems", new Type[] { typeof(Guid) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetCheckInCode(int storeId)
	
	{
		// storeId is boxed into slot zero; same shape as GetLeaderboards but looked up under a
		// different name.
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetCheckInCode", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetOLOOrderingUrl(int storeId)
	
	{
		// Same single-int shape as GetCheckInCode; the method name string is all that separates
		// the two lookups.
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetOLOOrderingUrl", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> SendReferral(global::ValsaNo.Models.LoyaltyReferral referral)
	
	{
		// The referral reference is passed through as the only argument.
		var arguments = new object[] { referral };
		var func = requestBuilder.BuildRestResultFuncForMethod("SendReferral", new Type[] { typeof(global::ValsaNo.Models.LoyaltyReferral) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetProfile()
	
	{
		// Explicit implementation reached through an ILoyaltyService reference; mirrors the public
		// GetProfile.
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetProfile", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.SetProfile(global::ValsaNo.Models.Profile profile)
	
	{
		var arguments = new object[] { profile };
		var func = requestBuilder.BuildRestResultFuncForMethod("SetProfile", new Type[] { typeof(global::ValsaNo.Models.Profile) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetRewards()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetRewards", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetTransactions()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetTransactions", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetChallenges()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetChallenges", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetBeers()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBeers", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetLeaderboards(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetLeaderboards", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetTastingNote(int beerId)
	
	{
		var arguments = new object[] { beerId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetTastingNote", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.PutTastingNote(int beerId, global::ValsaNo.Models.TastingNotes notes)
	
	{
		// Explicit copy of PutTastingNote; the argument order and Type array must stay in step
		// with the public method.
		var arguments = new object[] { beerId, notes };
		var func = requestBuilder.BuildRestResultFuncForMethod("PutTastingNote", new Type[] { typeof(int), typeof(global::ValsaNo.Models.TastingNotes) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetBeerRatings()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBeerRatings", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.PutBeerRating(int beerId, KeyValuePair<int, int> rating)
	
	{
		// Explicit copy of PutBeerRating; the boxed KeyValuePair is again a copy of the caller's
		// value.
		var arguments = new object[] { beerId, rating };
		var func = requestBuilder.BuildRestResultFuncForMethod("PutBeerRating", new Type[] { typeof(int), typeof(KeyValuePair<int, int>) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetBadgeItems(Guid badgeId)
	
	{
		// Explicit copy of GetBadgeItems with the boxed Guid.
		var arguments = new object[] { badgeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBadgeItems", new Type[] { typeof(Guid) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetCheckInCode(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetCheckInCode", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.GetOLOOrderingUrl(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetOLOOrderingUrl", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.ILoyaltyService.SendReferral(global::ValsaNo.Models.LoyaltyReferral referral)
	
	{
		// Explicit copy of SendReferral; last member of the ILoyaltyService implementation.
		var arguments = new object[] { referral };
		var func = requestBuilder.BuildRestResultFuncForMethod("SendReferral", new Type[] { typeof(global::ValsaNo.Models.LoyaltyReferral) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
        }
        /// <summary>
        /// Implements IStoreService, whose calls are keyed by a store id except for two. GetStores
        /// takes a bool, and GetComingSoonStores takes nothing.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class ValsaNoServicesIStoreService: global::ValsaNo.Services.IStoreService
        {
            
	/// <inheritdoc />
	public HttpClient Client { get; }
	/// <summary>
	/// Readonly builder shared by all seven methods and their explicit counterparts.
	/// </summary>
	readonly IRequestBuilder requestBuilder;
	
	/// <inheritdoc />
	public ValsaNoServicesIStoreService(HttpClient client, IRequestBuilder requestBuilder)
	{
		Client = client;
		this.requestBuilder = requestBuilder;
	}
    
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetStores(bool internationalStores)
	
	{
		// The bool is boxed into slot zero. Both true and false are passed as they are, and this
		// code attaches no meaning to either.
		var arguments = new object[] { internationalStores };
		// typeof(bool) selects the one-parameter GetStores signature; the singular GetStore below
		// is a separate name.
		var func = requestBuilder.BuildRestResultFuncForMethod("GetStores", new Type[] { typeof(bool) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetStore(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetStore", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetComingSoonStores()
	
	{
		// No arguments, so both the object array and the Type array are empty.
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetComingSoonStores", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetBeers(int storeId)
	
	{
		// The name GetBeers also appears on ILoyaltyService with no parameters. Here the Type
		// array holding int picks the one-parameter signature, so name and types must be kept
		// together.
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBeers", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetFood(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetFood", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetEvents(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetEvents", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	public Task<HttpResponseMessage> GetAlcohol(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetAlcohol", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IStoreService.GetStores(bool internationalStores)
	
	{
		// Explicit implementation reached through an IStoreService reference; same boxed bool and
		// lookup as the public GetStores.
		var arguments = new object[] { internationalStores };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetStores", new Type[] { typeof(bool) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IStoreService.GetStore(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetStore", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IStoreService.GetComingSoonStores()
	
	{
		var arguments = new object[] {};
		var func = requestBuilder.BuildRestResultFuncForMethod("GetComingSoonStores", new Type[] {  });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IStoreService.GetBeers(int storeId)
	
	{
		// Explicit copy of GetBeers(int); its lookup carries typeof(int) like the public version.
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetBeers", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IStoreService.GetFood(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetFood", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IStoreService.GetEvents(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetEvents", new Type[] { typeof(int) });
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
	
            
	/// <inheritdoc />
	Task<HttpResponseMessage> global::ValsaNo.Services.IStoreService.GetAlcohol(int storeId)
	
	{
		var arguments = new object[] { storeId };
		var func = requestBuilder.BuildRestResultFuncForMethod("GetAlcohol", new Type[] { typeof(int) });
		// Last explicit implementation of IStoreService; casts the delegate's result to
		// Task<HttpResponseMessage> just as every other method does.
		return (Task<HttpResponseMessage>)func(Client, arguments);
	}
        }
    }
}
#pragma warning restore
