// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using iText.Kernel.Font;
using System.Collections.Generic;

namespace iText.Layout.Element;

/// <summary>
/// A table filled cell by cell, row after row.
/// </summary>
public class Table
{
    private readonly int _columns;
    private readonly List<Cell> _cells = new List<Cell>();
    private float? _width;

    public Table(int numColumns)
    {
        _columns = numColumns;
    }

    /// <summary>
    /// Sets the table's width in points; the columns share it equally.
    /// </summary>
    public Table SetWidth(float width)
    {
        _width = width;
        return this;
    }

    public Table AddCell(Cell cell)
    {
        _cells.Add(cell);
        return this;
    }

    internal iTextSharp.text.pdf.PdfPTable ToPdf(PdfFont font)
    {
        var table = new iTextSharp.text.pdf.PdfPTable(_columns) { SpacingBefore = 4, SpacingAfter = 4 };
        if (_width.HasValue)
        {
            table.TotalWidth = _width.Value;
            table.LockedWidth = true;
        }
        foreach (var cell in _cells)
        {
            table.AddCell(cell.ToPdf(font));
        }
        return table;
    }
}
