/*
 * Holds four flags, ShowUE, ShowGH, ShowDD and ShowWD, for a view to bind to; the constructor sets
 * none, so each starts false.
 */
using ValsaNo.Models;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace ValsaNo.ViewModels
{
    public class DeliverySelectionViewModel
    {
        public bool ShowUE { get; set; }
        public bool ShowGH { get; set; }
        public bool ShowDD { get; set; }
        public bool ShowWD { get; set; }

        public DeliverySelectionViewModel()
        {
        }
    }
}
