/*
 * Builds the template for each challenge item: a thinly bordered frame around a three-column grid.
 * The grid has an icon cell on the left, a badge image stretching across the middle and an action
 * arrow on the right. The left cell shows either the item's icon glyph or, when multiComplete is
 * true, a ringed count label; the same flag switches between the two. Tapping anywhere on the
 * frame runs the page view model's ItemSelected command with the item. All colours, sizes and
 * styles are read from the application's resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using ValsaNo.Services;

using ValsaNo.ViewModels;
using Xamarin.Essentials;

namespace ValsaNo.Views.Challenges
{
	public partial class ChallengeDetailPage : ZENVARIXContentPage
	{
		public DataTemplate LoadDataTemplate()
		{

			// The factory builds a fresh view tree whenever the list asks for content, so no
			// control is shared between items.
			return new DataTemplate(() =>
			{
				Frame holderFrame = new Frame
				{
					CornerRadius = 0,
					BorderColor = (Color)Application.Current.Resources["BgOverlay2"],
					Padding = 1,
					BackgroundColor = (Color)Application.Current.Resources["BgOverlay2"],
					Margin = new Thickness((double)Application.Current.Resources["Spacing1x"]),
					HasShadow = false
				};

				var gridTapGesture = new TapGestureRecognizer();
				// The binding's source is the page, so the path reaches the page's view model
				// instead of the item; the parameter binding with path "." hands over the item
				// itself.
				gridTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
					path: "BindingContext.ItemSelected",
					source: this));
				gridTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(
					path: "."));
				holderFrame.GestureRecognizers.Add(gridTapGesture);

				// Grids

				Grid mainGrid = new Grid
				{
					HeightRequest = (double)Application.Current.Resources["IconM"],
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnSpacing = 0
				};

				mainGrid.SetBinding(Grid.BackgroundColorProperty,
					new Binding(path: "BgColor"));

				// Both outer columns are IconM wide and the star column takes what is left. With
				// an IconM of 40 on a 320-wide grid, the image column gets 240.
				mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength((double)Application.Current.Resources["IconM"]) });
				mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
				mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength((double)Application.Current.Resources["IconM"]) });

				Label mainCount = new Label
				{
					Style = (Style)Application.Current.Resources["IconFont"],
					FontSize = (double)Application.Current.Resources["ActionArrowL"],
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(mainCount, 0);

				mainCount.SetBinding(Label.TextProperty,
					new Binding(path: "icon"));
				mainCount.SetBinding(Label.TextColorProperty,
					new Binding(path: "iconColor"));
				mainCount.SetBinding(IsVisibleProperty,
					new Binding(path: "multiComplete", mode: BindingMode.Default,
						converter: Application.Current.Resources["inverse"] as IValueConverter));
				mainGrid.Children.Add(mainCount);

				// multiCount label
				Frame multiCountFrame = new Frame
				{
					Style = (Style)Application.Current.Resources["BorderedFrame"],
					HorizontalOptions = LayoutOptions.Center,
					Padding = 2.5,
					CornerRadius = 15,
					HasShadow = false
				};

				// The count frame has no column set, so it takes column 0 and sits over the icon
				// label. The inverse converter hides that label whenever this frame shows.
				multiCountFrame.SetBinding(IsVisibleProperty,
					new Binding(path: "multiComplete"));
				multiCountFrame.SetBinding(BackgroundColorProperty,
					new Binding(path: "iconColor"));
				multiCountFrame.SetBinding(Frame.BorderColorProperty,
					new Binding(path: "BgColor"));

				Frame multiCountIconFrame = new Frame
				{
					Style = (Style)Application.Current.Resources["BorderedFrame"],
					Padding = (Thickness)Application.Current.Resources["multiCountPadding"],
					HorizontalOptions = LayoutOptions.Center,
					CornerRadius = 15,
					HasShadow = false
				};
				// These colours are the reverse of the outer frame's, which is filled with
				// iconColor and edged with BgColor, so the count sits inside a ring of the icon
				// colour.
				multiCountIconFrame.SetBinding(BackgroundColorProperty,
					new Binding(path: "BgColor"));
				multiCountIconFrame.SetBinding(Frame.BorderColorProperty,
					new Binding(path: "iconColor"));

				Label multiCountLabel = new Label
				{
					Style = (Style)Application.Current.Resources["IconFont"],
					FontSize = (double)Application.Current.Resources["FontSizeL"],
					FontFamily= (string)Application.Current.Resources["AntonioBold"],
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(multiCountLabel, 0);

				// A count of 3 shows as "3x".
				multiCountLabel.SetBinding(Label.TextProperty,
					new Binding(path: "count",
						stringFormat: "{0}x"));
				multiCountLabel.SetBinding(Label.TextColorProperty,
					new Binding(path: "iconColor"));

				multiCountIconFrame.Content = multiCountLabel;

				multiCountFrame.Content = multiCountIconFrame;
				mainGrid.Children.Add(multiCountFrame);

				//Badge image

				CachedImage badgeImage = new CachedImage
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetColumn(badgeImage, 1);

				badgeImage.SetBinding(CachedImage.SourceProperty,
					new Binding(path: "imageURL"));

				// The item supplies its own FFImageLoading transformations for the badge image.
				badgeImage.SetBinding(CachedImage.TransformationsProperty,
					new Binding(path: "imageTransforms"));
				mainGrid.Children.Add(badgeImage);


				// Action arrow
				Label actionArrow = new Label
				{
					Style = Application.Current.Resources["CellActionArrow"] as Style,
					FontSize = (double)Application.Current.Resources["ActionArrowL"],
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(actionArrow, 2);

				// Only the arrow's colour follows the item, through its TextColor.
				actionArrow.SetBinding(Label.TextColorProperty,
					new Binding(path: "TextColor"));

				mainGrid.Children.Add(actionArrow);

				holderFrame.Content = mainGrid;

				return holderFrame;
			});

		}
	}
}
