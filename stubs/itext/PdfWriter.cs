// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
using System.IO;

namespace iText.Kernel.Pdf;

/// <summary>
/// The file a PDF document is written to; it is created when the writer is.
/// </summary>
public class PdfWriter
{
    public PdfWriter(string filename)
    {
        Stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
    }

    internal Stream Stream { get; }
}
