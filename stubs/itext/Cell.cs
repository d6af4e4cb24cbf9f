// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using System.Collections.Generic;

namespace iText.Layout.Element;

/// <summary>
/// A table cell spanning rows and columns, holding paragraphs.
/// </summary>
public class Cell
{
    private readonly int _rowspan;
    private readonly int _colspan;
    private readonly List<Paragraph> _paragraphs = new List<Paragraph>();
    private Color? _backgroundColor;
    private PdfFont? _font;

    public Cell(int rowspan, int colspan)
    {
        _rowspan = rowspan;
        _colspan = colspan;
    }

    public Cell Add(Paragraph paragraph)
    {
        _paragraphs.Add(paragraph);
        return this;
    }

    public Cell SetBackgroundColor(Color color)
    {
        _backgroundColor = color;
        return this;
    }

    /// <summary>
    /// Sets the font of the cell's paragraphs that have no font of their own.
    /// </summary>
    public Cell SetFont(PdfFont font)
    {
        _font = font;
        return this;
    }

    internal iTextSharp.text.pdf.PdfPCell ToPdf(PdfFont font)
    {
        var cell = new iTextSharp.text.pdf.PdfPCell { Rowspan = _rowspan, Colspan = _colspan, PaddingBottom = 5 };
        foreach (var paragraph in _paragraphs)
        {
            cell.AddElement(paragraph.ToPdf(_font ?? font));
        }
        if (_backgroundColor != null)
        {
            cell.BackgroundColor = _backgroundColor.BaseColor;
        }
        return cell;
    }
}
