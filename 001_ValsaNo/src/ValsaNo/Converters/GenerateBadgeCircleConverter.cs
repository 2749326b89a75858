/*
 * Builds the arc scales for a Syncfusion circular gauge that shows a loyalty badge's progress,
 * either as one continuous arc or as one gap-separated segment per level. When generateCircle is
 * given an existing gauge, the scale holding a MarkerPointer and the first annotation are kept as
 * templates before the gauge is cleared. Background, filled and partial arcs are then added
 * through getScale, and per-level labels are cloned through getNewAnnotation.
 */
using Syncfusion.SfGauge.XForms;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ValsaNo.Models;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    public class GenerateBadgeCircleConverter : IValueConverter
    {
        /// <summary>
        /// Without a gauge argument a new SfCircularGauge is created, so the result holds only the
        /// arcs built for this badge.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            return generateCircle(null, value as LoyaltyBadge);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static ObservableCollection<Scale> generateCircle(SfCircularGauge tierCircle, LoyaltyBadge badge)
        {
            // Returns null, not an empty collection, when there is no badge or it has no level
            // list.
            if (badge?.levels == null) return null; // nothing to do
            if (tierCircle == null)
                tierCircle = new SfCircularGauge();

            Color bgColor = Color.FromHex("#302d2a");   // default to dark theme
            Color completedColor = Color.FromHex("#50A684");
            Color filledInCompletedColor = Color.FromHex("#FFFFFF");

            // The three lookups run in order, so if one resource is missing or is not a Color, the
            // exception skips the rest and those colors keep their defaults.
            try
            {
                // Use app themed colors if available
                bgColor = (Color)Application.Current.Resources["BgOverlay2"];
                completedColor = (Color)Application.Current.Resources["AccentAlt"];
                filledInCompletedColor = (Color)Application.Current.Resources["Accent"];
            }
            catch(Exception ex)
            {
                // no big deal
            }

            // Captured before the clear below, which would otherwise drop the scale that carries
            // the progress marker.
            Scale centerScale = tierCircle.Scales
                .FirstOrDefault(s => s.Pointers != null
                    && s.Pointers.Any(p => p is MarkerPointer));

            MarkerPointer centerScaleMarker = (centerScale?.Pointers.FirstOrDefault(p => p is MarkerPointer)) as MarkerPointer;
            GaugeAnnotation baseAnnotation = tierCircle.Annotations.FirstOrDefault();

            tierCircle.Scales.Clear();
            tierCircle.Annotations.Clear();

            if (centerScale != null)
            {
                // centerScaleMarker is non-null here because centerScale was chosen for holding a
                // MarkerPointer.
                centerScaleMarker.Color = completedColor;   // adjust the completed color too
                tierCircle.Scales.Add(centerScale); // make sure we still have the gauge circle in the center
            }

            if (badge == null) return tierCircle.Scales; // nothing to do
            if (badge.levels == null) return tierCircle.Scales;

            // A finished badge gets one full 360-degree ring in the filled color and no marker.
            if (badge.currentProgress == badge.progressMax)
            {
                centerScale?.Pointers.Clear(); // remove the pointer at 0,
                tierCircle.Scales.Add(getScale(0, 360, filledInCompletedColor));
                return tierCircle.Scales;
            }

            if (badge.levels?.Count() == 1 || badge.progressMax == 0)
            {
                tierCircle.Scales.Add(getScale(0, 360, bgColor));
                // A progressMax of 0 gives a full ring instead of dividing by zero; otherwise
                // progress 3 of 12 gives 3/12*360 = 90 degrees.
                double sweepAngle = (badge.progressMax == 0) ? 360 : (double)badge.currentProgress / (double)badge.progressMax * 360;
                tierCircle.Scales.Add(getScale(0, sweepAngle, completedColor));
                if (centerScaleMarker != null)
                {
                    centerScale.StartValue = 0;
                    centerScale.EndValue = badge.progressMax;
                    centerScale.StartAngle = 0;
                    centerScale.SweepAngle = sweepAngle;
                    centerScaleMarker.Value = badge.currentProgress;
                }
                return tierCircle.Scales;
            }

            // per level - split equally with gaps
            double segmentSize = (360 / badge?.levels?.Count()) ?? 1;
            double gap = 5;
            double totalSegment = 0;    //total size of all (background) segments
            int prevEnd = 0;       // previous level end
            double endAngle = gap; // track the end angle of the last completed color

            foreach (LoyaltyBadgeLevel level in badge.levels.OrderBy(l => l.progressMax))
            {
                // Each segment's share is its threshold span over the badge maximum; with maximum
                // 10 and levels 3, 6 and 10 the segments are 108, 108 and 144 degrees.
                segmentSize = (level.progressMax - prevEnd) / (double)badge.progressMax * 360;
                // Each arc starts one gap past the running total and is drawn 2*gap shorter,
                // leaving 10 degrees between neighbours.
                double startAngle = gap + totalSegment; // set start of the segment
                if (badge.currentProgress >= level.progressMax || level.progressMax == 0)
                {
                    tierCircle.Scales.Add(getScale(startAngle, segmentSize - (2 * gap), filledInCompletedColor));

                    // Set the pointer to the end of the segment if we don't know we'll be setting the current progress later
                    if(centerScaleMarker != null)
                    {
                        endAngle = startAngle + segmentSize - (2 * gap);
                    }
                }
                else
                {
                    tierCircle.Scales.Add(getScale(startAngle, segmentSize - (2 * gap), bgColor));
                    if (badge.currentProgress > prevEnd)
                    {
                        // Partial fill is proportional within the level: progress 4, prevEnd 3 and
                        // threshold 6 give 108*(1/3)-10 = 26 degrees; negative results are clamped
                        // to 0.
                        double v = segmentSize * (((double)badge.currentProgress - prevEnd) / (level.progressMax - prevEnd)) - (2 * gap);
                        v = (v > 0 ? v : 0);
                        tierCircle.Scales.Add(getScale(startAngle, v, completedColor));

                        if (centerScaleMarker != null)
                        {
                            endAngle = startAngle + v;
                        }
                    }
                    if (baseAnnotation != null)
                    {
                        // The label shows the level threshold unless fewer than 2 points remain,
                        // when it is empty; the angle puts it at the segment's end in the rotated
                        // frame.
                        tierCircle.Annotations.Add(getNewAnnotation(baseAnnotation, badge.progressMax - badge.currentProgress < 2 ? "" : level.progressMax.ToString(), ((startAngle + 270) % 360) + segmentSize - (2 * gap)));
                    }
                }

                totalSegment += segmentSize;
                prevEnd = level.progressMax;
            }

            // The center scale is normalised to 0..1 and sweeps from 270 by endAngle, so a marker
            // at 1 sits at the end of the last filled arc.
            if(centerScaleMarker != null)
            {
                centerScale.StartValue = 0;
                centerScale.EndValue = 1;
                centerScale.StartAngle = 270;
                centerScale.SweepAngle = endAngle;
                centerScaleMarker.Value = 1;
            }

            return tierCircle.Scales;
        }

        /// <summary>
        /// Adds 270 and wraps at 360, so an input of 0 lands on the gauge's 270-degree position and
        /// 100 becomes 10.
        /// </summary>
        static Scale getScale(double start, double size, Color color)
        {
            //rotate into scale-100 reference
            double start100 = (start + 270) % 360;
            return new Scale
            {
                StartAngle = start100,
                SweepAngle = size,
                ScaleStartOffset = 0.7,
                ScaleEndOffset = 0.86,
                ShowLabels = false,
                ShowTicks = false,
                RimColor = color
            };
        }

        static GaugeAnnotation getNewAnnotation(GaugeAnnotation sourceAnnotation, string title, double angle)
        {
            // create a copy of the annotation and its label
            GaugeAnnotation a = new GaugeAnnotation { Offset = sourceAnnotation.Offset, Angle = angle };
            Label source = sourceAnnotation.View as Label;
            // Only a Label view is copied, with its font and alignment; any other view type leaves
            // the new annotation without a view.
            a.View = source == null ? null : new Label { FontSize = source.FontSize, FontFamily = source.FontFamily, HorizontalTextAlignment = source.HorizontalTextAlignment, VerticalTextAlignment = source.VerticalTextAlignment };
            Label label = a.View as Label;
            if (label != null)
            {
                label.Text = title;
                // Text color comes from the application's Fg resource.
                label.TextColor = (Color)Application.Current.Resources["Fg"];
            }

            return a;
        }
    }
}
