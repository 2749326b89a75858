/*
 * Builds in code the item templates for the patch notes list, looking up styles and sizes by key.
 * Each note cell shows a bullet and the bound note text, followed by a nested bindable layout of
 * sub-notes that is visible only when the item's hasSubPoints is true. Resources are resolved each
 * time a cell is created, so they must exist by then.
 */
using Xamarin.Forms;

namespace ValsaNo.Views.Shared.Modals
{
    public partial class PatchNotesPage
    {
        /// <summary>
        /// Checks the page's own dictionary before the application's, so a page entry overrides an
        /// application entry with the same key; returns null when neither has the key.
        /// </summary>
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
                // Binding paths resolve against each item's BindingContext, so items must expose
                // note, subPoints and hasSubPoints.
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
                // Each sub-point gets a row from CreateSubNoteTemplate, which also binds to a note
                // property on that sub-item.
                BindableLayout.SetItemTemplate(subPoints, CreateSubNoteTemplate());

                var content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness((double)FindResource("Spacing1_5x"))
                };
                content.Children.Add(noteRow);
                content.Children.Add(subPoints);

                // Wrapped in a ViewCell, unlike the sub-note template, which returns a bare layout
                // as BindableLayout expects.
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
