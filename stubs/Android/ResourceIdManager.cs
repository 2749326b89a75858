// Stand-in for the Android runtime (Mono.Android): ResourceIdManager. On the phone it fixes up the generated
// Resource ids of referenced libraries; here there are no resources, so it only records that it ran.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static bool Updated { get; private set; }

        /// <summary>
        /// Mono.Android remaps resource ids here; this stub only sets Updated.
        /// </summary>
        public static void UpdateIdValues() => Updated = true;
    }
}
