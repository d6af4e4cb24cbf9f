using SmartProtocol5.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SmartProtocol5.Utils;

/// <summary>
/// Gives each sorted pair its verdict against the route's loss budget.
/// </summary>
public static class ResultValidator
{
    /// <summary>
    /// Lets a loss equal to its budget pass despite floating-point sums such as 0.35 + 0.2.
    /// </summary>
    private const double Tolerance = 1e-9;

    /// <summary>
    /// One verdict per pair, in the order of SortedDataForward and SortedDataBack: "PASS" when every
    /// measured side (placeholders left out) has a loss |Value| no greater than its budget, else
    /// "FAIL".
    /// </summary>
    public static List<string> ValidateMeasurementResults(MeasurementDataAggregate r)
    {
        return r.SortedDataForward.Zip(r.SortedDataBack, (forward, back) =>
                new[] { forward, back }.Where(m => !m.IsEmpty).All(m => Math.Abs(m.Value) <= LossBudget(r, m.Wavelength) + Tolerance) ? "PASS" : "FAIL")
            .ToList();
    }

    /// <summary>
    /// Allowed loss in dB at a wavelength: fiber attenuation over the route's length plus the
    /// losses of its splices, connectors and passive devices. A wavelength without a coefficient
    /// adds no fiber attenuation.
    /// </summary>
    private static double LossBudget(MeasurementDataAggregate r, int wavelength)
    {
        double coefficient = wavelength switch
        {
            850 => r.Attenuations.Wavelength850,
            1300 => r.Attenuations.Wavelength1300,
            1310 => r.Attenuations.Wavelength1310,
            1490 => r.Attenuations.Wavelength1490,
            1550 => r.Attenuations.Wavelength1550,
            1625 => r.Attenuations.Wavelength1625,
            _ => 0
        };
        return r.FiberLength / 1000 * coefficient
            + r.FiberSplices * r.FiberSpliceLoss
            + r.FiberConnectors * r.FiberConnectorLoss
            + r.FiberPassive * r.FiberPassiveLoss;
    }
}
