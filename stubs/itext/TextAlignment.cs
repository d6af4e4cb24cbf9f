// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
namespace iText.Layout.Properties;

public enum TextAlignment
{
    CENTER
}
