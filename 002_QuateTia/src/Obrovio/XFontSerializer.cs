using System.Drawing;

namespace Obrovio
{
    /// <summary>
    /// As Font is not serializable, xml serialiable wrapper for <see cref="Font"/> .
    /// </summary>
    public sealed class XFontSerializer
    {
        private string fontName;
        private float fontSize;
        private bool bold;
        private bool italic;
        private bool underline;

        /// <summary>
        /// Default constructor, needed by serializer
        /// </summary>
        public XFontSerializer()
        {
        }

        /// <summary>
        /// Constructor from a font
        /// </summary>
        /// <param name="font">Font to wrap</param>
        public XFontSerializer(Font font)
        {
            // A null font leaves every field at its default, and the name stays null, so
            // converting back gives null.
            if (font != null)
            {
                fontSize = font.Size;
                fontName = font.Name;
                bold = font.Bold;
                italic = font.Italic;
                underline = font.Underline;
            }
        }

        /// <summary>
        /// Gets or sets font name
        /// </summary>
        public string FontName
        {
            get => fontName;
            set => fontName = value;
        }

        /// <summary>
        /// Gets or sets font size
        /// </summary>
        public float FontSize
        {
            get => fontSize;
            set => fontSize = value;
        }

        /// <summary>
        /// Gets or sets font bold
        /// </summary>
        public bool Bold
        {
            get => bold;
            set => bold = value;
        }

        /// <summary>
        /// Gets or sets font italic
        /// </summary>
        public bool Italic
        {
            get => italic;
            set => italic = value;
        }

        /// <summary>
        /// Gets or sets font underline
        /// </summary>
        public bool Underline
        {
            get => underline;
            set => underline = value;
        }

        /// <summary>
        /// Converts from Font to XFontSerializer
        /// </summary>
        /// <param name="font">Font to convert</param>
        public static implicit operator XFontSerializer(Font font)
        {
            return new XFontSerializer(font);
        }

        /// <summary>
        /// Converts from XFontSerializer to Font
        /// </summary>
        /// <param name="fs">FontSerializer to convert</param>
        public static implicit operator Font(XFontSerializer fs)
        {
            // Without a font name there is no font to rebuild, so null or an empty name converts
            // to null instead of throwing.
            if (string.IsNullOrEmpty(fs?.FontName))
            {
                return null;
            }

            // Only bold, italic and underline round-trip. Strikeout and the unit are dropped, so
            // the size is read back in the Font constructor's default unit.
            var fontStyle = FontStyle.Regular;
            if (fs.bold)
            {
                fontStyle |= FontStyle.Bold;
            }

            if (fs.italic)
            {
                fontStyle |= FontStyle.Italic;
            }

            if (fs.underline)
            {
                fontStyle |= FontStyle.Underline;
            }

            return new Font(fs.fontName, fs.fontSize, fontStyle);
        }
    }
}
