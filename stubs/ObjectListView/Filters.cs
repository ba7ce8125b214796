// Stand-in for the ObjectListView library (BrightIdeasSoftware): the row filter and the renderer
// that highlights what it matched, written from their callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace BrightIdeasSoftware
{
    /// <summary>Decides which model objects the list shows.</summary>
    public interface IModelFilter
    {
        bool Filter(object modelObject);
    }

    /// <summary>Keeps the rows where the text of some shown column contains one of the given strings (case ignored).</summary>
    public class TextMatchFilter : IModelFilter
    {
        private readonly ObjectListView listView;
        private readonly string[] texts;

        private TextMatchFilter(ObjectListView listView, string[] texts)
        {
            this.listView = listView;
            this.texts = texts ?? new string[0];
        }

        public static TextMatchFilter Contains(ObjectListView olv, params string[] texts)
        {
            return new TextMatchFilter(olv, texts);
        }

        public bool Filter(object modelObject)
        {
            foreach (OLVColumn column in listView.ShownColumns)
            {
                if (FindMatches(column.GetStringValue(modelObject)).Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>Start and length of each match in the text, in order, not overlapping.</summary>
        internal List<CharacterRange> FindMatches(string cellText)
        {
            List<CharacterRange> ranges = new List<CharacterRange>();
            if (string.IsNullOrEmpty(cellText))
                return ranges;
            CompareInfo compare = CultureInfo.CurrentCulture.CompareInfo;
            foreach (string text in texts)
            {
                if (string.IsNullOrEmpty(text))
                    continue;
                int start = 0;
                while (start < cellText.Length)
                {
                    int index = compare.IndexOf(cellText, text, start, CompareOptions.IgnoreCase);
                    if (index < 0)
                        break;
                    ranges.Add(new CharacterRange(index, text.Length));
                    start = index + text.Length;
                }
            }
            ranges.Sort((a, b) => a.First.CompareTo(b.First));
            List<CharacterRange> merged = new List<CharacterRange>();
            foreach (CharacterRange r in ranges)
            {
                if (merged.Count > 0)
                {
                    CharacterRange last = merged[merged.Count - 1];
                    if (r.First < last.First + last.Length)
                    {
                        int end = Math.Max(last.First + last.Length, r.First + r.Length);
                        merged[merged.Count - 1] = new CharacterRange(last.First, end - last.First);
                        continue;
                    }
                }
                merged.Add(r);
            }
            return merged;
        }
    }

    /// <summary>Draws the text of a cell; the list uses it for every cell when set as DefaultRenderer.</summary>
    public abstract class BaseRenderer
    {
        internal abstract void DrawText(Graphics g, Rectangle bounds, string text, Font font, Color foreColor, StringFormat format);
    }

    /// <summary>Draws cell text with the parts matched by a TextMatchFilter on a highlight.</summary>
    public class HighlightTextRenderer : BaseRenderer
    {
        private readonly TextMatchFilter filter;
        private static readonly Color FillColor = Color.FromArgb(255, 240, 120);
        private static readonly Color FrameColor = Color.FromArgb(230, 160, 0);

        public HighlightTextRenderer(TextMatchFilter filter)
        {
            this.filter = filter;
        }

        internal override void DrawText(Graphics g, Rectangle bounds, string text, Font font, Color foreColor, StringFormat format)
        {
            List<CharacterRange> matches = filter == null ? new List<CharacterRange>() : filter.FindMatches(text);
            // MeasureCharacterRanges takes at most 32 ranges.
            if (matches.Count > 32)
                matches.RemoveRange(32, matches.Count - 32);
            if (matches.Count > 0)
            {
                using (StringFormat measure = (StringFormat)format.Clone())
                using (SolidBrush fill = new SolidBrush(FillColor))
                using (Pen frame = new Pen(FrameColor))
                {
                    measure.SetMeasurableCharacterRanges(matches.ToArray());
                    foreach (Region region in g.MeasureCharacterRanges(text, font, bounds, measure))
                    {
                        RectangleF r = region.GetBounds(g);
                        region.Dispose();
                        if (r.Width <= 0)
                            continue;
                        g.FillRectangle(fill, r.X, r.Y, r.Width, r.Height);
                        g.DrawRectangle(frame, r.X, r.Y, r.Width - 1, r.Height - 1);
                    }
                }
            }
            using (SolidBrush brush = new SolidBrush(foreColor))
                g.DrawString(text, font, brush, bounds, format);
        }
    }
}
