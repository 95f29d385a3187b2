using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using Tools;
using System.Windows;
using System.Windows.Media;
using System.Text;
using System.Text.RegularExpressions;

namespace TELRELOR.View.Chat
{
    public partial class UserRichTextBox : RichTextBox
    {
        public string Content
        {
            set
            {
                MatchCollection mc = Regex.Matches(value, "\\\\u[0-9a-fA-F]{4}");
                // Integer division halves the match count, so 5 escapes give 2 × 25 = 50 pixels
                // added to the width.
                imgAllWidth = (mc.Count / 2) * 25;
                this.Document = BLL.StrToFlwoDoc(value);
            }
        }

        public UserRichTextBox()
        {
            InitializeComponent();
            this.Loaded += (sender, args) => { this.AdjustSizeByConent(); };
        }

        private double imgAllWidth = 0;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            AdjustSizeByConent();
        }

        public void AdjustSizeByConent()
        {
            FormattedText ft = GetFormattedText(this.Document);
            int maxWidth = 230;
            // Text width plus 20 is clamped between MinWidth and MaxWidth, and the image width is
            // added on top. Beyond 230 the box wraps: a width of 250 with images gives a height of
            // (250/230 + 1) × 27 = 54 and a width of 230, while without images the line count
            // multiplies the formatted text height.
            this.Width = Math.Min(this.MaxWidth, Math.Max(this.MinWidth, ft.WidthIncludingTrailingWhitespace + 20)) + imgAllWidth;
            if (this.Width > maxWidth)
            {
                if (imgAllWidth > 0)
                {
                    this.Height = (((int)this.Width / maxWidth) + 1) * 27;
                }
                else
                {
                    this.Height = (((int)this.Width / maxWidth) + 1) * ft.Height;
                }
                this.Width = maxWidth;
            }
        }

        // Gets a FormattedText version of the data within the doc
        private static FormattedText GetFormattedText(FlowDocument doc)
        {
            // Starts from the document-wide font, then overrides each run's character range so the
            // measured width reflects per-run formatting.
            FormattedText ft = new FormattedText(GetText(doc),
            System.Globalization.CultureInfo.CurrentCulture, doc.FlowDirection,
            new Typeface(doc.FontFamily, doc.FontStyle,
            doc.FontWeight, doc.FontStretch), doc.FontSize, doc.Foreground);

            int position = 0;
            foreach (var te in GetRunsAndParagraphs(doc))
            {
                Run r = te as Run;
                if (r != null)
                {
                    int length = r.Text.Length;
                    ft.SetFontFamily(r.FontFamily, position, length);
                    ft.SetFontSize(r.FontSize, position, length);
                    ft.SetFontStretch(r.FontStretch, position, length);
                    ft.SetFontStyle(r.FontStyle, position, length);
                    ft.SetFontWeight(r.FontWeight, position, length);
                    ft.SetForegroundBrush(r.Foreground, position, length);
                    ft.SetTextDecorations(r.TextDecorations, position, length);
                    position += length;
                }
                else
                {
                    // Paragraphs and line breaks advance by the newline length, the same text
                    // GetText appends for them, which keeps each position aligned with the string.
                    position += Environment.NewLine.Length;
                }
            }
            return ft;
        }

        // Gets all Runs, Paragraphs and LineBreaks from the doc
        private static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
        {
            TextPointer position = doc.ContentStart;
            // Walks every context position and yields an element when its end tag comes next, so a
            // Run is returned before the Paragraph that contains it.
            while (position != null && position.CompareTo(doc.ContentEnd) <= 0)
            {
                if (position.GetPointerContext(LogicalDirection.Forward)
                 == TextPointerContext.ElementEnd)
                {
                    Run run = position.Parent as Run;
                    if (run != null)
                        yield return run;
                    else
                    {
                        Paragraph para = position.Parent as Paragraph;
                        if (para != null)
                            yield return para;
                        else
                        {
                            LineBreak linebreak = position.Parent as LineBreak;
                            if (linebreak != null)
                                yield return linebreak;
                        }
                    }
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
        }

        // Concatenates all text from all Runs and Paragraphs in the doc
        private static string GetText(FlowDocument doc)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var te in GetRunsAndParagraphs(doc))
            {
                Run r = te as Run;
                // Each element that is not a Run becomes one newline, so a paragraph end starts a
                // new measured line.
                sb.Append(r == null ? Environment.NewLine : r.Text);
            }
            return sb.ToString();
        }
    }
}
