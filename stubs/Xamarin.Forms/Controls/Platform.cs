// Stand-in for Xamarin.Forms.Shapes and Xamarin.Forms.PlatformConfiguration(.AndroidSpecific): the namespaces the app imports.
namespace Xamarin.Forms
{
    public interface IConfigPlatform { }
}

namespace Xamarin.Forms.Shapes
{
    /// <summary>
    /// Unlike Xamarin.Forms, Shape here has no Fill or Stroke.
    /// </summary>
    public abstract class Shape : View { }
    public sealed class Ellipse : Shape { }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
}
