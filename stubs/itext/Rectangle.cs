// Stand-in for part of the iText 7 PDF library (not served here): only the members the report
// writer calls, handing the real work on to iTextSharp.LGPLv2.Core.
namespace iText.Kernel.Geom;

/// <summary>
/// A page or page area size, in points.
/// </summary>
public class Rectangle
{
    private readonly float _width;
    private readonly float _height;

    public Rectangle(float width, float height)
    {
        _width = width;
        _height = height;
    }

    public float GetWidth() => _width;

    public float GetHeight() => _height;
}
