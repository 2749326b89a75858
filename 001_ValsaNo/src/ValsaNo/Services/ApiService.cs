using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Fusillade;
using Microsoft.AppCenter.Crashes;

namespace ValsaNo.Services
{
  /// <summary>
  /// ApiService for a given type.
  /// Refit wants an interface to bind against, so we use that.
  /// </summary>
  /// <typeparam name="T">The type of the Refit interface.</typeparam>
  public class ApiService<T> : IApiService<T>, IDisposable
  {
    private Lazy<T> _background;
    private readonly Dictionary<Priority, System.Net.Http.HttpClient> _clients
    = new Dictionary<Priority, System.Net.Http.HttpClient>();
    private const string _debugCategory = "API";
    private const string _headerNameAccessToken = "access-token";
    private const string _headerNameClientId = "client-id";
    private const string _headerNameTelemetry = "x-context";
    private const string _headerNameInstallationId = "x-install-id";
    private Lazy<T> _speculative;
    private Lazy<T> _userInitiated;


    public ApiService(bool requiresAuth = false)
    {
      T createClient(Priority priority)
      {
        // The base address is read from the preference when the client is built, so changing the
        // setting only affects clients created afterwards.
        var httpClient = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler())
        {
          BaseAddress = new Uri(Xamarin.Essentials.Preferences.Get("UseDevServer", false, "Settings") ? ValsaNo.App.Configuration.CellarAPIEndPointDev : ValsaNo.App.Configuration.CellarAPIEndPoint)
        };

        try
        {
          // Create telemetry and pass it on as a header.
          httpClient.DefaultRequestHeaders.Add(_headerNameTelemetry, generateTelemetryString());

          // Also, send the installation id.
          var installationIdTask = Microsoft.AppCenter.AppCenter.GetInstallIdAsync();
          // Blocking wait on the install id; any failure is swallowed by the catch below, so the
          // request headers are optional and client creation still proceeds.
          installationIdTask.Wait();
          if (installationIdTask.IsCompleted && !installationIdTask.IsFaulted
          && installationIdTask.Result != null)
            httpClient.DefaultRequestHeaders.Add(_headerNameInstallationId,
            installationIdTask.Result.Value.ToString());
        }
        catch
        {
        }

        // Configure authentication details if required.
        if (requiresAuth)
          setAuthenticationDetails(httpClient, priority);

        // Only clients actually built are registered here, so authentication updates and disposal
        // touch just the priorities already requested. Each Lazy runs this once, so the key is
        // never added twice within one set of Lazies.
        _clients.Add(priority, httpClient);

        return Refit.RestService.For<T>(httpClient, new Refit.RefitSettings() { ContentSerializer = new Refit.NewtonsoftJsonContentSerializer() });
      }

      // Kept as a field so makeClients can build fresh Lazies that capture the same requiresAuth
      // value.
      this.createClient = createClient;
      makeClients();
    }

    private Func<Priority, T> createClient;

    // Instanitate each of the clients on demand.
    private void makeClients()
    {
      // Each priority gets its own client, created on the first GetService call for it.
      _userInitiated = new Lazy<T>(() => createClient(Priority.UserInitiated));
      _background = new Lazy<T>(() => createClient(Priority.Background));
      _speculative = new Lazy<T>(() => createClient(Priority.Speculative));
    }

    /// <summary>
    /// Provide access to the underlying service.
    /// In the case of the Cellar API we use a vendor library
    /// called Refit to provide an interface. The interface relies
    /// on an underlying client for all transport. This method
    /// can be used to access the individual Refit transport for
    /// execution of operations.
    /// </summary>
    /// <returns>The service.</returns>
    public T GetService(Priority priority = Priority.UserInitiated)
    {
      // Any other priority, such as Explicit, is served by the user-initiated client.
      switch (priority)
      {
        case Priority.Speculative:
          return this._speculative.Value;

        case Priority.Background:
          return this._background.Value;

        case Priority.UserInitiated:
        default:
          return this._userInitiated.Value;
      }
    }

    /// <summary>
    /// Update the authentication details all clients.
    /// </summary>
    public void UpdateAuthenticationDetails()
    {
      foreach (var client in _clients)
        setAuthenticationDetails(client.Value, client.Key);
    }

    /// <summary>
    /// Update the endpoint of all clients to the configured server URL.
    /// </summary>
    /// <param name="serverUrl">Server URL.</param>
    public void UpdateServerEndpoint(string serverUrl = null)
    {
      // a client that has sent a request keeps its address: new ones are made on demand for the chosen server
      _clients.Clear();
      makeClients();
    }

    public void Dispose()
    {
      foreach (var client in _clients.Values)
        client.Dispose();
    }

    /// <summary>
    /// Set the HTTP authentication headers, if able.
    /// </summary>
    /// <param name="client">Http Client.</param>
    private void setAuthenticationDetails(System.Net.Http.HttpClient client, Priority priority = Priority.Explicit)
    {
      // With no token, both values below are null and the headers are removed.
      var loyaltyToken = UserAuthority.Current.Token;

      Func<string, string, bool> headerEditor = (headerName, headerValue) =>
               {
           try
           {
             // Removing before adding replaces the header instead of adding a second value.
             if (client.DefaultRequestHeaders.Contains(headerName))
               client.DefaultRequestHeaders.Remove(headerName);

             // A null value leaves the header removed, so signing out clears it.
             if (headerValue != null)
               client.DefaultRequestHeaders.Add(headerName, headerValue);
           }
           catch
           {
             // On failure the header may already have been removed and is not restored.
             return false;
           }
           return true;
         };

      headerEditor(_headerNameClientId, loyaltyToken?.cardNumber);
      headerEditor(_headerNameAccessToken, loyaltyToken?.accessToken);
    }

    /// <summary>
    /// Generates a description of the platform, manufacturer, model and idiom
    /// of the specific phone, sent along with requests.
    /// </summary>
    /// <returns>A string class describing the current device</returns>
    private string generateTelemetryString()
    {
      try
      {
        var builder = new System.Text.StringBuilder();
        builder.AppendFormat("{0}|", Xamarin.Essentials.DeviceInfo.Platform);
        builder.AppendFormat("{0}|", Xamarin.Essentials.DeviceInfo.Manufacturer);
        builder.AppendFormat("{0}|", Xamarin.Essentials.DeviceInfo.Model);
        builder.AppendFormat("{0}", Xamarin.Essentials.DeviceInfo.Idiom);

        // Four fields joined by '|' with no trailing separator, for example
        // "Platform|Manufacturer|Model|Idiom", then Base64-encoded.
        return Utility.Base64Encode(builder.ToString());
      }
      catch (Exception ex)
      {
        Crashes.TrackError(ex, new Dictionary<string, string> { { @"ErrorLocation", "ValsaNo.Services.ApiService.generateTelemetryString()" } });
        // The caller then adds the header with an empty value.
        return string.Empty;
      }
    }
  }
}
