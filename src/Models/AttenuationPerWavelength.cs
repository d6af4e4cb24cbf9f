namespace SmartProtocol5.Models;

/// <summary>
/// Allowed fiber attenuation coefficient for each wavelength the meter measures, in dB/km.
/// </summary>
public class AttenuationPerWavelength
{
    public double Wavelength850 { get; set; }
    public double Wavelength1300 { get; set; }
    public double Wavelength1310 { get; set; }
    public double Wavelength1490 { get; set; }
    public double Wavelength1550 { get; set; }
    public double Wavelength1625 { get; set; }
}
