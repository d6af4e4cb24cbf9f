// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using System;

namespace iText.Layout;

/// <summary>
/// Lays paragraphs and tables out on the pages of a PDF document. Disposing it completes the file.
/// </summary>
public class Document : IDisposable
{
    /// <summary>
    /// Page margin on every side, in points.
    /// </summary>
    private const float Margin = 36;

    private readonly PdfDocument _pdfDocument;
    private readonly iTextSharp.text.Document _document;
    private PdfFont _font = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.HELVETICA);

    public Document(PdfDocument pdfDocument)
    {
        _pdfDocument = pdfDocument;
        _document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, Margin, Margin, Margin, Margin);
        iTextSharp.text.pdf.PdfWriter.GetInstance(_document, pdfDocument.Writer.Stream);
        _document.Open();
    }

    /// <summary>
    /// Sets the font of every paragraph added later that has no font of its own.
    /// </summary>
    public Document SetFont(PdfFont font)
    {
        _font = font;
        return this;
    }

    public Document Add(Paragraph paragraph)
    {
        _document.Add(paragraph.ToPdf(_font));
        return this;
    }

    public Document Add(Table table)
    {
        _document.Add(table.ToPdf(_font));
        return this;
    }

    public PdfDocument GetPdfDocument() => _pdfDocument;

    /// <summary>
    /// The part of a page inside the margins.
    /// </summary>
    public Rectangle GetPageEffectiveArea(Rectangle pageSize)
    {
        return new Rectangle(pageSize.GetWidth() - 2 * Margin, pageSize.GetHeight() - 2 * Margin);
    }

    public void Dispose()
    {
        _document.Close();
        _pdfDocument.Writer.Stream.Dispose();
    }
}
