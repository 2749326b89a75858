/*
 * Models release notes as a version with nested bullet points.
 */
using System.Collections.Generic;

namespace ValsaNo.Models
{
    public class PatchNote : SelectableListItem
    {
        public string version { get; set; }
        /// <summary>
        /// A version of "4.2" gives "v4.2 Update Notes".
        /// </summary>
        public string versionTitle { get { return "v" + version + " Update Notes"; } }
        public List<PatchBulletPoint> points { get; set; }
    }

    public class PatchBulletPoint
    {
        public string note { get; set; }
        public List<PatchBulletPoint> subPoints { get; set; }
        /// <summary>
        /// False when subPoints is null or empty.
        /// </summary>
        public bool hasSubPoints { get { return subPoints?.Count > 0; } }
    }
}
