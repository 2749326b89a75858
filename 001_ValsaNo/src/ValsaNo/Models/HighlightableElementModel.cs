using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    /// <summary>
    /// The elements a highlight action colors, with the timing of the highlight and what runs with and after it
    /// </summary>
    public class HighlightableElementModel
    {
        public List<VisualElement> backgrounds { get; set; }
        public List<Label> labels { get; set; }
        public List<Frame> frames { get; set; }
        public List<Button> buttons { get; set; }
        public SelectableListItem listItem { get; set; }
        public int animationTime { get; set; } = 150;
        public bool? runParallel { get; set; } = true;
        public List<Task> transitions { get; set; }
        public Action callback { get; set; }
        public Color? bgHighlight { get; set; }
        public Color? fgHighlight { get; set; }
    }
}
