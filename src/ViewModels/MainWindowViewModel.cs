/*
 * Backs the main window: it queries a device over a serial port, lists the downloaded readings,
 * and lets the user pair them into forward and back columns before saving the session as XML or
 * writing a PDF report. Serial reads run on background threads and pass results to the UI thread
 * through Connect_Callback and FetchData_Callback, which update the bound properties. The pairing
 * commands move Measurement objects between UnsortedData and the two sorted lists, filling a
 * missing partner with Measurement.Empty() so that index i in SortedDataForward and SortedDataBack
 * forms one pair. SaveOxmCommand, SavePdfReportCommand and LoadOxmCommand copy the report settings
 * and the three lists to and from a MeasurementDataAggregate.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Logging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using SmartProtocol5.Models;
using SmartProtocol5.Utils;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace SmartProtocol5.ViewModels;

/// <summary>
/// Selection indices use -1 for nothing selected, and the forward and back selection setters clear
/// each other so that at most one column normally holds a selection.
/// </summary>
public class MainWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Filled at construction with the port names sorted by the default string comparer, so "COM10"
    /// sorts before "COM2"; RefreshComPortsCommand rebuilds it the same way.
    /// </summary>
    private List<string> _comPorts = SerialPort.GetPortNames().Order().ToList();
    /// <summary>
    /// Index into ComPorts; CheckSerialPortCommand and DownloadData do nothing when it lies outside
    /// 0 to Count-1.
    /// </summary>
    private int _comPortSelected;
    /// <summary>
    /// False until a device answers with a name, and set false again for as long as a download
    /// runs.
    /// </summary>
    private bool _downloadDataEnabled;
    /// <summary>
    /// The text "NO DEVICE" is also the value Connect_Callback compares against to decide whether
    /// downloading is allowed.
    /// </summary>
    private string _deviceName = "NO DEVICE";

    public List<string> ComPorts
    {
        get => _comPorts;
        private set
        {
            _comPorts = value;
            OnPropertyChanged(nameof(ComPorts));
        }
    }

    public int ComPortSelected
    {
        get => _comPortSelected;
        set
        {
            _comPortSelected = value;
            OnPropertyChanged(nameof(ComPortSelected));
        }
    }

    public bool DownloadDataEnabled
    {
        get => _downloadDataEnabled;
        set
        {
            _downloadDataEnabled = value;
            OnPropertyChanged(nameof(DownloadDataEnabled));
        }
    }

    public string DeviceName
    {
        get => _deviceName;
        private set
        {
            _deviceName = value;
            OnPropertyChanged(nameof(DeviceName));
        }
    }

    /// <summary>
    /// Readings not yet placed in a pair. Downloads and loads change its contents in place rather
    /// than replacing the instance, because this auto-property setter raises no change
    /// notification.
    /// </summary>
    public ObservableCollection<Measurement> UnsortedData { get; set; } = new ObservableCollection<Measurement>();
    /// <summary>
    /// -1 means no unsorted row is selected, in which case both add commands do nothing.
    /// </summary>
    private int _unsortedSelected = -1;
    /// <summary>
    /// Read by the download thread while parsing, to choose which field of each line holds the
    /// value.
    /// </summary>
    private bool _isOldDeviceChecked;
    public bool IsOldDeviceChecked
    {
        get => _isOldDeviceChecked;
        set
        {
            _isOldDeviceChecked = value;
            OnPropertyChanged(nameof(IsOldDeviceChecked));
        }
    }

    public int UnsortedSelected
    {
        get => _unsortedSelected;
        set
        {
            _unsortedSelected = value;
            OnPropertyChanged(nameof(UnsortedSelected));
        }
    }

    /// <summary>
    /// Forward members of the pairs; index i here belongs with index i of SortedDataBack, with
    /// Measurement.Empty() standing in for a missing side.
    /// </summary>
    public ObservableCollection<Measurement> SortedDataForward { get; set; } = new ObservableCollection<Measurement>();
    private int _forwardSelected = -1;
    /// <summary>
    /// Last index the ForwardSelected setter saw, so setting the same row again does not clear the
    /// back selection a second time.
    /// </summary>
    private int _lastForwardSelected = -1;
    public int ForwardSelected
    {
        get => _forwardSelected;
        set
        {
            _forwardSelected = value;
            // Choosing a forward row clears the back selection. Setting BackSelected to -1 fails
            // the matching test in its setter, so the two setters do not call each other back and
            // forth.
            if (_forwardSelected > -1 && _lastForwardSelected != _forwardSelected) 
            {
                BackSelected = -1;
            }
            _lastForwardSelected = _forwardSelected;
            OnPropertyChanged(nameof(ForwardSelected));
        }
    }

    public ObservableCollection<Measurement> SortedDataBack { get; set; } = new ObservableCollection<Measurement>();
    private int _backSelected = -1;
    /// <summary>
    /// Last index the BackSelected setter saw; plays the same role as _lastForwardSelected.
    /// </summary>
    private int _lastBackSelected = -1;
    public int BackSelected
    {
        get => _backSelected;
        set
        {
            _backSelected = value;
            // Mirror of the ForwardSelected setter: choosing a back row clears the forward
            // selection.
            if (_backSelected > -1 && _lastBackSelected != _backSelected)
            {
                ForwardSelected = -1;
            }
            _lastBackSelected = _backSelected;
            OnPropertyChanged(nameof(BackSelected));
        }
    }

    #region Report settings

    /// <summary>
    /// Defaults to the moment the view model is created.
    /// </summary>
    private DateTimeOffset? _reportDate = DateTimeOffset.Now;
    /// <summary>
    /// Date of report
    /// </summary>
    public DateTimeOffset? ReportDate
    {
        get => _reportDate;
        set
        {
            _reportDate = value;
            OnPropertyChanged(nameof(ReportDate));
        }
    }

    private string _reportOperator = "";
    /// <summary>
    /// Person who did the measurements
    /// </summary>
    public string ReportOperator
    {
        get => _reportOperator;
        set
        {
            _reportOperator = value;
            OnPropertyChanged(nameof(ReportOperator));
        }
    }

    private string _reportCompany = "";
    /// <summary>
    /// Company at which measurements were done
    /// </summary>
    public string ReportCompany
    {
        get => _reportCompany;
        set
        {
            _reportCompany = value;
            OnPropertyChanged(nameof(ReportCompany));
        }
    }

    string _routeTrace = "";
    /// <summary>
    /// Trace section name
    /// </summary>
    public string RouteTrace
    {
        get => _routeTrace;
        set
        {
            _routeTrace = value;
            OnPropertyChanged(nameof(RouteTrace));
        }
    }

    string _routeRoute = "";
    /// <summary>
    /// Route name
    /// </summary>
    public string RouteRoute
    {
        get => _routeRoute;
        set
        {
            _routeRoute = value;
            OnPropertyChanged(nameof(RouteRoute));
        }
    }

    string _routeFrom = "";

    /// <summary>
    /// Trace origin
    /// </summary>
    public string RouteFrom
    {
        get => _routeFrom;
        set
        {
            _routeFrom = value;
            OnPropertyChanged(nameof(RouteFrom));
        }
    }

    string _routeTo = "";
    /// <summary>
    /// Trace destination
    /// </summary>
    public string RouteTo
    {
        get => _routeTo;
        set
        {
            _routeTo = value;
            OnPropertyChanged(nameof(RouteTo));
        }
    }

    string _reportNotes = "";
    /// <summary>
    /// Notes that accompany report
    /// </summary>
    public string ReportNotes
    {
        get => _reportNotes;
        set
        {
            _reportNotes = value;
            OnPropertyChanged(nameof(ReportNotes));
        }
    }

    /// <summary>
    /// Stored and written to the saved file and PDF exactly as entered; no unit or conversion is
    /// applied in this class.
    /// </summary>
    private double _fiberLength;
    public double FiberLength
    {
        get => _fiberLength;
        set
        {
            _fiberLength = value;
            OnPropertyChanged(nameof(FiberLength));
        }
    }

    private int _fiberSplices;
    /// <summary>
    /// Number of Splices on the fiber
    /// </summary>
    public int FiberSplices
    {
        get => _fiberSplices;
        set
        {
            _fiberSplices = value;
            OnPropertyChanged(nameof(FiberSplices));
        }
    }

    private int _fiberConnectors;
    /// <summary>
    /// Number of connectors on the fiber
    /// </summary>
    public int FiberConnectors
    {
        get => _fiberConnectors;
        set
        {
            _fiberConnectors = value;
            OnPropertyChanged(nameof(FiberConnectors));
        }
    }

    private int _fiberPassive;
    /// <summary>
    /// Number of other elements (i.e. passive optical components or joints) on the fiber
    /// </summary>
    public int FiberPassive
    {
        get => _fiberPassive;
        set
        {
            _fiberPassive = value;
            OnPropertyChanged(nameof(FiberPassive));
        }
    }

    private double _fiberSpliceLoss;
    /// <summary>
    /// Working loss per splice
    /// </summary>
    public double FiberSpliceLoss
    {
        get => _fiberSpliceLoss;
        set
        {
            _fiberSpliceLoss = value;
            OnPropertyChanged(nameof(FiberSpliceLoss));
        }
    }

    private double _fiberConnectorLoss;
    /// <summary>
    /// Working loss per connector
    /// </summary>
    public double FiberConnectorLoss
    {
        get => _fiberConnectorLoss;
        set
        {
            _fiberConnectorLoss = value;
            OnPropertyChanged(nameof(FiberConnectorLoss));
        }
    }

    private double _fiberPassiveLoss;
    /// <summary>
    /// Working loss of other elements on the fiber
    /// </summary>
    public double FiberPassiveLoss
    {
        get => _fiberPassiveLoss;
        set
        {
            _fiberPassiveLoss = value;
            OnPropertyChanged(nameof(FiberPassiveLoss));
        }
    }

    /// <summary>
    /// A fresh instance by default; LoadOxmCommand replaces it with the deserialized object rather
    /// than copying values into it.
    /// </summary>
    private AttenuationPerWavelength _attenuations = new AttenuationPerWavelength();
    /// <summary>
    /// Allowed attenuations per wavelength
    /// </summary>
    public AttenuationPerWavelength Attenuations
    {
        get => _attenuations;
        set
        {
            _attenuations = value;
            OnPropertyChanged(nameof(Attenuations));
        }
    }

    #endregion

    /// <summary>
    /// Places the selected unsorted reading on the forward side. With a row selected in either
    /// column, the reading fills that row's forward slot only if the slot is empty and the back
    /// reading there has the same wavelength; for example back[2] at 1550 with an empty forward[2]
    /// accepts an unsorted 1550 reading, while a 1310 reading shows "Wavelengths do not match".
    /// With no row selected it appends a new pair whose back side is empty.
    /// </summary>
    public async Task AddValueForwardCommand(object message)
    {
        if (UnsortedSelected > -1) 
        {
            // ForwardSelected is checked after BackSelected, so it wins if both happen to be set.
            int selectedPair = -1;
            if (BackSelected > -1)
            {
                selectedPair = BackSelected;
            }
            if (ForwardSelected > -1)
            {
                selectedPair = ForwardSelected;
            }
            if(selectedPair > -1)
            {
                if (SortedDataForward[selectedPair].IsEmpty)
                {
                    if (SortedDataBack[selectedPair].Wavelength == UnsortedData[UnsortedSelected].Wavelength)
                    {
                        // RemoveAt followed by Insert puts the reading in place of the placeholder
                        // at the same index, keeping it aligned with its partner in
                        // SortedDataBack.
                        SortedDataForward.RemoveAt(selectedPair);
                        SortedDataForward.Insert(selectedPair, UnsortedData[UnsortedSelected]);
                        // The reading has already been taken from UnsortedData by index; removing
                        // it earlier would shift that index onto a different item.
                        UnsortedData.RemoveAt(UnsortedSelected);
                    }
                    else
                    {
                        await ShowMessageBox("Wavelengths do not match");
                    }
                }
                else
                {
                    await ShowMessageBox("Position is not empty");
                }
            }
            else
            {
                // Both lists grow by one together, so the new pair has the same index in each.
                SortedDataForward.Add(UnsortedData[UnsortedSelected]);
                SortedDataBack.Add(Measurement.Empty());
                UnsortedData.RemoveAt(UnsortedSelected);
            }
            // Both selections are cleared after a success and after a shown error alike;
            // UnsortedSelected is left as it is.
            ForwardSelected = -1;
            BackSelected = -1;
        }
    }

    /// <summary>
    /// Mirror of AddValueForwardCommand for the back side: the forward reading at the selected row
    /// must have the same wavelength, and with no row selected a new pair is appended with an empty
    /// forward side. BackSelected is checked last here, so it wins when both are set.
    /// </summary>
    public async Task AddValueBackCommand(object message)
    {
        if (UnsortedSelected > -1) 
        {
            int selectedPair = -1;
            if (ForwardSelected > -1)
            {
                selectedPair = ForwardSelected;
            }
            if (BackSelected > -1)
            {
                selectedPair = BackSelected;
            }
            if (selectedPair > -1)
            {
                if (SortedDataBack[selectedPair].IsEmpty)
                {
                    if (SortedDataForward[selectedPair].Wavelength == UnsortedData[UnsortedSelected].Wavelength)
                    {
                        SortedDataBack.RemoveAt(selectedPair);
                        SortedDataBack.Insert(selectedPair, UnsortedData[UnsortedSelected]);
                        UnsortedData.RemoveAt(UnsortedSelected);
                    }
                    else
                    {
                        await ShowMessageBox("Wavelengths do not match");
                    }
                }
                else
                {
                    await ShowMessageBox("Position is not empty");
                }
            }
            else
            {
                SortedDataBack.Add(UnsortedData[UnsortedSelected]);
                SortedDataForward.Add(Measurement.Empty());
                UnsortedData.RemoveAt(UnsortedSelected);
            }
            ForwardSelected = -1;
            BackSelected = -1;
        }
    }

    /// <summary>
    /// Returns the selected reading to UnsortedData. If its partner in the pair is a real reading,
    /// the slot becomes Measurement.Empty() so the partner stays at its index; if the partner is
    /// already empty, the whole pair is removed from both lists so no all-empty pair remains.
    /// Selecting an empty slot does nothing, and the forward selection is handled first.
    /// </summary>
    public void RemoveValueCommand(object message)
    {
        if(ForwardSelected > -1)
        {
            int itemForRemove = ForwardSelected;
            if (!SortedDataForward[itemForRemove].IsEmpty)
            {
                UnsortedData.Add(SortedDataForward[itemForRemove]);
                if (!SortedDataBack[itemForRemove].IsEmpty)
                {
                    SortedDataForward.RemoveAt(itemForRemove);
                    SortedDataForward.Insert(itemForRemove, Measurement.Empty());
                }
                else
                {
                    SortedDataForward.RemoveAt(itemForRemove);
                    SortedDataBack.RemoveAt(itemForRemove);
                }
            }
            return;
        }
        if (BackSelected > -1)
        {
            int itemForRemove = BackSelected;
            if (!SortedDataBack[itemForRemove].IsEmpty)
            {
                UnsortedData.Add(SortedDataBack[itemForRemove]);
                if (!SortedDataForward[itemForRemove].IsEmpty)
                {
                    SortedDataBack.RemoveAt(itemForRemove);
                    SortedDataBack.Insert(itemForRemove, Measurement.Empty());
                }
                else
                {
                    SortedDataBack.RemoveAt(itemForRemove);
                    SortedDataForward.RemoveAt(itemForRemove);
                }
            }
            return;
        }
    }

    /// <summary>
    /// Removes the whole pair at the selected row from both lists, returning whichever of its two
    /// readings are not placeholders to UnsortedData, forward first; a selection in either column
    /// picks the same pair.
    /// </summary>
    public void RemovePairCommand(object message)
    {
        if (ForwardSelected > -1) 
        {
            int itemForRemove = ForwardSelected;
            if (!SortedDataForward[itemForRemove].IsEmpty) 
            {
                UnsortedData.Add(SortedDataForward[itemForRemove]);
            }
            // Removing the forward entry first does not disturb the back lookup below, because
            // SortedDataBack keeps the same index until its own RemoveAt.
            SortedDataForward.RemoveAt(itemForRemove);
            if (!SortedDataBack[itemForRemove].IsEmpty)
            {
                UnsortedData.Add(SortedDataBack[itemForRemove]);
            }
            SortedDataBack.RemoveAt(itemForRemove);
            return;
        }
        if (BackSelected > -1)
        {
            int itemForRemove = BackSelected;
            if (!SortedDataForward[itemForRemove].IsEmpty)
            {
                UnsortedData.Add(SortedDataForward[itemForRemove]);
            }
            SortedDataForward.RemoveAt(itemForRemove);
            if (!SortedDataBack[itemForRemove].IsEmpty)
            {
                UnsortedData.Add(SortedDataBack[itemForRemove]);
            }
            SortedDataBack.RemoveAt(itemForRemove);
        }
    }

    /// <summary>
    /// Returns every real reading from both columns to UnsortedData, forward ones first, then
    /// empties both lists; placeholders are dropped.
    /// </summary>
    public void RemoveAllCommand(object message)
    {
        // Enumerating SortedDataForward while adding to UnsortedData works because only the other
        // collection changes during the loop.
        foreach (var item in SortedDataForward.Where(e => !e.IsEmpty))
        {
            UnsortedData.Add(item);
        }
        SortedDataForward.Clear();
        foreach (var item in SortedDataBack.Where(e => !e.IsEmpty))
        {
            UnsortedData.Add(item);
        }
        SortedDataBack.Clear();
    }

    /// <summary>
    /// Returns as soon as the download thread has started; the readings arrive later through
    /// FetchData_Callback.
    /// </summary>
    public void LoadDataCommand(object message)
    {
        DownloadData();
    }

    public void RefreshComPortsCommand(object message) 
    {
        // Assigning through the property raises its change notification so the port list in the
        // view refreshes.
        ComPorts = SerialPort.GetPortNames().Order().ToList();
    }

    /// <summary>
    /// Snapshots the report settings and the three lists into a MeasurementDataAggregate and writes
    /// it as XML to a file the user picks. ToList makes new lists, but the Measurement objects and
    /// Attenuations are the same instances the view model holds. Nothing happens outside a classic
    /// desktop lifetime or when the picker is cancelled.
    /// </summary>
    public async Task SaveOxmCommand(object message) 
    {
        MeasurementDataAggregate toSave = new MeasurementDataAggregate();
        toSave.ReportDate = ReportDate;
        toSave.ReportOperator = ReportOperator;
        toSave.ReportCompany = ReportCompany;
        toSave.ReportNotes = ReportNotes;
        toSave.RouteTrace = RouteTrace;
        toSave.RouteRoute = RouteRoute;
        toSave.RouteFrom = RouteFrom;
        toSave.RouteTo = RouteTo;
        toSave.FiberLength = FiberLength;
        toSave.FiberSplices = FiberSplices;
        toSave.FiberConnectors = FiberConnectors;
        toSave.FiberPassive = FiberPassive;
        toSave.FiberSpliceLoss = FiberSpliceLoss;
        toSave.FiberConnectorLoss = FiberConnectorLoss;
        toSave.FiberPassiveLoss = FiberPassiveLoss;
        toSave.Attenuations = Attenuations;
        toSave.UnsortedData = UnsortedData.ToList();
        toSave.SortedDataBack = SortedDataBack.ToList();
        toSave.SortedDataForward = SortedDataForward.ToList();
        
        if (Application.Current?.ApplicationLifetime is ClassicDesktopStyleApplicationLifetime appLife) 
        {
            var storageProvider = TopLevel.GetTopLevel(appLife.MainWindow)?.StorageProvider;
            var file = await storageProvider!.SaveFilePickerAsync(new FilePickerSaveOptions() 
            {
                Title = "Save OXM file",
                DefaultExtension = "oxm",
                ShowOverwritePrompt = true,
                FileTypeChoices = [new FilePickerFileType("OXM report data") 
                {
                    Patterns = ["*.oxm"]
                }]
            });
            // The save picker returns null when the dialog is cancelled.
            if (file is not null) 
            {
                // The using declaration disposes the stream when the method ends, after the
                // serializer has written to it.
                using var stream = await file.OpenWriteAsync();
                XmlSerializer serializer = new XmlSerializer(typeof(MeasurementDataAggregate));
                serializer.Serialize(stream, toSave);
            }
        }
    }

    /// <summary>
    /// Reads a MeasurementDataAggregate from a chosen .oxm file and copies it into the view model.
    /// Scalar values go through the property setters so each raises its change notification; the
    /// three collections are cleared and refilled in place, so the instances bound to the view stay
    /// the same. Nothing changes if the picker is cancelled or the file deserializes to null.
    /// </summary>
    public async Task LoadOxmCommand(object message) 
    {
        if (Application.Current?.ApplicationLifetime is ClassicDesktopStyleApplicationLifetime appLife)
        {
            var storageProvider = TopLevel.GetTopLevel(appLife.MainWindow)?.StorageProvider;
            var file = await storageProvider!.OpenFilePickerAsync(new FilePickerOpenOptions()
            {
                Title = "Open OXM file",
                FileTypeFilter = [new FilePickerFileType("OXM report data")
                {
                    Patterns = ["*.oxm"]
                }],
                AllowMultiple = false
            });
            // The open picker returns a list that is empty when cancelled; AllowMultiple = false
            // limits it to one file.
            if (file.Count > 0) 
            {
                using var stream = await file[0].OpenReadAsync();
                XmlSerializer serializer = new XmlSerializer(typeof(MeasurementDataAggregate));
                // XmlSerializer throws if the stream is not a valid document for this type, and
                // that exception leaves this method.
                MeasurementDataAggregate? fromFile = (MeasurementDataAggregate?)serializer.Deserialize(stream);
                if (fromFile != null) 
                {
                    ReportDate = fromFile.ReportDate;
                    ReportOperator = fromFile.ReportOperator;
                    ReportCompany = fromFile.ReportCompany;
                    ReportNotes = fromFile.ReportNotes;
                    RouteTrace = fromFile.RouteTrace;
                    RouteRoute = fromFile.RouteRoute;
                    RouteFrom = fromFile.RouteFrom;
                    RouteTo = fromFile.RouteTo;
                    FiberLength = fromFile.FiberLength;
                    FiberSplices = fromFile.FiberSplices;
                    FiberConnectors = fromFile.FiberConnectors;
                    FiberPassive = fromFile.FiberPassive;
                    FiberSpliceLoss = fromFile.FiberSpliceLoss;
                    FiberConnectorLoss = fromFile.FiberConnectorLoss;
                    FiberPassiveLoss = fromFile.FiberPassiveLoss;
                    Attenuations = fromFile.Attenuations;
                    UnsortedData.Clear();
                    foreach (var item in fromFile.UnsortedData)
                    {
                        UnsortedData.Add(item);
                    }
                    SortedDataBack.Clear();
                    foreach (var item in fromFile.SortedDataBack) 
                    {
                        SortedDataBack.Add(item);
                    }
                    SortedDataForward.Clear();
                    foreach (var item in fromFile.SortedDataForward)
                    {
                        SortedDataForward.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the same snapshot as SaveOxmCommand and hands it to PdfCreator, which is given the
    /// chosen file's path rather than a stream from the picker.
    /// </summary>
    public async Task SavePdfReportCommand(object message) 
    {
        MeasurementDataAggregate toSave = new MeasurementDataAggregate();
        toSave.ReportDate = ReportDate;
        toSave.ReportOperator = ReportOperator;
        toSave.ReportCompany = ReportCompany;
        toSave.ReportNotes = ReportNotes;
        toSave.RouteTrace = RouteTrace;
        toSave.RouteRoute = RouteRoute;
        toSave.RouteFrom = RouteFrom;
        toSave.RouteTo = RouteTo;
        toSave.FiberLength = FiberLength;
        toSave.FiberSplices = FiberSplices;
        toSave.FiberConnectors = FiberConnectors;
        toSave.FiberPassive = FiberPassive;
        toSave.FiberSpliceLoss = FiberSpliceLoss;
        toSave.FiberConnectorLoss = FiberConnectorLoss;
        toSave.FiberPassiveLoss = FiberPassiveLoss;
        toSave.Attenuations = Attenuations;
        toSave.UnsortedData = UnsortedData.ToList();
        toSave.SortedDataBack = SortedDataBack.ToList();
        toSave.SortedDataForward = SortedDataForward.ToList();

        if (Application.Current?.ApplicationLifetime is ClassicDesktopStyleApplicationLifetime appLife)
        {
            var storageProvider = TopLevel.GetTopLevel(appLife.MainWindow)?.StorageProvider;
            var file = await storageProvider!.SaveFilePickerAsync(new FilePickerSaveOptions()
            {
                Title = "Save PDF file",
                DefaultExtension = "pdf",
                ShowOverwritePrompt = true,
                FileTypeChoices = [new FilePickerFileType("PDF document")
                {
                    Patterns = ["*.pdf"]
                }]
            });
            if (file is not null)
            {
                var reportCreator = new PdfCreator(toSave);
                // LocalPath turns the picker's file URI into a file system path.
                reportCreator.CreatePdfReport(file.Path.LocalPath);
            }
        }
    }

    /// <summary>
    /// Asks the device on the selected port for its name: it sends "n" at 19200 baud, 8 data bits,
    /// no parity and one stop bit, then reads on a background thread so the UI does not wait out
    /// the 5 s read timeout. The first reply line is discarded and the second, trimmed, becomes
    /// DeviceName. Any failure in opening, writing or reading reports "NO DEVICE", which disables
    /// downloading.
    /// </summary>
    public void CheckSerialPortCommand() 
    {
        if (ComPortSelected >= 0 && ComPortSelected < ComPorts.Count) 
        {
            string port = ComPorts[ComPortSelected];
            SerialPort sp = new SerialPort(port, 19200, Parity.None, 8, StopBits.One);
            sp.ReadTimeout = 5000;
            sp.WriteTimeout = 500;
            try
            {
                sp.Open();
                sp.WriteLine("n");
                // The port is closed on this thread in both the success and the failure path; the
                // method itself returns before any reply arrives.
                Thread t = new Thread(() =>
                {
                    try
                    {
                        // The first line read is discarded; only the second is used as the device
                        // name.
                        sp.ReadLine();
                        Connect_Callback(sp.ReadLine().Trim());
                        sp.Close();
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError(e.Message);
                        sp.Close();
                        Connect_Callback("NO DEVICE");
                    }
                });
                t.Start();
            }
            catch (Exception e)
            {
                // Open and write failures are handled here on the calling thread; the port is
                // closed only if Open had succeeded.
                Trace.TraceError(e.Message);
                Connect_Callback("NO DEVICE");
                if(sp.IsOpen)
                    sp.Close();
            }
        }
    }

    /// <summary>
    /// Marshals the result to the UI thread with Dispatcher.UIThread.Invoke, so it can be called
    /// from the reader thread or the UI thread. Any name other than "NO DEVICE" enables
    /// downloading.
    /// </summary>
    private void Connect_Callback(string device) 
    {
        Dispatcher.UIThread.Invoke(() =>
        {
            DeviceName = device;
            DownloadDataEnabled = device != "NO DEVICE";
        });
    }

    /// <summary>
    /// Sends "u" and reads lines until the 2 s read timeout. The timeout is the only end-of-data
    /// signal, so each download takes at least 2 s after the last line. When the port cannot be
    /// opened or written, or a read fails, downloading is enabled again.
    /// </summary>
    private void DownloadData() 
    {
        if (ComPortSelected >= 0 && ComPortSelected < ComPorts.Count)
        {
            string port = ComPorts[ComPortSelected];
            SerialPort sp = new SerialPort(port, 19200, Parity.None, 8, StopBits.One);
            sp.WriteTimeout = 500;
            sp.ReadTimeout = 2000;
            // Disabled before opening, so it stays off for the whole download; every path that
            // starts a download ends in FetchData_Callback, which turns it back on.
            DownloadDataEnabled = false;
            try
            {
                sp.Open();
                sp.WriteLine("u");
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                if (sp.IsOpen)
                    sp.Close();
                // Null tells FetchData_Callback to re-enable downloading without touching
                // UnsortedData.
                FetchData_Callback(null);
                return;
            }
            
            // Reading and parsing run on a background thread; only FetchData_Callback touches the
            // bound collections.
            Thread t = new Thread(() =>
            {
                ObservableCollection<Measurement> measurements = new ObservableCollection<Measurement>();
                var rawData = new List<String>();
                // The loop ends only through an exception, normally the ReadTimeout after the
                // device stops sending, and the port is closed in that catch.
                bool fetching = true;
                while (fetching)
                {
                    try 
                    {
                        rawData.Add(sp.ReadLine());
                    }
                    catch (Exception ex)
                    {
                        // A timeout is logged as a warning like any other read error.
                        Logger.TryGet(LogEventLevel.Warning, "FetchData")?.Log(this, ex.Message);
                        fetching = false;
                        sp.Close();
                    }
                }
                foreach (var line in rawData)
                {
                    if (line != null && !line.Equals(""))
                    {
                        // Fields may be separated by tabs or spaces. Lines with fewer than four
                        // fields, or whose fields do not parse, are skipped. Fields 0 to 2 are
                        // cable, fiber and wavelength. The value is the last field, or the one
                        // before it when IsOldDeviceChecked is set.
                        string[] split = line.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // For example "3 12 1550 -2.07" gives Cable 3, Fiber 12, Wavelength 1550
                        // and Value -2.07 through ConvertPMFloatFormat; with IsOldDeviceChecked a
                        // line "3 12 1550 -2.07 x" takes -2.07 from the second-to-last field
                        // instead.
                        if (split.Length >= 4)
                        {
                            // A parse failure drops only this line; the remaining lines are still
                            // collected.
                            try
                            {
                                // NumberStyles.Any accepts signs, group separators and surrounding
                                // whitespace, read with the current culture.
                                measurements.Add(new Measurement
                                {
                                    Cable = Int32.Parse(split[0], System.Globalization.NumberStyles.Any),
                                    Fiber = Int32.Parse(split[1], System.Globalization.NumberStyles.Any),
                                    Wavelength = Int32.Parse(split[2], System.Globalization.NumberStyles.Any),
                                    Value = ConvertPMFloatFormat(IsOldDeviceChecked ? split[split.Length - 2] : split.Last())
                                });
                            }
                            catch (Exception ex)
                            {
                                Logger.TryGet(LogEventLevel.Warning, "FetchData")?.Log(this, ex.Message);
                            }
                        }
                    }
                }
                // Called even when no line parsed, so an empty result clears UnsortedData.
                FetchData_Callback(measurements);
            });
            t.Start();
        }
    }

    /// <summary>
    /// Parses a reading as the whole part plus the digits after the point read as hundredths:
    /// "12.34" gives 12 + 34/100 = 12.34. The sign is stripped and applied to the sum, because
    /// parsing "-3.45" piecewise would give -3 + 0.45 = -2.55, and "-0.07" would lose its sign
    /// since "-0" parses as 0. A value without a point leaves parts[1] missing and throws, which
    /// the caller's per-line catch turns into a skipped line.
    /// </summary>
    private double ConvertPMFloatFormat(String v)
    {
        string[] parts = v.Split('.');
        var negative = parts[0].StartsWith("-");
        if(negative)
        {
            parts[0] = parts[0].Remove(0, 1);
        }
        return (negative? -1:1)*(double.Parse(parts[0]) + double.Parse(parts[1]) / 100);
    }

    /// <summary>
    /// Runs its work on the UI thread via Dispatcher.UIThread.Invoke and re-enables downloading on
    /// every call. Null marks a failed download and leaves UnsortedData as it was, while a
    /// collection, even an empty one, replaces its contents; the sorted lists are not touched.
    /// </summary>
    private void FetchData_Callback(ObservableCollection<Measurement>? data)
    {
        Dispatcher.UIThread.Invoke(() =>
        {
            DownloadDataEnabled = true;
            if (data != null)
            {
                UnsortedData.Clear();
                foreach (var item in data)
                {
                    UnsortedData.Add(item);
                }
            }
        });
    }

    /// <summary>
    /// Shows an error popup over the main window and awaits its result; when the lifetime is not a
    /// classic desktop one or its main window is not Views.MainWindow, it returns without showing
    /// anything.
    /// </summary>
    private async Task ShowMessageBox(string message) 
    {
        if (Application.Current?.ApplicationLifetime is ClassicDesktopStyleApplicationLifetime { MainWindow: Views.MainWindow win })
        {
            var msgBox = MessageBoxManager.GetMessageBoxStandard("Error", message, ButtonEnum.Ok, Icon.Error, windowStartupLocation: WindowStartupLocation.CenterScreen);

            await msgBox.ShowAsPopupAsync(win);
        }
    }
}
