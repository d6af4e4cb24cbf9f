// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using iText.Kernel.Font;
using iText.Layout.Properties;
using iTextSharp.text;

namespace iText.Layout.Element;

/// <summary>
/// A block of text; a line break in the text starts a new line.
/// </summary>
public class Paragraph
{
    /// <summary>
    /// Font size used when none is set, in points.
    /// </summary>
    private const float DefaultFontSize = 12;

    private readonly string _text;
    private float _fontSize = DefaultFontSize;
    private TextAlignment? _alignment;
    private PdfFont? _font;

    public Paragraph(string text)
    {
        _text = text;
    }

    public Paragraph SetFontSize(float fontSize)
    {
        _fontSize = fontSize;
        return this;
    }

    public Paragraph SetTextAlignment(TextAlignment alignment)
    {
        _alignment = alignment;
        return this;
    }

    public Paragraph SetFont(PdfFont font)
    {
        _font = font;
        return this;
    }

    /// <summary>
    /// The iTextSharp paragraph, in this paragraph's own font or else in the given one.
    /// </summary>
    internal iTextSharp.text.Paragraph ToPdf(PdfFont font)
    {
        var paragraph = new iTextSharp.text.Paragraph(_text, new Font((_font ?? font).BaseFont, _fontSize));
        if (_alignment == TextAlignment.CENTER)
        {
            paragraph.Alignment = iTextSharp.text.Element.ALIGN_CENTER;
        }
        return paragraph;
    }
}
