#pragma warning disable 1591

namespace ValsaNo.Droid {
    
    
    /// <summary>
    ///  Designer-generated class for application resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public class Resource {
        
        static Resource() { Android.Runtime.ResourceIdManager.UpdateIdValues(); }
    }
}
#pragma warning restore 1591
