/*
 * Reads the bundled faq.json asset, deserializes it into a RawFAQ and exposes it flattened as
 * faqCollection. The load starts unawaited from the constructor, so bindings first see an empty
 * collection and learn of the result through OnPropertyChanged and viewUpdatedCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ValsaNo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class FAQViewModel : BaseViewModel
    {
        public IEnumerable<FAQItem> faqCollection { get; set; }
        public FAQViewModel()
        {
            faqCollection = Enumerable.Empty<FAQItem>();

            LoadFAQData();
        }

        /// <summary>
        /// async void because a constructor cannot await. Any read or parse exception is caught
        /// here, so the empty collection stays, and the finally block still marks the model ready.
        /// </summary>
        private async void LoadFAQData()
        {
            try
            {
                using (var stream = await FileSystem.OpenAppPackageFileAsync("faq.json"))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var rawFAQs = JsonConvert.DeserializeObject<RawFAQ>(await reader.ReadToEndAsync());

                        faqCollection = new FlattenedFAQ(rawFAQs);
                        OnPropertyChanged(nameof(faqCollection));

                        viewUpdatedCommand?.Execute(null);
                    }
                }
            }
            catch(Exception)
            {

            }
            finally
            {
                IsBusy = false;
                IsInitialized = true;
            }
        }
    }
}
