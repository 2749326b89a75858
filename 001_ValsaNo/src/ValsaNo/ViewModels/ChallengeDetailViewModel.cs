/*
 * Exposes a loyalty challenge to its detail view and turns its progress into arc segments for a
 * circular gauge. The segments are built once in the constructor, so later changes to the
 * challenge do not redraw them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ValsaNo.Models;
using Syncfusion.SfGauge.XForms;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class ChallengeDetailViewModel : BaseViewModel
    {
        public Challenge Challenge { get; set; }
        public ObservableCollection<Scale> ProgressCircleScales { get; set; }

        /// <summary>
        /// Needs a non-null Challenge; incomplete challenges use BgUnderlay2 and complete ones use
        /// Accent.
        /// </summary>
        public Color rewardsUnderlineColor
        {
            get
            {
                if (!Challenge.complete)
                    return (Color)Application.Current.Resources["BgUnderlay2"];
                else
                    return (Color)Application.Current.Resources["Accent"];
            }
        }

        public Command<ChallengeItem> ItemSelected { get; set; }
        public Command<ChallengeItem> RewardSelected { get; set; }

        public ChallengeDetailViewModel(Challenge loyaltyChallenge)
        {
            Challenge = loyaltyChallenge;
            ProgressCircleScales = new ObservableCollection<Scale>(GetCircleScales());
        }

        /// <summary>
        /// Splits the circle into progressTotal equal slots, each 5 degrees short with 2.5 degrees
        /// of margin on both sides; with a total of 4 the interval is 90, so slot 1 starts at 92.5
        /// and sweeps 85. Slots below progress get Accent, the rest BgOverlay2.
        /// </summary>
        private List<Scale> GetCircleScales()
        {
            List<Scale> localScales = new List<Scale>();

            // A zero or negative total gives no segments and avoids dividing by zero.
            if (Challenge.progressTotal <= 0) return localScales;

            double intervalSize = 360.0 / Challenge.progressTotal;
            for (int i = 0; i < Challenge.progressTotal; i++)
            {
                Color color = Challenge.progress > i ? (Color)Application.Current.Resources["Accent"] : (Color)Application.Current.Resources["BgOverlay2"];

                localScales.Add(getScale(intervalSize * i + 2.5, intervalSize - 5, color));
            }

            // A completed challenge appends progressCount extra HighlightAlt2 segments over the
            // first slots.
            if(Challenge.complete && Challenge.progressCount > 0)
            {
                for(int i = 0; i < Challenge.progressCount; i++)
                {
                    localScales.Add(getScale(intervalSize * i + 2.5, intervalSize - 5, (Color)Application.Current.Resources["HighlightAlt2"]));
                }
            }

            return localScales;
        }

        private Scale getScale(double start, double size, Color color)
        {
            // Shifts each start by 270 degrees, wrapping at 360, so 92.5 becomes 2.5.
            double startFix = (start + 270) % 360;
            return new Scale
            {
                StartAngle = startFix,
                SweepAngle = size,
                RimThickness = (double)Application.Current.Resources["Spacing2x"],
                RadiusFactor = 0.86,
                ShowLabels = false,
                ShowTicks = false,
                RimColor = color
            };
        }

        /// <summary>
        /// Only awaits the reward request; its result is not kept.
        /// </summary>
        public async System.Threading.Tasks.Task EnsureRewardsState()
        {           
            await loyaltyService.GetRewardsAsync(Challenge.complete);
        }
    }
}
