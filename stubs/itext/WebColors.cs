// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
namespace iText.Kernel.Colors;

public static class WebColors
{
    /// <summary>
    /// Reads a color written as in HTML, e.g. "#F0FFF0".
    /// </summary>
    public static Color GetRGBColor(string name)
    {
        return new Color(iTextSharp.text.html.WebColors.GetRgbColor(name));
    }
}
