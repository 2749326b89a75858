/*
 * Builds the patch notes popup in code: notes and version-history panels, shown alternately via
 * ShowList, above close and toggle buttons.
 */
using System;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ValsaNo.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Shared.Modals
{
    public partial class PatchNotesPage
    {
        PatchNotesPage PatchNotesPopup;
        StackLayout popupContent, notesContent, listContent;
        ListView noteList, historyList;

        private void InitializeComponent()
        {
	        PatchNotesPopup = this;
	        popupContent = new StackLayout();
	        notesContent = new StackLayout();
	        noteList = new ListView();
	        listContent = new StackLayout();
	        historyList = new ListView();
	        var headerLabel = new Label();
	        var noteListFrame = new Frame();
	        var historyLabel = new Label();
	        var contentWrapper = new StackLayout();
	        var dismissBtn = new Button();

	        BackgroundColor = (Color)Application.Current.Resources["BlackTrans"];
	        Resources.Add("inverse", new InvertBooleanConverter());
	        
	        Animation = new ScaleAnimation
	        {
				PositionIn = global::Rg.Plugins.Popup.Enums.MoveAnimationOptions.Center,
				PositionOut = global::Rg.Plugins.Popup.Enums.MoveAnimationOptions.Center,
				ScaleIn = 1.25,
				ScaleOut = 0.75,
				DurationIn = 200,
				DurationOut = 150,
				EasingIn = Easing.SinOut,
				EasingOut = Easing.SinIn,
				HasBackgroundAnimation = true,
			};
			
			popupContent.HorizontalOptions = LayoutOptions.Fill;
			popupContent.VerticalOptions = LayoutOptions.Fill;
			popupContent.Margin = new Thickness((double)Application.Current.Resources["Spacing4x"]);
			
			notesContent.HorizontalOptions = LayoutOptions.CenterAndExpand;
			notesContent.VerticalOptions = LayoutOptions.CenterAndExpand;
			notesContent.Spacing = 5;
			notesContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowList", converter: (IValueConverter) Resources["inverse"]));
			
			headerLabel.Style = (Style)Application.Current.Resources["SectionHeaderTitle"];
			headerLabel.FontSize = (double)Application.Current.Resources["ActionArrowL"];
			headerLabel.SetBinding(Label.TextProperty, new Binding("ActiveNote.versionTitle"));
			headerLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
			headerLabel.HorizontalTextAlignment = TextAlignment.Center;
			headerLabel.Margin = new Thickness(0);
			notesContent.Children.Add(headerLabel);
			
			noteListFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Bg");
			noteListFrame.Padding = new Thickness((double)Application.Current.Resources["Spacing1x"]);
			noteListFrame.Margin = new Thickness((double)Application.Current.Resources["Spacing2x"]);
			noteListFrame.VerticalOptions = LayoutOptions.FillAndExpand;
			noteListFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
			noteListFrame.CornerRadius = 10;
			noteList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("ActiveNote.points"));
			
			noteList.HasUnevenRows = true;
			noteList.SelectionMode = ListViewSelectionMode.None;
			noteList.VerticalOptions = LayoutOptions.FillAndExpand;
			noteList.HorizontalOptions = LayoutOptions.FillAndExpand;
			noteList.BackgroundColor = Color.Transparent;
			noteList.SeparatorColor = Color.Transparent;
			noteList.Margin = new Thickness(0);

			var noteStyle = new Style(typeof(Label))
			{
				BasedOn = (Style)Application.Current.Resources["SectionBodyText"]
			};
			noteStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Application.Current.Resources["FontSizeBody"] });
			noteStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Application.Current.Resources["RobotoBold"] });
			Resources.Add("NoteStyle", noteStyle);

			var subNoteStyle = new Style(typeof(Label))
			{
				BasedOn = noteStyle
			};
			subNoteStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Application.Current.Resources["FontSizeS"] });
			subNoteStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Application.Current.Resources["RobotoLight"] });
			Resources.Add("SubNoteStyle", subNoteStyle);

			var noteBullet = new Style(typeof(Label))
			{
				BasedOn = (Style)Application.Current.Resources["SectionBodyText"]
			};
			noteBullet.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Application.Current.Resources["FontSizeXS"] });
			noteBullet.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Application.Current.Resources["FontAwesomeSolid"] });
			noteBullet.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF111" });
			noteBullet.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness((double)Application.Current.Resources["Spacing1x"]) });
			noteBullet.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			Resources.Add("NoteBullet", noteBullet);

			var subNoteBullet = new Style(typeof(Label))
			{
				BasedOn = noteBullet
			};
			subNoteBullet.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Application.Current.Resources["FontSizeTinyLabel"] });
			subNoteBullet.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Application.Current.Resources["FontAwesome"] });
			Resources.Add("SubNoteBullet", subNoteBullet);

			var subNoteMargin = new Thickness
			{
				Left = (double)Application.Current.Resources["Spacing2x"],
				Top = (double)Application.Current.Resources["Spacing0x"]
			};
			Resources.Add("SubNoteMargin", subNoteMargin);

			noteList.ItemTemplate = CreateNoteCellTemplate();

			noteListFrame.Content = noteList;
			notesContent.Children.Add(noteListFrame);
			
			listContent.HorizontalOptions = LayoutOptions.CenterAndExpand;
			listContent.VerticalOptions = LayoutOptions.CenterAndExpand;
			listContent.Spacing = 5;
			listContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowList"));
			
			historyLabel.Style = (Style)Application.Current.Resources["SectionHeaderTitle"];
			historyLabel.FontSize = (double)Application.Current.Resources["FontSizeXL"];
			historyLabel.Text = "Version History";
			historyLabel.VerticalOptions = LayoutOptions.StartAndExpand;
			historyLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
			historyLabel.HorizontalTextAlignment = TextAlignment.Center;
			historyLabel.Margin = new Thickness (0);
			listContent.Children.Add(historyLabel);
			
			historyList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("PatchHistory"));
			historyList.SelectionMode = ListViewSelectionMode.None; 
			historyList.VerticalOptions = LayoutOptions.Center;
			historyList.HorizontalOptions = LayoutOptions.FillAndExpand;
			historyList.BackgroundColor = Color.Transparent;
			historyList.SeparatorColor = Color.Transparent;
			historyList.Margin = new Thickness(0);
			historyList.ItemTemplate = CreatePatchNoteTemplate();
			listContent.Children.Add(historyList);
			
			popupContent.Children.Add(notesContent);
			popupContent.Children.Add(listContent);
			
			contentWrapper.Orientation = StackOrientation.Horizontal;
			contentWrapper.HorizontalOptions = LayoutOptions.CenterAndExpand;
			contentWrapper.VerticalOptions = LayoutOptions.End;
			contentWrapper.Margin = new Thickness((double)Application.Current.Resources["Spacing2x"]);
			
			dismissBtn.Style = (Style)Application.Current.Resources["BorderedButtonLarge"];
			dismissBtn.Text = "CLOSE";
			dismissBtn.Clicked += Dismiss_Clicked;
			contentWrapper.Children.Add(dismissBtn);

			var versionsBtn = new Button { Style = (Style)Application.Current.Resources["BorderedButtonLarge"] };
			versionsBtn.SetBinding(Button.TextProperty, "ToggleListText");
			versionsBtn.Clicked += Versions_Clicked;
			contentWrapper.Children.Add(versionsBtn);
			
			popupContent.Children.Add(contentWrapper);
	        
	        Content = popupContent; // parent container for the entire popup
        }

        #region Overrides
		protected override bool OnBackgroundClicked ()
		{
			// False keeps background taps from closing the popup.
			return false;
		}        
        #endregion
	    }
}
