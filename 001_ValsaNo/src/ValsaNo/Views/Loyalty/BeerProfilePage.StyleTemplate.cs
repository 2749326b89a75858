/*
 * Builds the view tree for one style entry on the beer profile page, most likely a list or
 * template item whose BindingContext is a single style object. Background, text colour and title
 * come from that item's properties. A tap runs a command taken from the page-level BeerProfile
 * element and passes the item along. A header row holds the title and an arrow, and an underline
 * sits below it.
 */
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
    {
        #region LoadDataTemplate

        /// <summary>
        /// Each call builds a fresh, unshared tree, which suits a DataTemplate factory. The casts
        /// on resource lookups throw if a key is missing or holds another type.
        /// </summary>
        internal object LoadStyleTemplate ()
        {
            StackLayout ret = new StackLayout {
                Spacing = (double) App.Current.Resources[ "Spacing0x" ]
            } ;
            ret.SetBinding ( VisualElement.BackgroundColorProperty , new Binding ( "BgColor" ) ) ;

            TapGestureRecognizer tap = new TapGestureRecognizer ( ) ;
            // Setting the source to BeerProfile makes the path resolve against that element's
            // BindingContext rather than the item's own, which has no such command.
            tap.SetBinding ( TapGestureRecognizer.CommandProperty , new Binding ( "BindingContext.ViewStyleCommand" , source: BeerProfile ) ) ;
            // The path "." passes the whole bound item as the command parameter.
            tap.SetBinding ( TapGestureRecognizer.CommandParameterProperty , new Binding ( "." ) ) ;
            ret.GestureRecognizers.Add ( tap ) ;

            var header = new StackLayout {
                Style = (Style) Application.Current.Resources[ "SectionHeader" ],
                Padding = new Thickness ( (double) Application.Current.Resources[ "Spacing0x" ] )
            } ;
            {
                Label styleLabel = new Label {
                    Style = (Style) Application.Current.Resources[ "SectionHeaderTitle" ] ,
                    FontFamily = (string) Application.Current.Resources[ "RobotoMedium" ] ,
                    FontSize = (double) Application.Current.Resources[ "FontSizeBody" ] ,
                    VerticalOptions = LayoutOptions.Center
                } ;
                styleLabel.SetBinding ( Label.TextColorProperty , new Binding ( "TextColor" ) ) ;
                // Binding paths are case-sensitive, so "style" must match the item property's
                // exact casing.
                styleLabel.SetBinding ( Label.TextProperty , new Binding ( "style" ) ) ;
                header.Children.Add ( styleLabel ) ;

                Label icon = new Label {
                    Style = (Style) Application.Current.Resources[ "CellActionArrow" ] ,
                    HorizontalOptions = LayoutOptions.EndAndExpand ,
                    VerticalOptions = LayoutOptions.CenterAndExpand ,
                    FontSize = (double) Application.Current.Resources[ "FontSizeBody" ] ,
                    Margin = new Thickness ( (double) Application.Current.Resources[ "Spacing1x" ] )
                } ;
                icon.SetBinding ( Label.TextColorProperty , new Binding ( "TextColor" ) ) ;
                header.Children.Add ( icon ) ;
            }
            ret.Children.Add ( header ) ;

            BoxView underline = new BoxView {
                Style = (Style) Application.Current.Resources[ "SectionHeaderUnderline" ]
            } ;
            // A dynamic resource is used here, so the colour follows later changes to
            // "BgOverlay2". The lookups above read their values only once.
            underline.SetDynamicResource ( BoxView.ColorProperty , "BgOverlay2" ) ;
            ret.Children.Add ( underline ) ;

            return ret ;
        }

        #endregion
    }
}
