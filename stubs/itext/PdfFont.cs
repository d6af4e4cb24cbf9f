// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
namespace iText.Kernel.Font;

/// <summary>
/// A font that paragraphs and cells are written in.
/// </summary>
public class PdfFont
{
    internal PdfFont(iTextSharp.text.pdf.BaseFont baseFont)
    {
        BaseFont = baseFont;
    }

    internal iTextSharp.text.pdf.BaseFont BaseFont { get; }
}
