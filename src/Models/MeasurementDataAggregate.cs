using System;
using System.Collections.Generic;

namespace SmartProtocol5.Models;

/// <summary>
/// The whole report state: the content of an OXM file (through XmlSerializer) and the input of
/// the PDF report. The lists are never null.
/// </summary>
public class MeasurementDataAggregate
{
    public DateTimeOffset? ReportDate { get; set; }
    public string ReportOperator { get; set; } = "";
    public string ReportCompany { get; set; } = "";
    public string ReportNotes { get; set; } = "";
    public string RouteTrace { get; set; } = "";
    public string RouteRoute { get; set; } = "";
    public string RouteFrom { get; set; } = "";
    public string RouteTo { get; set; } = "";
    /// <summary>
    /// Fiber length in meters
    /// </summary>
    public double FiberLength { get; set; }
    public int FiberSplices { get; set; }
    public int FiberConnectors { get; set; }
    public int FiberPassive { get; set; }
    public double FiberSpliceLoss { get; set; }
    public double FiberConnectorLoss { get; set; }
    public double FiberPassiveLoss { get; set; }
    public AttenuationPerWavelength Attenuations { get; set; } = new AttenuationPerWavelength();
    public List<Measurement> UnsortedData { get; set; } = new List<Measurement>();
    /// <summary>
    /// Forward (A ⇒ B) side of each pair, by position in step with SortedDataBack
    /// </summary>
    public List<Measurement> SortedDataForward { get; set; } = new List<Measurement>();
    public List<Measurement> SortedDataBack { get; set; } = new List<Measurement>();
}
