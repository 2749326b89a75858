/*
 * Keeps the app's release notes as an in-code list of PatchNote entries, newest version first,
 * each holding bullet points that may nest one level of sub-points. versionHasNotes lets callers
 * ask whether a given version string has an entry before showing notes. The list is a public
 * static field, so any code can read or change it, and every lookup sees those changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValsaNo.Models.PatchNotes
{
    /// <summary>
    /// A static holder: nothing here needs creating, and the list is built on first use of the
    /// class.
    /// </summary>
    public static class PatchNoteList
    {
        /// <summary>
        /// Uses an exact, case-sensitive match against each entry's version: "4.1" matches, while
        /// "4.1.0" or "v4.1" do not. A null argument matches nothing because every entry sets a
        /// version, and an emptied list gives false.
        /// </summary>
        public static bool versionHasNotes(string version)
        {
            return updateHistory.Any(pn => pn.version == version);
        }

        /// <summary>
        /// Entries are listed newest first; to add notes for a release, insert a PatchNote whose
        /// version string equals the one versionHasNotes will be asked about.
        /// </summary>
        public static List<PatchNote> updateHistory = new List<PatchNote>
        {
            new PatchNote()
            {
                // This string feeds both the lookup and the title, which reads "v4.2 Update
                // Notes".
                version = "4.2",
                points = new List<PatchBulletPoint>()
                {
                    new PatchBulletPoint()
                    {
                        // A heading point whose detail lines sit in subPoints, so hasSubPoints is
                        // true for it.
                        note = "Online Ordering!",
                        subPoints = new List<PatchBulletPoint>()
                        {
                            new PatchBulletPoint() { note = "Now you can order some of your favorite items online for pick up!"},
                            new PatchBulletPoint() { note = "Staying in? We also partnered with third party delivery services such as Uber Eats, Grub Hub and more to get ZENVARIX delivered to your door!"},
                        }
                    },

                }
            },
            new PatchNote()
            {
                version = "4.1",
                points = new List<PatchBulletPoint>()
                {
                    new PatchBulletPoint()
                    {
                        // An entry may hold several heading points, each with its own sub-points;
                        // a point may also stand alone with no subPoints list.
                        note = "Check-In to your local ZENVARIX!",
                        subPoints = new List<PatchBulletPoint>()
                        {
                            new PatchBulletPoint() { note = "Rotate your phone to landscape mode to see a brand-new quick check in screen."},
                            new PatchBulletPoint() { note = "Log in, make sure the correct store is shown and hit the check in button, that's it!"}
                        }
                    },
                    new PatchBulletPoint()
                    {
                        note = "Track Badge progress more effectively",
                        subPoints = new List<PatchBulletPoint>()
                        {
                             new PatchBulletPoint() { note = "Check out the new \"Contributing Items\" button on the badge details screen to see what items count towards progress."}
                        }
                    },
                    new PatchBulletPoint()
                    {
                        note = "Help support a deserving cause with the ZENVARIX Gives Back Initiative",
                        subPoints = new List<PatchBulletPoint>()
                        {
                            new PatchBulletPoint() { note = "Look for the new \"ZENVARIX Gives Back\" tag on the beer list to find participating beers."}
                        }
                    },
                    new PatchBulletPoint() { note = "Ongoing stability and bug fixes"}
                }
            },
            new PatchNote()
            {
                version = "4.0",
                points = new List<PatchBulletPoint>()
                {
                    new PatchBulletPoint()
                    {
                        // No subPoints list is set here, so it stays null and hasSubPoints reports
                        // false for this point.
                        note = "The entire app UI has been overhauled to make navigation quick and easy"
                    },
                    new PatchBulletPoint()
                    {
                        note = "Rewards tracking has been updated",
                        subPoints = new List<PatchBulletPoint>()
                        {
                            new PatchBulletPoint() { note = "We've done away with the Tokens system, now your progress is tracked directly in dollars spent to make things more clear."},
                            new PatchBulletPoint() { note = "Don't worry you haven't lost any progress, rewards went from 150 Tokens to $75."},
                            new PatchBulletPoint() { note = "If you are signed into the app you can now easily track this rewards progress at the top of the home screen."},
                        }
                    },
                    new PatchBulletPoint()
                    {
                        note = "The Find a Beer filter interface has been rebuilt from the ground up.",
                        subPoints = new List<PatchBulletPoint>()
                        {
                            new PatchBulletPoint() { note = "A quick select filter to select bottles or drafts has been added to the top of the screen."},
                            new PatchBulletPoint() { note = "Swipe from the right to access the new filter interface with more options than before."},
                            new PatchBulletPoint() { note = "Any filters you set will now be automatically saved when you close the app."},
                        }
                    },
                     new PatchBulletPoint()
                    {
                        note = "Shake for random beer is back!",
                    },
                    new PatchBulletPoint()
                    {
                        note = "Your Beer Profile has been expanded with new features",
                        subPoints = new List<PatchBulletPoint>()
                        {
                            new PatchBulletPoint() { note = "Loyalty Badges have returned for completing various challenges."},
                            new PatchBulletPoint() { note = "Check your ranking at the local zenvarix against other avid beer drinkers."},
                            new PatchBulletPoint() { note = "Your entire history of unique beers tried is easily accessible."},
                        }
                    },
                }
            }
        };
    }
}
