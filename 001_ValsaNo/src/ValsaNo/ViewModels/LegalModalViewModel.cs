/*
 * Builds the list the licences modal binds to. The current store's legal text comes first when it
 * is not blank, followed by fixed notices for the bundled libraries in a set order. ShowList and
 * ShowButton are constant values for the page's bindings.
 */
using System.Collections.Generic;

namespace ValsaNo.ViewModels
{
    /// <summary>
    /// The licences of the libraries the app is built with, and the current store's legal text when it has one
    /// </summary>
    public class LegalModalViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled once in the constructor. Later changes to the list raise no change notification.
        /// </summary>
        public List<LicenseItem> licenses { get; set; }

        public bool ShowList => false;
        public bool ShowButton => true;

        public LegalModalViewModel()
        {
            Title = "Licenses";
            licenses = new List<LicenseItem>();

            // Legal text made only of whitespace counts as none, so no empty store entry appears.
            if (!string.IsNullOrWhiteSpace(App.currentStoreLegalText))
                licenses.Add(new LicenseItem { owner = App.currentStoreName, license = App.currentStoreLegalText });

            licenses.Add(new LicenseItem { owner = "Xamarin.Forms, Xamarin.Essentials (Microsoft)", license = LicenseItem.MIT });
            licenses.Add(new LicenseItem { owner = "Newtonsoft.Json (James Newton-King)", license = LicenseItem.MIT });
            licenses.Add(new LicenseItem { owner = "Refit (.NET Foundation)", license = LicenseItem.MIT });
            licenses.Add(new LicenseItem { owner = "Polly (App vNext)", license = "New BSD License. Redistribution and use in source and binary forms, with or without modification, are permitted provided that the copyright notice, this list of conditions and the disclaimer are retained." });
            licenses.Add(new LicenseItem { owner = "Rg.Plugins.Popup, FFImageLoading, Xamarin.Forms.GoogleMaps, MonkeyCache", license = LicenseItem.MIT });
            licenses.Add(new LicenseItem { owner = "Syncfusion Essential Studio", license = "Used under the Syncfusion Community License." });
        }
    }

    /// <summary>
    /// One row of the modal: who the notice covers and the text shown for it.
    /// </summary>
    public class LicenseItem
    {
        /// <summary>
        /// Shared by every MIT-licensed entry, so those rows show identical wording.
        /// </summary>
        public const string MIT = "MIT License. Permission is hereby granted, free of charge, to any person obtaining a copy of this software, to deal in the software without restriction, provided the copyright notice and this permission notice are included. THE SOFTWARE IS PROVIDED \"AS IS\", WITHOUT WARRANTY OF ANY KIND.";

        public string owner { get; set; }
        public string license { get; set; }
    }
}
