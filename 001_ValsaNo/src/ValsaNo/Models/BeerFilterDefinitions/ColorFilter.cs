/*
 * Defines the color filter, a multi-select list of four beer colors plus a clear option, each
 * shown with an image, and the option type that matches a beer by its color name.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    public class ColorFilter : BaseBeerFilter
    {
        public ColorFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.Color;
            selectionMode = BeerFilterMode.MultiSelect;
            isAvailable = true;
            name = "Color";

            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new ColorFilterOption(-1, optionUpdated, BeerColor.Dark, "","Clear Color Filter"),
                new ColorFilterOption(0, optionUpdated, BeerColor.Light, "beerColorLight.png", "Light"),
                new ColorFilterOption(1, optionUpdated, BeerColor.Amber, "beerColorAmber.png", "Amber"),
                new ColorFilterOption(2, optionUpdated, BeerColor.Brown, "beerColorBrown.png", "Brown"),
                new ColorFilterOption(3, optionUpdated, BeerColor.Dark, "beerColorDark.png", "Dark"),
            };
        }
    }

    public class ColorFilterOption : BeerFilterOption
    {
        public BeerColor value { get; set; }

        /// <summary>
        /// Takes the first word of the display name: "Light" gives "Light", and "Clear Color
        /// Filter" gives "Clear".
        /// </summary>
        public override string optionTag => name.Split(' ')[0];

        public ColorFilterOption(int index, Command updateCommand,
            BeerColor color, string imagePath, string displayName)
            : base(updateCommand)
        {
            id = index;
            value = color;
            name = displayName;
            hasImage = true;
            imageUrl = imagePath;
            isMultiSelect = true;
        }

        /// <summary>
        /// Compares the beer's colorName with the enum member's name, exactly and case-sensitively,
        /// so BeerColor.Amber matches only "Amber".
        /// </summary>
        public override bool passFail(Beer beer)
        {
            return beer.colorName == value.ToString();
        }
    }
}
