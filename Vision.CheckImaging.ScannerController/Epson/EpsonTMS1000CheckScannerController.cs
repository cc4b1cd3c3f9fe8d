/*
 * Drives a USB check scanner through the com.epson.bank.driver device object and turns each
 * finished scan into a check or envelope result for the base controller. The constructor opens the
 * device, attaches the status callback and starts a timer that calls ProcessQueuedTasks every 100
 * ms. Public operations such as TryConnectScanner, Initialize, ScanCheck, ScanEnvelope,
 * ScanAllLoadedChecks, Eject and Release only wrap their work in a ControllerTask and queue it, so
 * the work runs later from the timer callback. Each task checks and moves the shared State, for
 * example PendingInitialization to Initialized to Scanning and back to Initialized, or to Error or
 * Released. When the device reports a finished scan, OnScannerStatusChange reads the MICR text,
 * saves front and back images and raises a result keyed by _key, with _isEnvelope choosing side
 * names and event. CancelScan is not queued and acts at once.
 */
using System;
using System.IO;
using com.epson.bank.driver;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.Interface.MICR;
using Vision.CheckImaging.ScannerController.DigitalCheck;

namespace Vision.CheckImaging.ScannerController.Epson
{
    /// <summary>
    /// EpsonTMS1000CheckScannerController
    /// </summary>
    public class EpsonTMS1000CheckScannerController : BaseCheckScannerController, ICheckScannerController, IDisposable
    {
        #region Variables

        /// <summary>
        /// Holds the model name shown in TryConnectScanner's feedback; it is copied from
        /// ModelNumber, not read from the device.
        /// </summary>
        private string _detectedModelNumber;
        /// <summary>
        /// The open device created in ConnectToScanner; every configuration, scan, image, status
        /// and cancel call in this class goes through it, and Release closes it.
        /// </summary>
        protected MFDevice _scanner;
        /// <summary>
        /// Base settings block that the initialization helpers read from the device and write back
        /// in both PostPrint and continuous modes.
        /// </summary>
        protected MFBase _scannerBase;
        /// <summary>
        /// Holds MICR settings during initialization and, after each finished scan, the raw MICR
        /// text that GetMicrText fills in for OnScannerStatusChange.
        /// </summary>
        protected MFMicr _scanMicr;
        protected MFPrint _scannerPrint;
        /// <summary>
        /// Processing settings read from the device and written back in both scan modes.
        /// </summary>
        protected MFProcess _processor;
        /// <summary>
        /// Back-side scan settings; GetCheckSide also passes it to GetScanImage and saves its Data
        /// stream as the back image.
        /// </summary>
        protected MFScan _scanBack;
        /// <summary>
        /// Front-side scan settings; GetCheckSide also passes it to GetScanImage and saves its Data
        /// stream as the front image.
        /// </summary>
        protected MFScan _scanFront;
        /// <summary>
        /// Key for the next result: set by ScanCheck and ScanEnvelope, replaced with a new Guid in
        /// OnScannerStatusChange when null or Guid.Empty, and reset to Guid.Empty after every
        /// result.
        /// </summary>
        protected Guid? _key = null;
        protected bool _isConnected = false;
        /// <summary>
        /// Set by the task that starts a scan (false for ScanCheck and ScanAllLoadedChecks, true
        /// for ScanEnvelope) and read by OnScannerStatusChange; it is not reset after a result.
        /// </summary>
        protected bool _isEnvelope = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Uses CheckConfiguration.GetDefaultConfiguration(), so it opens the device exactly as the
        /// other constructor does.
        /// </summary>
        public EpsonTMS1000CheckScannerController()
            : this(CheckConfiguration.GetDefaultConfiguration())
        { }

        public EpsonTMS1000CheckScannerController(CheckConfiguration config)
        {
            // The image type and the four MICR delimiter letters are written into the given
            // configuration, replacing whatever the caller set; OnScannerStatusChange passes these
            // letters to MICRNormalize.Normalize with every MICR line.
            _config = config;
            _config.ImageType = ImageType.Bmp;
            _config.AmountDelimiter = "a";
            _config.DashDelimiter = "-";
            _config.OnUsDelimiter = "o";
            _config.TransitDelimiter = "t";

            // ConnectToScanner throws when the device can't be opened or its status reporting
            // can't be started, so construction fails before the queue or timer exist and no task
            // ever runs.
            ConnectToScanner();
            // The queue is created before the timer starts, because Change(0, 100) fires the first
            // ProcessQueuedTasks callback at once and then every 100 ms.
            this._taskQueue = new System.Collections.Generic.Queue<ControllerTask>();
            this._taskExectionTimer = new System.Threading.Timer(ProcessQueuedTasks);
            _taskExectionTimer.Change(0, 100);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The scanner we support is the TM-S1000. Use this value to ensure that the scanner we are connecting to is
        /// the scanner we support.
        /// </summary>
        public static string ModelNumber => "TM-S1000U";

        /// <summary>
        /// Vendor ID of the scanner we support. Use this value to ensure that the scanner we are connecting to is
        /// the scanner we support.
        /// </summary>
        public static string VendorIdentifier => "VID_04B8";

        /// <summary>
        /// Product ID of the scanner we support. Use this value to ensure that the scanner we are connecting to is
        /// the scanner we support.
        /// </summary>
        public static string ProductIdentifier => "PID_0202";

        /// <summary>
        /// Text of the last connection or initialization failure; set before each throw so the same
        /// text reaches the Error state, and never cleared on success.
        /// </summary>
        public string ErrorMessage { get; set; }

        #endregion

        #region ICheckScanner Methods

        /// <summary>
        /// Queues initialization instead of running it; the task only does its work when it finds
        /// State at PendingInitialization, which TryConnectScanner sets.
        /// </summary>
        public void Initialize()
        {
            // Task
            ControllerTask t = () =>
            {
                // base.Initialize() runs before the state check, each time this task runs.
                base.Initialize();
                var errorCode = ErrorCode.SUCCESS;

                try
                {
                    ThrowFeedback("Attempting scanner initialization.");

                    if (_currentState != ScannerControllerState.PendingInitialization)
                    {
                        // A task that finds any other state moves the controller to Error; the
                        // finally block then sees Error and leaves it there.
                        OnStateChange(ScannerControllerState.Error, string.Format("Attempted scanner initialization.  Current state of scan controller is: {0}", State));
                        return;
                    }

                    // The order is base settings, then image settings, then MICR, print and
                    // processing settings. Each helper either returns SUCCESS or throws on its
                    // first failing driver call, so a failure skips the remaining steps and
                    // reaches the catch with ErrorMessage as the exception text.
                    errorCode = InitializeScannerParameters();
                    errorCode = InitializeImageParameters();
                    errorCode = InitializeOperationalParameters();


                    _scanner.SCNGetImageQuality(out ColorDepth colorDepth, out double gamma, out Color color, out ExOption exOption);
                }
                catch (Exception ex)
                {
                    // Any exception, from the helpers or from the driver, becomes the Error state
                    // with its message.
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    // Also runs after the early return; only when nothing set Error does the state
                    // become Initialized, which every scan task requires.
                    if(State != ScannerControllerState.Error)
                    {
                        if (errorCode != ErrorCode.SUCCESS)
                            OnStateChange(ScannerControllerState.Error, "Error initializing scanner.");
                        else
                            OnStateChange(ScannerControllerState.Initialized, "Scanner initialized.");

                    }                    
                }
            };

            // Nothing runs until the timer callback takes this task from the queue.
            QueueTask(t);
        }


        /// <summary>
        /// Opens the device and starts status reporting; returns the status code or throws, and any
        /// throw here aborts the constructor.
        /// </summary>
        private ErrorCode ConnectToScanner()
        {
            // ESCNEnable(Storage.Flash) is called before the device object is created.
            MFDevice.ESCNEnable(Storage.Flash);
            // The device is opened over USB by the ModelNumber name; LastError is read only after
            // all the parameter objects are created.
            _scanner = new MFDevice(OpenType.USB, ModelNumber);
            _scannerBase = new MFBase();
            _scanFront = new MFScan();
            _scanBack = new MFScan();
            _scanMicr = new MFMicr();
            _scannerPrint = new MFPrint();
            _processor = new MFProcess();

            var errorCode = _scanner.LastError;
            if(errorCode != ErrorCode.SUCCESS)
            {
                // This failure raises ScannerNotFoundException, while the other failures in this
                // class raise a plain Exception.
                ErrorMessage = "Unable to connect to printer\n\nEnsure Driver installed correctly\nand Printer is powered on";
                throw new ScannerNotFoundException(ErrorMessage);
            }

            // The callback is attached before status reporting is turned on with
            // SCNMICRSetStatusBack; OnScannerStatusChange is the only place scan results are
            // built.
            _scanner.SCNMICRStatusCallback += this.OnScannerStatusChange;
            // BMP is set here, and GetCheckSide sets the format again before each image fetch.
            _scanner.SCNSetImageFormat(Format.BMP);

            errorCode = _scanner.SCNMICRSetStatusBack();
            // EXC_Processing counts as success here, as it does in IsCheckScannerConnected; any
            // other non-success code closes the device and aborts construction.
            if (errorCode != ErrorCode.SUCCESS && errorCode != ErrorCode.EXC_Processing)
            {
                ErrorMessage = "Error checking scanner status";
                // The callback is detached and the device closed before the throw, so the failed
                // constructor leaves no open device.
                _scanner.SCNMICRStatusCallback -= this.OnScannerStatusChange;
                _scanner.CloseMonPrinter();
                throw new Exception(ErrorMessage);
            }

            // Returns SUCCESS or EXC_Processing; the constructor does not use the value.
            return errorCode;
        }

        /// <summary>
        /// Initializes the Image parameters for the device.
        /// These values are static for current scanner controller run time and will not change.
        /// </summary>
        private ErrorCode InitializeImageParameters()
        {
            // Each pair reads the device's current settings into a parameter object with a Get
            // call and writes that object back with the matching Set. The first groups use
            // PostPrint mode, which ScanCheck and ScanEnvelope start; the later front and back
            // groups use continuous mode, which ScanAllLoadedChecks starts. Any code other than
            // SUCCESS throws with the block's ErrorMessage.
            if (_scanner.SCNMICRFunctionPostPrint(_scannerBase, FunctionType.GetBase) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the base parameters to configure the scanner to scan checks";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_scannerBase, FunctionType.SetBase) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the base parameters to configure the scanner to scan checks";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionPostPrint(_scanFront, FunctionType.GetScanFront) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the parameters to configure the scanner to scan the front side of checks";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_scanFront, FunctionType.SetScanFront) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the parameters to configure the scanner to scan the front side of checks";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionPostPrint(_scanBack, FunctionType.GetScanBack) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the parameters to configure the scanner to scan the back side of checks";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_scanBack, FunctionType.SetScanBack) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the parameters to configure the scanner to scan the back side of checks";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionPostPrint(_scanMicr, FunctionType.GetMicr) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for micr scanning";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_scanMicr, FunctionType.SetMicr) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for micr scanning";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionPostPrint(_scannerPrint, FunctionType.GetMICRPrint) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for printing";
                throw new Exception(ErrorMessage);
            }
            _scannerPrint.String[EndorsementLine.Line00] = string.Empty;

            if (_scanner.SCNMICRFunctionPostPrint(_scannerPrint, FunctionType.SetMICRPrint) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for printing";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionPostPrint(_processor, FunctionType.GetProcess) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for the scanner processor";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_processor, FunctionType.SetProcess) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for the scanner processor";
                throw new Exception(ErrorMessage);
            }


            // Others
            if (_scanner.SCNMICRFunctionContinuously(_scanFront, FunctionType.GetScanFront) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the parameters to configure the scanner to scan the front side of checks";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionContinuously(_scanFront, FunctionType.SetScanFront) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the parameters to configure the scanner to scan the front side of checks";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionContinuously(_scanBack, FunctionType.GetScanBack) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the parameters to configure the scanner to scan the back side of checks";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionContinuously(_scanBack, FunctionType.SetScanBack) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the parameters to configure the scanner to scan the back side of checks";
                throw new Exception(ErrorMessage);
            }

            // Image quality is set after both scan modes are configured; a non-SUCCESS code
            // throws, so the value this method returns is always SUCCESS.
            ErrorCode errCode = _scanner.SCNSetImageQuality(ColorDepth.Gray8, 0.0, Color.Red, ExOption.Unuseed);
            if(errCode  != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the bit size parameters for the scanner processor";
                throw new Exception( ErrorMessage);
            }
            _scanner.SCNGetImageQuality(out ColorDepth colorDepth, out double gamma, out Color color, out ExOption exOption);

            // The 200x200 dpi value is assigned to the in-memory front and back objects, which
            // GetCheckSide later passes to GetScanImage.
            _scanFront.Resolution = MfScanDpi.Dpi200x200;
            _scanBack.Resolution = MfScanDpi.Dpi200x200;

            return errCode;
        }

        /// <summary>
        /// Initializes the Scanner parameters for the device.
        /// These values are static for current scanner controller run time and will not change.
        /// </summary>
        private ErrorCode InitializeScannerParameters()
        {
            // Reads and writes back the base settings first in PostPrint mode and then in
            // continuous mode, throwing on the first failure.
            if (_scanner.SCNMICRFunctionPostPrint(_scannerBase, FunctionType.GetBase) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the base parameters to configure the scanner to scan checks";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_scannerBase, FunctionType.SetBase) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the base parameters to configure the scanner to scan checks";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionContinuously(_scannerBase, FunctionType.GetBase) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the base parameters to configure the scanner to scan checks";
                throw new Exception(ErrorMessage);
            }

            // Only this last call's code is kept; it is SUCCESS whenever the method returns,
            // because every failure throws.
            var errCode = _scanner.SCNMICRFunctionContinuously(_scannerBase, FunctionType.SetBase);

            if (errCode != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the base parameters to configure the scanner to scan checks";
                throw new Exception(ErrorMessage);
            }

            return errCode;
        }

        /// <summary>
        /// Initializes the operational parameters for the device.
        /// These values control the how the device should run and process checks.
        /// </summary>
        private ErrorCode InitializeOperationalParameters()
        {
            #region Commmon
            // MICR, print and processing settings get the same Get-then-Set round trip, first in
            // PostPrint mode and then in continuous mode, so both single-item and feeder scans use
            // them.
            if (_scanner.SCNMICRFunctionPostPrint(_scanMicr, FunctionType.GetMicr) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for micr scanning";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_scanMicr, FunctionType.SetMicr) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for micr scanning";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionPostPrint(_scannerPrint, FunctionType.GetMICRPrint) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for printing";
                throw new Exception(ErrorMessage);
            }
            _scannerPrint.String[EndorsementLine.Line00] = string.Empty;

            if (_scanner.SCNMICRFunctionPostPrint(_scannerPrint, FunctionType.SetMICRPrint) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for printing";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionPostPrint(_processor, FunctionType.GetProcess) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for the scanner processor";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionPostPrint(_processor, FunctionType.SetProcess) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for the scanner processor";
                throw new Exception(ErrorMessage);
            }

            // Others
            if (_scanner.SCNMICRFunctionContinuously(_scanMicr, FunctionType.GetMicr) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for micr scanning";
                throw new Exception(ErrorMessage);
            }

            if (_scanner.SCNMICRFunctionContinuously(_scanMicr, FunctionType.SetMicr) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for micr scanning";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionContinuously(_scannerPrint, FunctionType.GetMICRPrint) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for printing";
                throw new Exception(ErrorMessage);
            }
            _scannerPrint.String[EndorsementLine.Line00] = string.Empty;

            if (_scanner.SCNMICRFunctionContinuously(_scannerPrint, FunctionType.SetMICRPrint) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for printing";
                throw new Exception(ErrorMessage);
            }


            if (_scanner.SCNMICRFunctionContinuously(_processor, FunctionType.GetProcess) != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not get the default parameters for printing";
                throw new Exception(ErrorMessage);
            }

            // As with the other helpers, the returned code is SUCCESS whenever the method returns.
            var errCode = _scanner.SCNMICRFunctionContinuously(_processor, FunctionType.SetProcess);

            if (errCode != ErrorCode.SUCCESS)
            {
                ErrorMessage = "Could not set the default parameters for printing";
                throw new Exception(ErrorMessage);
            }

            return errCode;
            #endregion
        }



        /// <summary>
        /// Queues a single-item scan whose result carries key; a null or Guid.Empty key gets a new
        /// Guid when the result is built.
        /// </summary>
        public void ScanCheck(Guid? key)
        {
            ControllerTask t = () =>
            {
                try
                {
                    DCCAPI.BUICSetParam(160, 0); // turn off backside feeder way sort

                    // Only an Initialized controller starts a scan; otherwise feedback is sent and
                    // State stays unchanged, so the finally block has nothing to do.
                    if (State == ScannerControllerState.Initialized)
                        OnStateChange(ScannerControllerState.Scanning, "Check scan started");
                    else
                    {
                        ThrowFeedback(string.Format("Cannot start scanning unless State == Initialized.  Current state is: {0}", State));
                        return;
                    }

                    // These fields are set when this scan starts, so a scan request queued behind
                    // it does not change the key and envelope flag its result is given.
                    _isEnvelope = false;
                    _key = key;
                    // Starts a PostPrint-mode scan; images and MICR are not read here but in
                    // OnScannerStatusChange when the device reports Mf_Scan_Finished.
                    var errCode = _scanner.SCNMICRFunctionPostPrint();
                    if (errCode != ErrorCode.SUCCESS)
                        throw new Exception("Could not scan check");

                }
                catch (Exception ex)
                {
                    // A failed start leaves State at Error, which the finally block keeps, until
                    // Eject or TryConnectScanner moves it on.
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    // The task returns to Initialized after a finish or a cancel; an error leaves
                    // the state at Error.
                    if (State == ScannerControllerState.Scanning)
                        OnStateChange(ScannerControllerState.Initialized, "Check scan completed");
                    else if (State == ScannerControllerState.CancelScanning)
                        OnStateChange(ScannerControllerState.Initialized, "Check scan cancelled");

                }
            };

            QueueTask(t);
        }

        public bool IsEnvelopeCapable()
        {
            // Always true, so callers may always offer envelope scanning.
            return true;
        }

        /// <summary>
        /// Queues a continuous scan of every loaded check; it sets no key, so every result gets a
        /// key made in OnScannerStatusChange.
        /// </summary>
        public void ScanAllLoadedChecks()
        {
            ControllerTask t = () =>
            {
                try
                {
                    // Same gate as ScanCheck: any state other than Initialized gives feedback and
                    // leaves State as it is.
                    if (State == ScannerControllerState.Initialized)
                        OnStateChange(ScannerControllerState.Scanning, "Scan all loaded checks started.");
                    else
                    {
                        ThrowFeedback(string.Format("Cannot start check scanning unless State == Initialized.  Current state is: {0}", State));
                        return;
                    }

                    _isEnvelope = false;

                    // Starts continuous mode; each Mf_Scan_Finished report builds one result, and
                    // with _key at null or Guid.Empty each gets its own new Guid, e.g. three
                    // reports give three different keys.
                    var errCode = _scanner.SCNMICRFunctionContinuously();
                    if (errCode != ErrorCode.SUCCESS)
                        throw new Exception("Could not scan checks");

                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    // The "Feeder empty" message is sent whenever the task leaves Scanning without
                    // a cancel or error.
                    if (State == ScannerControllerState.Scanning)
                        OnStateChange(ScannerControllerState.Initialized, "Check scanning completed.  Feeder empty.");
                    else if (State == ScannerControllerState.CancelScanning)
                        OnStateChange(ScannerControllerState.Initialized, "Check scanning cancelled.");
                }
            };

            QueueTask(t);
        }

        /// <summary>
        /// Queues a single-item scan like ScanCheck, but its result is reported as an envelope.
        /// </summary>
        public void ScanEnvelope(Guid? key)
        {
            ControllerTask t = () =>
            {
                try
                {
                    DCCAPI.BUICSetParam(160, 0); // turn off backside feeder way sort

                    if (State == ScannerControllerState.Initialized)
                        OnStateChange(ScannerControllerState.Scanning, "Check scan started");
                    else
                    {
                        ThrowFeedback(string.Format("Cannot start scanning unless State == Initialized.  Current state is: {0}", State));
                        return;
                    }

                    // With this flag true, OnScannerStatusChange names the images EnvelopeFront
                    // and EnvelopeBack and raises OnEnvelopeScanned; it stays true until the next
                    // scan task sets it.
                    _isEnvelope = true;
                    _key = key;
                    var errCode = _scanner.SCNMICRFunctionPostPrint();
                    if (errCode != ErrorCode.SUCCESS)
                        throw new Exception("Could not scan check");

                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    if (State == ScannerControllerState.Scanning)
                        OnStateChange(ScannerControllerState.Initialized, "Check scan completed");
                    else if (State == ScannerControllerState.CancelScanning)
                        OnStateChange(ScannerControllerState.Initialized, "Check scan cancelled");

                }
            };

            QueueTask(t);
        }

        /// <summary>
        /// Runs at once on the caller's thread instead of being queued, so it can act while a scan
        /// task is in progress.
        /// </summary>
        public void CancelScan()
        {
            if (State == ScannerControllerState.Scanning)
            {
                // Cancels with a front eject; on success State becomes CancelScanning, which the
                // running scan task's finally turns back into Initialized with a cancel message.
                var errorCode = _scanner.SCNMICRCancelFunction(MfEjectType.EJECT_TYPE_FRONT);
                if (errorCode != ErrorCode.SUCCESS)
                    OnStateChange(ScannerControllerState.Error, "Could not cancel scan");
                else
                    OnStateChange(ScannerControllerState.CancelScanning, null);
            }                
            else
                ThrowFeedback("Cancel request ignored. Scanning is not in progress.");
        }

        /// <summary>
        /// Queues an eject; the task only does its work from Initialized or Error.
        /// </summary>
        public void Eject()
        {
            ControllerTask t = () =>
            {
                try
                {
                    // base.Eject() runs even when the request is then ignored.
                    base.Eject();

                    // Error is accepted here, so a successful eject is a way back from Error to
                    // Initialized.
                    if(State != ScannerControllerState.Initialized && State != ScannerControllerState.Error)
                    {
                        ThrowFeedback(string.Format("Eject request ignored.  Scanner 'State' is currently: {0}", State));
                        return;
                    }
                    OnStateChange(ScannerControllerState.Ejecting, null);

                    // Uses the same cancel-with-front-eject call as CancelScan; a non-SUCCESS code
                    // moves State to Error.
                    var errorCode = _scanner.SCNMICRCancelFunction(MfEjectType.EJECT_TYPE_FRONT);
                    if (errorCode != ErrorCode.SUCCESS)
                        OnStateChange(ScannerControllerState.Error, "Could not eject check");

                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    // Only a state still at Ejecting returns to Initialized; a failed eject has
                    // already moved it to Error.
                    if (State == ScannerControllerState.Ejecting)
                        OnStateChange(ScannerControllerState.Initialized, null);

                }
            };

            QueueTask(t);
        }

        public void Release()
        {
            ControllerTask t = () =>
            {
                try
                {
                    // Stops any pending function with a front eject, turns off status reporting,
                    // detaches the callback and closes the device, in that order; the returned
                    // codes do not change the outcome.
                    var errorCode = _scanner.SCNMICRCancelFunction(MfEjectType.EJECT_TYPE_FRONT);
                    errorCode = _scanner.SCNMICRCancelStatusBack();
                    _scanner.SCNMICRStatusCallback -= this.OnScannerStatusChange;
                    _scanner.CloseMonPrinter();
                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    // State becomes Released unless an exception set Error or State was already
                    // Error when the task ran.
                    if (State != ScannerControllerState.Error)
                        OnStateChange(ScannerControllerState.Released, "Scanner released");

                }
            };

            QueueTask(t);
        }

        public void Dispose()
        {
            // When not Released, queues Release and spins with Thread.Sleep(0) until
            // HasQueuedTasks returns false, so Dispose blocks until the timer has run every queued
            // task, Release included.
            if (State != ScannerControllerState.Released)
            {
                Release();
                while (HasQueuedTasks())
                    System.Threading.Thread.Sleep(0);
            }                
        }

        public bool IsCheckScannerConnected(out string modelNumber)
        {
            // modelNumber is always the ModelNumber constant, whatever the device answers and even
            // when the call fails.
            modelNumber = EpsonTMS1000CheckScannerController.ModelNumber;

            try
            {
                // Scanner Status Check
                var errCode = _scanner.GetRealStatus(out ASB asb);

                // EXC_Processing counts as connected, matching ConnectToScanner; any other code or
                // an exception gives false.
                if (errCode == ErrorCode.SUCCESS || errCode == ErrorCode.EXC_Processing)
                    return true;
                else
                    return false;
            }
            catch(Exception)
            {
                return false;
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Driver callback attached in ConnectToScanner; it returns at once for every status except
        /// Mf_Scan_Finished and otherwise builds and raises one result for transactionNumber.
        /// </summary>
        void OnScannerStatusChange(int transactionNumber, MainStatus mainStatus, ErrorCode subStatus, string portName)
        {
            // Check Scanning Complete
            if (mainStatus != MainStatus.Mf_Scan_Finished)
                return;

            // Check side names are the default; the envelope flag below swaps in the envelope
            // names.
            var imageSideFront = ImageSide.CheckFront;
            var imageSideBack = ImageSide.CheckBack;

            // _isEnvelope is read when the scan finishes. The scan task that started the scan set it,
            // and it decides which side names and which event are used.
            if (_isEnvelope)
            {
                imageSideFront = ImageSide.EnvelopeFront;
                imageSideBack = ImageSide.EnvelopeBack;
            }

            //get micr
            _scanMicr.MicrOcrSelect = MfMicrType.MicrOnly;
            // MICR-only reading without parsing, so MicrStr holds the raw line that
            // MICRNormalize.Normalize converts with the configured delimiter letters.
            _scanMicr.Parsing = false;
            var errCode = _scanner.GetMicrText(transactionNumber, _scanMicr);
            // MicrStr is cut at its first '\0', keeping only the text before it.
            var micr = _scanMicr.MicrStr.Substring(0, _scanMicr.MicrStr.IndexOf('\0'));

            var normalizedMicr = MICRNormalize.Normalize(micr, _config.AmountDelimiter, _config.DashDelimiter, _config.OnUsDelimiter, _config.TransitDelimiter);
            // A failed MICR read does not stop the result. The error name is appended in
            // parentheses so the text still reaches the caller, e.g. "t123t456o" becomes
            // ":123:456<(SomeError)".
            if (errCode != ErrorCode.SUCCESS)
                normalizedMicr = normalizedMicr + "(" + errCode.ToString() + ")";

            //get image front
            var nextId = GetNextId();

            // Both file names come from one GetNextId value and differ only by side, so the front
            // and back of an item share the id.
            var frontFileName = GetFileName(nextId, imageSideFront, _config.ImageType);
            // The path joins ImageDirectory and the name with a backslash, the same way SaveImage
            // builds the path it writes.
            var frontFilePath = string.Format(@"{0}\{1}", _config.ImageDirectory, frontFileName);


            //get image back
            var backFileName = GetFileName(nextId, imageSideBack, _config.ImageType);
            var backFilePath = string.Format(@"{0}\{1}", _config.ImageDirectory, backFileName);

            // Front first, then back; each call switches the device face and image format before
            // fetching and saving.
            GetCheckSide(imageSideFront, frontFileName, transactionNumber);
            GetCheckSide(imageSideBack, backFileName, transactionNumber);

            //make sure we have an id and assign it to the result set
            _key = _key.HasValue && _key.Value != Guid.Empty
                ? _key
                : Guid.NewGuid();

            //when we send to app development, we actually need to send the following:
            //image quality (resolution, background color and contrast)
            //image type (PNG,BMP,TIF,JPG)
            //image format (B&W - dispensed value, Gray Scale or color)
            //image save location
            //CheckScanResult and two ImageInfo's
            var result = new CheckScanResult
            {
                Key = _key.Value,
                ImageColor = ImageColor.BlackAndWhite,
                ImageContrast = _config.ImageContrast,
                ImageResolution = _config.ImageResolution,
                ImageType = _config.ImageType,
                ImageLocation = _config.ImageScanDestination,
                MICRLine = normalizedMicr
            };

            // The result and both ImageInfos share one key, so the two images can be matched to
            // their result.
            var imageFrontInfo = new ImageInfo
            {
                Id = _key.Value,
                ImageName = frontFileName,
                ImagePath = frontFilePath,
                ImageType = _config.ImageType,
                Side = imageSideFront
            };

            result.ImageInfos.Add(imageFrontInfo);

            var imageBackInfo = new ImageInfo
            {
                Id = _key.Value,
                ImageName = backFileName,
                ImagePath = backFilePath,
                ImageType = _config.ImageType,
                Side = imageSideBack
            };

            result.ImageInfos.Add(imageBackInfo);

            //check for envelope/check - this matters
            if (_isEnvelope)
            {
                // Exactly one event is raised per finished scan: OnEnvelopeScanned for envelopes,
                // OnCheckScanned otherwise.
                OnEnvelopeScanned(result);
            }
            else
            {
                OnCheckScanned(result);
            }

            // Reset so a later scan without a key gets a fresh Guid; e.g. ScanCheck(k) yields k
            // once, and a following continuous item gets a new Guid instead of k.
            _key = Guid.Empty;
        }

        /// <summary>
        /// Queues a task that does not query the device: it takes the model from the constant and
        /// moves State to PendingInitialization.
        /// </summary>
        public void TryConnectScanner(bool initializeIfDetected)
        {
            
            ControllerTask t = () =>
            {
                ThrowFeedback("Attempting to connect digital check scanner");

                // detect scanner
                _detectedModelNumber = EpsonTMS1000CheckScannerController.ModelNumber;

                ThrowFeedback(string.Format("Scanner detected.  Model: {0}", _detectedModelNumber));

                // Set unconditionally, and it is the only state the Initialize task accepts.
                OnStateChange(ScannerControllerState.PendingInitialization, null);

                // Initialization is queued as a separate task behind this one, so it runs after
                // the PendingInitialization state is set.
                if(initializeIfDetected)
                    Initialize();
            };

            QueueTask(t);
        }


        private void GetCheckSide(ImageSide checkSide, string fileName, int transactionNumber)
        {
            // Only Jpg maps to JPEG; every other image type, including the Bmp the constructor
            // sets, is fetched as BMP.
            Format format = _config.ImageType == ImageType.Jpg ? Format.JPEG : Format.BMP;

            ScanSide scanSide;
            // CheckFront and EnvelopeFront use the front face; any other side, both backs
            // included, uses the back face.
            switch (checkSide)
            {
                case ImageSide.CheckFront:
                case ImageSide.EnvelopeFront:
                    scanSide = ScanSide.Front;
                    break;
                default:
                    scanSide = ScanSide.Back;
                    break;
            }

            // When either call fails, no image is fetched or saved for that side and no error is
            // raised.
            if (_scanner.SCNSelectScanFace(scanSide) == ErrorCode.SUCCESS && _scanner.SCNSetImageFormat(format) == ErrorCode.SUCCESS)
            {
                switch (scanSide)
                {
                    // Front/Envelope Front
                    case ScanSide.Front:
                        // The image arrives in the side's parameter object, and its Data stream is
                        // then written to disk.
                        _scanner.GetScanImage(transactionNumber, _scanFront);
                        SaveImage(fileName, _scanFront.Data);
                        break;
                    // Back/Envelope Back
                    case ScanSide.Back:
                        _scanner.GetScanImage(transactionNumber, _scanBack);
                        SaveImage(fileName, _scanBack.Data);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates or overwrites ImageDirectory\fileName and copies data into it through one buffer
        /// sized by data.Length, so the stream must report its length; data is closed afterwards.
        /// </summary>
        private void SaveImage(string fileName, System.IO.Stream data)
        {
            using (FileStream inFile = new FileStream(_config.ImageDirectory + string.Format
                (@"\{0}", fileName), FileMode.Create))
            {
                byte[] buffer = new byte[data.Length];
                data.Read(buffer, 0, buffer.Length);
                inFile.Write(buffer, 0, buffer.Length);
                data.Close();
            }
             
        }

        #endregion
    }
}
