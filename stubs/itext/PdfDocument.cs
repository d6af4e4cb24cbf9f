// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using iText.Kernel.Geom;

namespace iText.Kernel.Pdf;

/// <summary>
/// A PDF document on A4 pages, written through its writer.
/// </summary>
public class PdfDocument
{
    public PdfDocument(PdfWriter writer)
    {
        Writer = writer;
    }

    internal PdfWriter Writer { get; }

    public Rectangle GetDefaultPageSize()
    {
        return new Rectangle(iTextSharp.text.PageSize.A4.Width, iTextSharp.text.PageSize.A4.Height);
    }
}
