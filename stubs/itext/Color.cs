// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using iTextSharp.text;

namespace iText.Kernel.Colors;

/// <summary>
/// A fill color, such as a cell's background.
/// </summary>
public class Color
{
    internal Color(BaseColor baseColor)
    {
        BaseColor = baseColor;
    }

    internal BaseColor BaseColor { get; }
}
