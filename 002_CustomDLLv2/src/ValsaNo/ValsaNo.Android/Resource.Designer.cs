#pragma warning disable 1591

namespace ValsaNo.Droid {
    
    
    /// <summary>
    ///  Designer-generated class for application resources.
    /// </summary>
    public partial class Resource {
        
        static Resource() { Android.Runtime.ResourceIdManager.UpdateIdValues(); }
    }
}
#pragma warning restore 1591
