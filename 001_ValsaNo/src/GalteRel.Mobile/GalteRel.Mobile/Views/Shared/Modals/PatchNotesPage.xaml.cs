using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatchNotesPage : PopupPage
    {
        private bool isCurrentPatchNotes;

        public PatchNotesPage()
        {
            InitializeComponent();
            noteList.ItemSelected += OnSelectionChanged_PatchNote;
        }

        private void OnSelectionChanged_PatchNote(object sender, SelectedItemChangedEventArgs e)
        {
            if (e?.SelectedItem is null)
            {
                return;
            }

            var patchNotes = e.SelectedItem as PatchNotes;
            if (patchNotes.isCurrentPatch != true)
            {
                PatchNotes.IsCurrentPatchNotes = false;
                Navigation.PushAsync( new PatchNotesPage());
                ((ListView) sender).SelectedItem = null;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (isCurrentPatchNotes)
            {
                popupContent.IsVisible = true;                
                notesContent.IsVisible = true;
                historyList.IsVisible = false;
            }
            else
            {
                popupContent.IsVisible = true;
                notesContent.IsVisible = false;
                historyList.IsVisible = true;
                DisableLayout(popupContent);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (!this.isCurrentPatchNotes)
            {
                this.isCurrentPatchNotes = true;
            }

            return false;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

        private DataTemplate CreateNoteCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var noteBullet = new Label
                {
                    Style = (Style)FindResource("NoteBullet")
                };

                var noteText = new Label
                {
                    Style = (Style)FindResource("NoteStyle")
                };
                noteText.SetBinding(Label.TextProperty, "note");

                var noteRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                noteRow.Children.Add(noteBullet);
                noteRow.Children.Add(noteText);

                var subPoints = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = (Thickness)FindResource("SubNoteMargin")
                };
                subPoints.SetBinding(BindableLayout.ItemsSourceProperty, "subPoints");
                subPoints.SetBinding(VisualElement.IsVisibleProperty, "hasSubPoints");
                BindableLayout.SetItemTemplate(subPoints, CreateSubNoteTemplate());

                var content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = (Thickness)FindResource("Spacing1_5x")
                };
                content.Children.Add(noteRow);
                content.Children.Add(subPoints);

                return new ViewCell
                {
                    View = content
                };
            });
        }

        private DataTemplate CreateSubNoteTemplate()
        {
            return new DataTemplate(() =>
            {
                var subNoteBullet = new Label
                {
                    Style = (Style)FindResource("SubNoteBullet")
                };

                var subNoteText = new Label
                {
                    Style = (Style)FindResource("SubNoteStyle")
                };
                subNoteText.SetBinding(Label.TextProperty, "note");

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                row.Children.Add(subNoteBullet);
                row.Children.Add(subNoteText);

                return row;
            });
        }
    }
}
