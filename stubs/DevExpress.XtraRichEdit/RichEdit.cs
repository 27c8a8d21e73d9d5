// Stand-in for DevExpress.XtraRichEdit (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// RichEditDocumentServer keeps a document of paragraphs built from appended plain text and RTF pieces,
// with a paragraph alignment each, and writes it out as RTF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    /// <summary>A rich text document without a user interface.</summary>
    public class RichEditDocumentServer : IDisposable
    {
        public RichEditDocumentServer() { Document = new Document(); }
        public Document Document { get; private set; }
        public string RtfText { get { return Document.RtfText; } set { Document.RtfText = value; } }
        public string Text { get { return Document.Text; } set { Document.Text = value; } }
        public void Dispose() { }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum ParagraphAlignment { Left, Right, Center, Justify }

    /// <summary>A stretch of the document, in characters of its plain text.</summary>
    public class DocumentRange
    {
        internal DocumentRange(int start, int length) { Start = new DocumentPosition(start); Length = length; End = new DocumentPosition(start + length); }
        public DocumentPosition Start { get; private set; }
        public DocumentPosition End { get; private set; }
        public int Length { get; private set; }
    }

    public class DocumentPosition
    {
        internal DocumentPosition(int offset) { ToInt = offset; }
        internal int ToInt { get; private set; }
        public override string ToString() { return ToInt.ToString(); }
    }

    /// <summary>Paragraph formatting; null settings leave the paragraphs as they are.</summary>
    public class ParagraphProperties
    {
        internal ParagraphProperties(IList<Paragraph> paragraphs) { Paragraphs = paragraphs; }
        internal IList<Paragraph> Paragraphs { get; private set; }
        ParagraphAlignment? alignment;
        public ParagraphAlignment? Alignment
        {
            get { return alignment; }
            set { alignment = value; if (Paragraphs != null) foreach (Paragraph p in Paragraphs) p.OwnAlignment = value; }
        }
    }

    /// <summary>One paragraph: its text pieces (plain or RTF) and its alignment.</summary>
    public class Paragraph
    {
        readonly Document document;
        internal readonly List<KeyValuePair<bool, string>> Pieces = new List<KeyValuePair<bool, string>>();
        internal Paragraph(Document document) { this.document = document; }
        internal ParagraphAlignment? OwnAlignment { get; set; }

        public ParagraphAlignment Alignment
        {
            get { return OwnAlignment ?? document.DefaultParagraphProperties.Alignment ?? ParagraphAlignment.Left; }
            set { OwnAlignment = value; }
        }

        internal string PlainText { get { return string.Concat(Pieces.Select(p => p.Key ? Document.RtfToPlain(p.Value) : p.Value)); } }
        public DocumentRange Range { get { return document.RangeOf(this); } }
        public int Index { get { return document.Paragraphs.IndexOf(this); } }
    }

    public class ParagraphCollection : IEnumerable<Paragraph>
    {
        readonly List<Paragraph> items;
        internal ParagraphCollection(List<Paragraph> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public Paragraph this[int index] { get { return items[index]; } }
        public int IndexOf(Paragraph p) { return items.IndexOf(p); }
        public IEnumerator<Paragraph> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>The document: paragraphs of plain and RTF pieces, written out as RTF.</summary>
    public class Document
    {
        readonly List<Paragraph> paragraphs = new List<Paragraph>();
        string header;

        public Document()
        {
            DefaultParagraphProperties = new ParagraphProperties(null);
            Paragraphs = new ParagraphCollection(paragraphs);
            paragraphs.Add(new Paragraph(this));
        }

        public ParagraphProperties DefaultParagraphProperties { get; private set; }
        public ParagraphCollection Paragraphs { get; private set; }
        public DocumentRange Range { get { return new DocumentRange(0, Text.Length); } }

        Paragraph Last { get { return paragraphs[paragraphs.Count - 1]; } }

        /// <summary>Adds plain text at the end; each line break starts a new paragraph.</summary>
        public DocumentRange AppendText(string text)
        {
            int start = Text.Length;
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) paragraphs.Add(new Paragraph(this));
                if (lines[i].Length > 0) Last.Pieces.Add(new KeyValuePair<bool, string>(false, lines[i]));
            }
            return new DocumentRange(start, Text.Length - start);
        }

        /// <summary>Adds the content of an RTF document at the end; the first one's font and colour tables become the document's.</summary>
        public DocumentRange AppendRtfText(string rtf)
        {
            int start = Text.Length;
            string tables;
            string body = SplitRtf(rtf ?? string.Empty, out tables);
            if (header == null && tables.Length > 0) header = tables;
            // The document's paragraph formatting applies to the piece, so the piece's own resets and alignments go.
            body = Regex.Replace(body, @"\\(pard|ql|qr|qc|qj)(?![a-z])\s?", string.Empty);
            string[] parts = Regex.Split(body, @"\\par(?![a-z])\s?");
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0) paragraphs.Add(new Paragraph(this));
                if (parts[i].Trim().Length > 0) Last.Pieces.Add(new KeyValuePair<bool, string>(true, parts[i]));
            }
            return new DocumentRange(start, Text.Length - start);
        }

        public ParagraphProperties BeginUpdateParagraphs(DocumentRange range)
        {
            return new ParagraphProperties(ParagraphsIn(range));
        }

        public void EndUpdateParagraphs(ParagraphProperties properties) { }

        public string Text
        {
            get { return string.Join("\r\n", paragraphs.Select(p => p.PlainText)); }
            set { paragraphs.Clear(); paragraphs.Add(new Paragraph(this)); header = null; AppendText(value); }
        }

        public string RtfText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(@"{\rtf1\ansi\ansicpg1252\deff0");
                sb.Append(header ?? @"{\fonttbl{\f0\fnil Tahoma;}}");
                sb.Append("\r\n");
                for (int i = 0; i < paragraphs.Count; i++)
                {
                    Paragraph p = paragraphs[i];
                    sb.Append(@"\pard").Append(AlignmentWord(p.Alignment)).Append(' ');
                    foreach (KeyValuePair<bool, string> piece in p.Pieces) sb.Append(piece.Key ? piece.Value : Escape(piece.Value));
                    if (i < paragraphs.Count - 1) sb.Append(@"\par").Append("\r\n");
                }
                sb.Append('}');
                return sb.ToString();
            }
            set { paragraphs.Clear(); paragraphs.Add(new Paragraph(this)); header = null; AppendRtfText(value); }
        }

        internal DocumentRange RangeOf(Paragraph paragraph)
        {
            int start = 0;
            foreach (Paragraph p in paragraphs)
            {
                int length = p.PlainText.Length;
                if (p == paragraph) return new DocumentRange(start, length);
                start += length + 2;
            }
            return new DocumentRange(start, 0);
        }

        List<Paragraph> ParagraphsIn(DocumentRange range)
        {
            List<Paragraph> result = new List<Paragraph>();
            int start = 0, from = range.Start.ToInt, to = range.End.ToInt;
            foreach (Paragraph p in paragraphs)
            {
                int end = start + p.PlainText.Length;
                if (end >= from && start <= to) result.Add(p);
                start = end + 2;
            }
            return result;
        }

        static string AlignmentWord(ParagraphAlignment alignment)
        {
            switch (alignment)
            {
                case ParagraphAlignment.Center: return @"\qc";
                case ParagraphAlignment.Right: return @"\qr";
                case ParagraphAlignment.Justify: return @"\qj";
                default: return @"\ql";
            }
        }

        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\t') sb.Append(@"\tab ");
                else if (c > 127) sb.Append(@"\u").Append((int)(short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Splits an RTF document into its tables (font, colour) and its body.</summary>
        internal static string SplitRtf(string rtf, out string tables)
        {
            tables = string.Empty;
            string s = rtf.Trim();
            if (!s.StartsWith("{\\rtf", StringComparison.Ordinal)) return s;
            s = s.Substring(1, s.LastIndexOf('}') > 0 ? s.LastIndexOf('}') - 1 : s.Length - 1);
            StringBuilder body = new StringBuilder(), kept = new StringBuilder();
            int i = 0;
            while (i < s.Length)
            {
                if (s[i] == '{')
                {
                    int end = GroupEnd(s, i);
                    string group = s.Substring(i, end - i + 1);
                    if (Regex.IsMatch(group, @"^\{\\(fonttbl|colortbl)")) kept.Append(group);
                    else if (!Regex.IsMatch(group, @"^\{\\(\*|stylesheet|info|listtable|listoverridetable|rsidtbl|generator)")) body.Append(group);
                    i = end + 1;
                }
                else { body.Append(s[i]); i++; }
            }
            tables = kept.ToString();
            // The document's own header words go; the content follows them.
            return Regex.Replace(body.ToString(), @"^\\rtf1(\\(ansi|ansicpg\d+|deff\d+|deflang\d+|uc\d+|deftab\d+|viewkind\d+|mac|pc|pca|deflangfe\d+|nouicompat))*\s?", string.Empty);
        }

        static int GroupEnd(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '\\') { i++; continue; }
                if (s[i] == '{') depth++;
                else if (s[i] == '}' && --depth == 0) return i;
            }
            return s.Length - 1;
        }

        /// <summary>The plain text of an RTF piece: control words and groups left out.</summary>
        internal static string RtfToPlain(string rtf)
        {
            string s = Regex.Replace(rtf, @"\\u(-?\d+)\??", m => ((char)(short)int.Parse(m.Groups[1].Value)).ToString());
            s = Regex.Replace(s, @"\\'([0-9a-fA-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            s = s.Replace(@"\\", "\u0002").Replace(@"\{", "\u0003").Replace(@"\}", "\u0004");
            s = Regex.Replace(s, @"\\[a-z]+-?\d* ?", string.Empty);
            s = s.Replace("{", string.Empty).Replace("}", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
            s = s.Replace("\u0002", "\\").Replace("\u0003", "{").Replace("\u0004", "}");
            return s;
        }
    }
}
