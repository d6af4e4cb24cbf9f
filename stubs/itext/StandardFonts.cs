// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
namespace iText.IO.Font.Constants;

/// <summary>
/// Names of the standard (base-14) PDF fonts.
/// </summary>
public static class StandardFonts
{
    public const string HELVETICA = iTextSharp.text.pdf.BaseFont.HELVETICA;
    public const string HELVETICA_BOLD = iTextSharp.text.pdf.BaseFont.HELVETICA_BOLD;
}
