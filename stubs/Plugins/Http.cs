// Stand-ins for Fusillade (request priorities) and ModernHttpClient (the platform's HTTP handler).
using System.Net.Http;

namespace Fusillade
{
    public enum Priority { Explicit = 0, Speculative = 10, Background = 20, UserInitiated = 100 }
}

namespace ModernHttpClient
{
    // On the phone this hands requests to the OS's HTTP stack; here the managed handler does the work.
    public class NativeMessageHandler : HttpClientHandler { }
}
