/*
 * Stores a System.Drawing.Font's name, size and bold, italic and underline flags as plain settable
 * properties, with implicit conversions both ways. Converting from a Font copies those five
 * values. Converting back builds a new Font from them, combining the flags into one FontStyle.
 * Other Font settings, such as strikeout or unit, are not carried across.
 */
namespace QuateTia.Obrovio {
    public sealed class XFontSerializer {
        private string fontName;
        private float fontSize;
        private bool bold;
        private bool italic;
        private bool underline;

        public XFontSerializer() {
        }

        /// <summary>
        /// A null font leaves every field at its default: a null name, size zero and all flags
        /// false.
        /// </summary>
        public XFontSerializer(global::System.Drawing.Font font) {
            if (font != null) {
                fontSize = font.Size;
                fontName = font.Name;
                bold = font.Bold;
                italic = font.Italic;
                underline = font.Underline;
            }
        }

        public string FontName {
            get {
                return fontName;
            }
            set {
                fontName = value;
            }
        }

        public float FontSize {
            get {
                return fontSize;
            }
            set {
                fontSize = value;
            }
        }

        public bool Bold {
            get {
                return bold;
            }
            set {
                bold = value;
            }
        }

        public bool Italic {
            get {
                return italic;
            }
            set {
                italic = value;
            }
        }

        public bool Underline {
            get {
                return underline;
            }
            set {
                underline = value;
            }
        }

        public static implicit operator XFontSerializer(global::System.Drawing.Font font) {
            return new XFontSerializer(font);
        }

        /// <summary>
        /// Returns null rather than building a Font when fs is null or has no name, so an instance
        /// made from a null Font converts back to null.
        /// </summary>
        public static implicit operator global::System.Drawing.Font(XFontSerializer fs) {
            if (fs == null || global::System.String.IsNullOrEmpty(fs.FontName)) {
                return null;
            }

            // Starts from Regular and ORs in each set flag, so bold plus underline gives Bold |
            // Underline.
            global::System.Drawing.FontStyle fontStyle = global::System.Drawing.FontStyle.Regular;
            if (fs.bold) {
                fontStyle |= global::System.Drawing.FontStyle.Bold;
            }
            if (fs.italic) {
                fontStyle |= global::System.Drawing.FontStyle.Italic;
            }
            if (fs.underline) {
                fontStyle |= global::System.Drawing.FontStyle.Underline;
            }

            // The stored size goes straight to the Font constructor, which rejects a size of zero
            // or less.
            return new global::System.Drawing.Font(fs.fontName, fs.fontSize, fontStyle);
        }
    }
}
