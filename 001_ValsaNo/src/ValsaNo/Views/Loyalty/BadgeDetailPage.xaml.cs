/*
 * Shows a loyalty badge's details and draws its progress as a circular gauge. Each constructor
 * sets the view model as the binding context, then passes its badge and the `badgeProgress`
 * control to `GenerateBadgeCircleConverter.generateCircle`. The `randomBadge` handler redraws the
 * same gauge with a badge from `getRandomBadge`, which returns the fixed `getTestBadge` when it
 * draws zero levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.SfGauge.XForms;
using ValsaNo.Models;
using ValsaNo.Converters;
using ValsaNo.Views.Loyalty;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BadgeDetailPage : ZENVARIXContentPage
    {
        private BadgeDetailViewModel viewModel;

        public BadgeDetailPage(BadgeDetailViewModel viewModel) : base ()
        {
            this.InitializeComponent();
            // The gauge is drawn only after `InitializeComponent`, because that call creates
            // `badgeProgress`.
            this.BindingContext = this.viewModel = viewModel;
            GenerateBadgeCircleConverter.generateCircle(badgeProgress, viewModel.badge);
        }
        
        public BadgeDetailPage()
        {
            InitializeComponent();
            // With no view model supplied, the page binds to a new, empty badge.
            LoyaltyBadge badge = new LoyaltyBadge();
            this.viewModel = new BadgeDetailViewModel(badge);
            this.BindingContext = viewModel;
            GenerateBadgeCircleConverter.generateCircle(badgeProgress, badge);

        }

        // Method for testing different badges, sets gauge to random value for testing
        public void randomBadge(System.Object sender, System.EventArgs e)
        {
            GenerateBadgeCircleConverter.generateCircle(badgeProgress, getRandomBadge());
        }

        public static LoyaltyBadge getRandomBadge() {
            List<int> progressMaxes = new List<int>();
            Random rn = new Random();
            // The count is 0 to 5, since the upper bound is exclusive.
            int count = rn.Next(0, 6);
            if (count == 0) {
                return getTestBadge();
            }
            for (int i = 0; i < count; i++) {
                int number = rn.Next(10, 100);
                // Draws again on a repeat, so the level maxima are distinct values from 10 to 99,
                // kept in draw order rather than sorted.
                while (progressMaxes.Contains(number)) {
                    number = rn.Next(10, 100);
                }
                progressMaxes.Add(number);
            }
            int max = progressMaxes.Max();
            // Progress runs from 1 to max minus 1. For example, maxima 40 and 72 give progress
            // from 1 to 71.
            var randomBadge = new LoyaltyBadge() {
                currentProgress = rn.Next(1, max),
                levels = new List<LoyaltyBadgeLevel>()
            };
            var levels = new List<LoyaltyBadgeLevel>();
            foreach (int level in progressMaxes)
            {
                levels.Add(new LoyaltyBadgeLevel(){
                    progressMax = level
                });
            }
            randomBadge.levels = levels.AsEnumerable();
            return randomBadge;
        }

        public static LoyaltyBadge getTestBadge() {
            // Progress runs from 1 to 49, so it can pass the 10 and 25 levels but never reaches
            // 50.
            return new LoyaltyBadge() {
                currentProgress = new Random().Next(1, 50),
                levels = new List<LoyaltyBadgeLevel>() {
                    new LoyaltyBadgeLevel() {
                        progressMax = 10
                    },
                    new LoyaltyBadgeLevel() {
                        progressMax = 25
                    },
                    new LoyaltyBadgeLevel() {
                        progressMax = 50
                    }
                }
            };
        }
    }
}
