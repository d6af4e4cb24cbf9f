// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using iTextSharp.text.pdf;

namespace iText.Kernel.Font;

public static class PdfFontFactory
{
    /// <summary>
    /// Creates a standard font by name, in the WinAnsi encoding and not embedded.
    /// </summary>
    public static PdfFont CreateFont(string fontName)
    {
        return new PdfFont(BaseFont.CreateFont(fontName, BaseFont.CP1252, BaseFont.NOT_EMBEDDED));
    }
}
