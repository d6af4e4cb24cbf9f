namespace SmartProtocol5.Models;

/// <summary>
/// One reading stored by the power meter: where it was taken, at which wavelength, and the value
/// in dB. A placeholder from Empty() stands for the unfilled side of a pair.
/// </summary>
public class Measurement
{
    /// <summary>
    /// Cable number as stored by the meter
    /// </summary>
    public int Cable { get; set; }

    /// <summary>
    /// Fiber number within the cable
    /// </summary>
    public int Fiber { get; set; }

    /// <summary>
    /// Wavelength in nm
    /// </summary>
    public int Wavelength { get; set; }

    /// <summary>
    /// Measured value in dB
    /// </summary>
    public double Value { get; set; }

    /// <summary>
    /// True for a placeholder; stored in the OXM file so it stays a placeholder when loaded.
    /// </summary>
    public bool IsEmpty { get; set; }

    /// <summary>
    /// A placeholder with zero wavelength and value, which the PDF report prints as blank cells.
    /// </summary>
    public static Measurement Empty() => new Measurement { IsEmpty = true };
}
