// Stand-in for the HTML-to-PDF converter the product used: no HTML-to-PDF library that runs on
// net48 under Mono is served here, so this writes a real, minimal PDF (PDF 1.4, standard Helvetica,
// WinAnsi text) holding the text of the HTML: tags are dropped, block elements and <br> become line
// breaks, table cells are separated by " | ", long lines wrap and the text flows over A4 pages.
// Layout, styles and images of the HTML are not reproduced.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace framework_library
{
    /// <summary>
    /// Writes the text of an HTML document as a minimal PDF.
    /// </summary>
    internal static class HtmlPdfWriter
    {
        private const float fontSize = 10f, leading = 13f, margin = 50f;
        private const int portraitChars = 95, landscapeChars = 140;

        /// <summary>
        /// The PDF bytes for the HTML's text, with the header and footer text on each page.
        /// </summary>
        public static byte[] Write(string html, string headerText, string footerText, bool landscape, string title)
        {
            float pageWidth = landscape ? 842f : 595f, pageHeight = landscape ? 595f : 842f;
            int lineChars = landscape ? landscapeChars : portraitChars;
            List<string> lines = Wrap(HtmlToLines(html ?? string.Empty), lineChars);
            int bodyTop = (int)(pageHeight - margin - (string.IsNullOrEmpty(headerText) ? 0 : 2 * leading));
            int bodyBottom = (int)(margin + (string.IsNullOrEmpty(footerText) ? 0 : 2 * leading));
            int linesPerPage = Math.Max(1, (int)((bodyTop - bodyBottom) / leading));

            List<string> pages = new List<string>();
            for (int start = 0; start < Math.Max(lines.Count, 1); start += linesPerPage)
            {
                StringBuilder content = new StringBuilder();
                if (!string.IsNullOrEmpty(headerText)) AppendLine(content, headerText, margin, pageHeight - margin);
                float y = bodyTop;
                for (int i = start; i < Math.Min(start + linesPerPage, lines.Count); i++, y -= leading)
                    AppendLine(content, lines[i], margin, y);
                if (!string.IsNullOrEmpty(footerText)) AppendLine(content, footerText, margin, margin);
                pages.Add(content.ToString());
            }

            // Objects: 1 catalog, 2 page tree, 3 font, 4 information, then a page and its content
            // stream for each page.
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages.Count; p++) kids.Append(5 + 2 * p).Append(" 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids.ToString().Trim() + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            objects.Add("<< /Title (" + Escape(title ?? string.Empty) + ") /Producer (framework) /CreationDate (D:" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ") >>");
            for (int p = 0; p < pages.Count; p++)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Number(pageWidth) + " " + Number(pageHeight) + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (6 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + Latin1.GetByteCount(pages[p]) + " >>\nstream\n" + pages[p] + "\nendstream");
            }

            using (MemoryStream stream = new MemoryStream())
            {
                List<long> offsets = new List<long>();
                WriteText(stream, "%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(stream.Position);
                    WriteText(stream, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                long xref = stream.Position;
                StringBuilder trailer = new StringBuilder();
                trailer.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
                foreach (long offset in offsets) trailer.Append(offset.ToString("0000000000", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                trailer.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R /Info 4 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
                WriteText(stream, trailer.ToString());
                return stream.ToArray();
            }
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private static void WriteText(Stream stream, string text)
        {
            byte[] bytes = Latin1.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void AppendLine(StringBuilder content, string text, float x, float y)
        {
            content.Append("BT /F1 ").Append(Number(fontSize)).Append(" Tf ").Append(Number(x)).Append(' ').Append(Number(y))
                .Append(" Td (").Append(Escape(text)).Append(") Tj ET\n");
        }

        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Escapes a PDF string; characters outside Latin-1 become '?'.
        /// </summary>
        private static string Escape(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '(' || c == ')') escaped.Append('\\').Append(c);
                else if (c < 32) escaped.Append(' ');
                else if (c > 255) escaped.Append('?');
                else escaped.Append(c);
            }
            return escaped.ToString();
        }

        /// <summary>
        /// The text lines of the HTML: head, scripts and styles dropped, line breaks at block
        /// elements and &lt;br&gt;, " | " between table cells, entities decoded, spaces collapsed.
        /// </summary>
        internal static List<string> HtmlToLines(string html)
        {
            string text = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<!--.*?-->", "", RegexOptions.Singleline);
            text = Regex.Replace(text, @"[\r\n\t]+", " ");
            text = Regex.Replace(text, @"</t[dh]\s*>", " | ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<br\s*/?>|</?(p|div|tr|table|h[1-6]|li|ul|ol|section|header|footer)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]+>", "");
            text = HttpUtility.HtmlDecode(text);
            List<string> lines = new List<string>();
            foreach (string raw in text.Split('\n'))
            {
                string line = Regex.Replace(raw, @"\s+", " ").Trim();
                if (line.EndsWith("|")) line = line.TrimEnd('|', ' ');
                if (line.Length == 0 && (lines.Count == 0 || lines[lines.Count - 1].Length == 0)) continue;
                lines.Add(line);
            }
            while (lines.Count > 0 && lines[lines.Count - 1].Length == 0) lines.RemoveAt(lines.Count - 1);
            return lines;
        }

        private static List<string> Wrap(List<string> lines, int width)
        {
            List<string> wrapped = new List<string>();
            foreach (string line in lines)
            {
                string rest = line;
                while (rest.Length > width)
                {
                    int cut = rest.LastIndexOf(' ', width);
                    if (cut <= 0) cut = width;
                    wrapped.Add(rest.Substring(0, cut).TrimEnd());
                    rest = rest.Substring(cut).TrimStart();
                }
                wrapped.Add(rest);
            }
            return wrapped;
        }
    }
}
