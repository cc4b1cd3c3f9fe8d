/*
 * Controls a check scanner through the native calls wrapped by DCCAPI, turning public requests
 * into queued tasks and reporting progress through events. The constructor connects to the device
 * and starts a timer that runs up to three queued tasks every 100 ms under a lock, so queued tasks
 * never overlap. _currentState gates the work: Initialize must reach Initialized before a scan is
 * accepted, and each scan goes from Scanning back to Initialized, or to Error on failure.
 * ApplyConfig sends the configuration to the device and obtains four native image buffers kept in
 * static fields. Each scan copies those buffers into byte arrays, optionally writes files, and
 * raises a result event. Release frees the buffers and ends the native session.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Vision.CheckImaging.Interface;

namespace Vision.CheckImaging.ScannerController.DigitalCheck
{
    /// <summary>
    /// Initialize, TryConnectScanner, the three scan methods, Eject and Release only queue a
    /// ControllerTask and return at once. The device work and the events it raises happen later on
    /// the timer thread. CancelScan, ConnectToScanner, IsCheckScannerConnected and the property
    /// reads run directly on the caller's thread.
    /// </summary>
    public class DigiCheckScannerController : BaseCheckScannerController, ICheckScannerController, IDisposable
    {
        #region Members
        /// <summary>
        /// Native memory handles written by DCCAPI.MemoryGet in ApplyConfig and passed to
        /// MemoryRelease in Release. They are static, so every instance of this controller shares
        /// them.
        /// </summary>
        static int _tifImgHandleFront = 0;
        static int _tifImgHandleBack = 0;
        static int _jpgImgHandleFront = 0;
        static int _jpgImgHandleBack = 0;
        /// <summary>
        /// Buffer addresses written by MemoryGet alongside the handles. Both scan paths cast them
        /// to IntPtr for Marshal.Copy and send them to DCCScan as text after "MD:".
        /// </summary>
        static int _tifImgMemPtrFront = 0;
        static int _tifImgMemPtrBack = 0;
        static int _jpgImgMemPtrFront = 0;
        static int _jpgImgMemPtrBack = 0;
        /// <summary>
        /// Fixed identification strings, returned unchanged on every read.
        /// </summary>
        public static string ModelNumber
        { get { return "DigiCheck TellerScan TS240"; } }
        public static string VendorIdentifier
        { get { return "VID_08B1"; } }
        public static string ProductIdentifier
        { get { return "PID_0019"; } }
        #endregion 

        #region Events
        /// <summary>
        /// Raised synchronously by OnStateChange, ThrowFeedback and OnCheckScanned. Queued work
        /// raises them on the timer thread, and CancelScan raises them on the caller's thread.
        /// </summary>
        public event StateChangedEventHander StateChanged;
        public event CheckFeedbackEventHandler Feedback;
        public event CheckScannedEventHandler CheckScanned;
        #endregion 

        #region Properties
        /// <summary>
        /// Reads the base field _currentState. Tasks write it on the timer thread and CancelScan
        /// writes it on the caller's thread, which is how a running scan loop sees a cancel
        /// request.
        /// </summary>
        public ScannerControllerState State { get { return _currentState; } }

        /// <summary>
        /// Calls the device on every read rather than caching, so the scan loop checks the feeder
        /// again before each document.
        /// </summary>
        public bool FeederIsLoaded => IsFeederLoaded();
        #endregion 

        #region Ctor
        /// <summary>
        /// Uses the default configuration from CheckConfiguration, then runs the same steps as the
        /// other constructor.
        /// </summary>
        public DigiCheckScannerController()
            : this(CheckConfiguration.GetDefaultConfiguration())
        {
        }

        public DigiCheckScannerController(CheckConfiguration config)
        {
            _config = config;
            base.Initialize();
            // ConnectToScanner throws ScannerNotFoundException when BUICInit fails. That aborts
            // construction before the queue and timer exist. No initialization is queued here, so
            // a caller must still call Initialize.
            ConnectToScanner();
            _taskQueue = new Queue<ControllerTask>();
            // Due time 0 and period 100 ms: the first tick fires at once, then one fires every 100
            // ms. The queue is created first because the callback locks and reads it.
            _taskExectionTimer = new Timer(ProcessQueuedTasks);
            _taskExectionTimer.Change(0, 100);
        }
        #endregion 

        #region Task Queue
        /// <summary>
        /// Locks the queue itself rather than _taskQueueLock. Callers can therefore enqueue while a
        /// long task, such as a full scan loop, holds _taskQueueLock, and the new task waits for a
        /// later tick.
        /// </summary>
        private void QueueTask(ControllerTask task)
        {
            lock (_taskQueue)
            {
                _taskQueue.Enqueue(task);
            }
        }
        private void ProcessQueuedTasks(object state)
        {
            // Worked count: starting at 3, the pre-decrement tests 2, 1 and 0 against -1 and
            // passes, then -1 fails. At most three tasks run per tick, and any others wait for the
            // next tick.
            int tasksToProcess = 3;
            lock (_taskQueueLock)
            {
                // Each task runs on the timer thread while the lock is held. A task that queues
                // another task only adds it, and the new task runs after the ones already waiting.
                // The queue itself is locked for each dequeue, as QueueTask locks it.
                while (HasQueuedTasks() && --tasksToProcess > -1)
                {
                    ControllerTask task;
                    lock (_taskQueue)
                        task = _taskQueue.Dequeue();
                    // No catch surrounds this call. The task bodies in this class put their device
                    // calls inside their own try blocks and report failures through OnStateChange.
                    task.Invoke();
                }
            }
        }
        /// <summary>
        /// Takes the queue lock only for the count, so the answer can change as soon as it returns.
        /// Dispose polls it in a loop.
        /// </summary>
        private bool HasQueuedTasks()
        {
            bool tasksAreQueued;
            lock (_taskQueue)
            {
                tasksAreQueued = _taskQueue.Count > 0;
            }
            return tasksAreQueued;
        }
        #endregion

        #region Methods
        public void TryConnectScanner(bool initializeIfDetected)
        {
            // The connect attempt only forces the state to PendingInitialization, so the state check
            // inside Initialize passes. Initialize then queues its own task, which runs after
            // anything already waiting.
            ControllerTask connectTask = new ControllerTask(() =>
            {
                ThrowFeedback("Attempting to connect digital check scanner");
                // With the flag false, the task only raises the feedback message and leaves the
                // state unchanged.
                if (initializeIfDetected)
                {
                    _currentState = ScannerControllerState.PendingInitialization;
                    Initialize();
                }
            });
            QueueTask(connectTask);
        }
        /// <summary>
        /// Queues the initialization, and the outcome arrives as a StateChanged event with
        /// Initialized or Error. Tasks already queued run first, so the state checked inside is the
        /// one they leave behind.
        /// </summary>
        public void Initialize()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                base.Initialize();
                int result = 0;
                try
                {
                    ThrowFeedback("Attempting scanner initialization.");

                    // Initialization is accepted only from PendingInitialization. From any other state it
                    // reports Error and applies no settings.
                    if (_currentState != ScannerControllerState.PendingInitialization)
                    {
                        OnStateChange(ScannerControllerState.Error,
                            $"Attempted scanner initialization.  Current state of scan controller is: {State}");
                        return;
                    }

                    // Apply scanner params
                    result = ApplyConfig();

                }
                catch (Exception ex)
                {
                    // An exception leaves State as Error, so the finally block below raises no
                    // second event.
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                    return;
                }
                finally
                {
                    // The finally block runs after the early return as well. ApplyConfig reports
                    // its own config errors by setting Error, and it may return 0 when it does.
                    // The State test, not result alone, keeps those cases from being reported as
                    // Initialized. Example: an unknown resolution sets Error and returns 0, and
                    // this block is skipped.
                    if (State != ScannerControllerState.Error)
                    {
                        if (result < 0)
                        {
                            // A negative result with State not yet Error means a device call
                            // failed without ApplyConfig reporting it. Any resolved text goes out
                            // as Feedback before the generic Error message.
                            if (!String.IsNullOrEmpty(DCCAPI.ResolveErrorMessage(result)))
                            {
                                Feedback?.Invoke(
                                    this,
                                    new CheckFeedbackEventArgs
                                    {
                                        Message = DCCAPI.ResolveErrorMessage(result)
                                    });
                            }
                            OnStateChange(ScannerControllerState.Error,
                                "Error initializing scanner.");
                        }

                        else
                            OnStateChange(ScannerControllerState.Initialized,
                                "Scanner initialized.");
                    }
                }
            });
            QueueTask(task);
        }
        /// <summary>
        /// Runs on the caller's thread. The ini path is built from the directory of the executing
        /// assembly and sent as string parameter 135 before BUICInit. A negative BUICInit result
        /// becomes ScannerNotFoundException.
        /// </summary>
        public void ConnectToScanner()
        {
            //initalize the DccUsb Device
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\DigitalCheckCorp\\Ref\\BUICSCAN.ini";
            DCCAPI.BUICSetParamString(135, path);
            if (DCCAPI.BUICInit() < 0)
            {
                throw new ScannerNotFoundException("Unable to connect to your scanner.\n\nEnsure that driver is installed correctly\nand scanner is powered on");
            }
        }
        /// <summary>
        /// Sends the configuration in a fixed order: batch mode, resolution, image directory,
        /// color, contrast, endorsement, then the four image buffers. An unknown enum value or a
        /// failed endorsement call sets Error and returns early, before the buffers are obtained.
        /// The value returned is the code from the last device call whose result was kept, and
        /// Initialize tests it for a negative number.
        /// </summary>
        int ApplyConfig()
        {
            //set the feeder operation to continuous
            ApplyDefaultSettings();

            int result = 0;
            // Jpg in the ImageType flags decides whether the resolution is also sent as parameter
            // 150, while parameter 6 is sent for either resolution. Example: dpi300 with Jpg sends
            // (150, 300) and then (6, 4). dpi200 without Jpg sends only (6, 1).
            bool isSaveGrayScale = (_config.ImageType & ImageType.Jpg) == ImageType.Jpg;

            if (_config.ImageResolution == ImageResolution.dpi200)
            {
                if (isSaveGrayScale)
                {
                    result = DCCAPI.BUICSetParam(150, 200);
                }

                result = DCCAPI.BUICSetParam(6, 1);
            }
            else if (_config.ImageResolution == ImageResolution.dpi300)
            {
                if (isSaveGrayScale)
                {
                    result = DCCAPI.BUICSetParam(150, 300);
                }

                result = DCCAPI.BUICSetParam(6, 4);
            }
            else
            {
                OnStateChange(ScannerControllerState.Error, $"Config Error: Unknown image resolution: {_config.ImageResolution}");
                return result;
            }

            // A failed creation is caught and reported as Error. An existing directory is left
            // untouched.
            if (_config.ImageScanDestination == ScanDestination.Disk && !Directory.Exists(_config.ImageDirectory))
            {
                try
                {
                    Directory.CreateDirectory(_config.ImageDirectory);
                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, "image destination does not exist. " + ex.Message);
                    return result;
                }
            }

            // Parameters 119 and 126 both get 0 for BlackAndWhite and 1 for GreyScale. Any other
            // ImageColor stops here with Error.
            if (_config.ImageColor == ImageColor.BlackAndWhite)
            {
                result = DCCAPI.BUICSetParam(119, 0);
                result = DCCAPI.BUICSetParam(126, 0);
            }
            else if (_config.ImageColor == ImageColor.GreyScale)
            {
                result = DCCAPI.BUICSetParam(119, 1);
                result = DCCAPI.BUICSetParam(126, 1);
            }
            else
            {
                OnStateChange(ScannerControllerState.Error, "Encountered unknown image color: " + _config.ImageColor.ToString());
                return result;
            }

            // The front and rear thresholds always receive the same value: 9 for Medium, 10 for
            // Light and 11 for Dark.
            if (_config.ImageContrast == ImageContrast.Medium)
            {
                result = DCCAPI.BUICSetParam(DCCAPI.BPARAM_FRONTTHRESHOLD, 9);
                result = DCCAPI.BUICSetParam(DCCAPI.BPARAM_REARTHRESHOLD, 9);
            }
            else if (_config.ImageContrast == ImageContrast.Light)
            {
                result = DCCAPI.BUICSetParam(DCCAPI.BPARAM_FRONTTHRESHOLD, 10);
                result = DCCAPI.BUICSetParam(DCCAPI.BPARAM_REARTHRESHOLD, 10);
            }
            else if (_config.ImageContrast == ImageContrast.Dark)
            {
                result = DCCAPI.BUICSetParam(DCCAPI.BPARAM_FRONTTHRESHOLD, 11);
                result = DCCAPI.BUICSetParam(DCCAPI.BPARAM_REARTHRESHOLD, 11);
            }
            else
            {
                OnStateChange(ScannerControllerState.Error, $"Config Error: Unknown image contrast: {_config.ImageContrast}");
                return result;
            }

            // set endorsement settings
            if (_config.Endorsement != null)
            {
                EndorsementSettings endorsementSettings = _config.Endorsement;
                // A null Endorsement never reaches this point, so no endorsement call is made at
                // all. Virtual mode casts Location and Rotation to int and sends Font by its
                // ToString text.
                if (_config.Endorsement.Mode == EndorsementMode.Virtual)
                {
                    result = DCCAPI.DCCScanVirtualEndorsement(
                        endorsementSettings.EndorsementText,
                        1,
                        (int)endorsementSettings.Location,
                        0,
                        0,  //use default text size
                        endorsementSettings.TextHeight,
                        endorsementSettings.OffsetLeft,
                        endorsementSettings.OffsetTop,
                        endorsementSettings.Bold ? 1 : 0,
                        endorsementSettings.Italic ? 1 : 0,
                        (int)endorsementSettings.Rotation,
                        0, //rotation start is left to right if rotation is set to zero
                        endorsementSettings.Red,
                        endorsementSettings.GreenOrGrey,
                        endorsementSettings.Blue,
                        endorsementSettings.Font.ToString()
                        );
                    // A negative return becomes Error with the resolved message and stops
                    // ApplyConfig before the buffers are obtained.
                    if (result < 0)
                    {
                        OnStateChange(ScannerControllerState.Error, DCCAPI.ResolveErrorMessage(result));
                        return result;
                    }
                }
                else if (_config.Endorsement.Mode == EndorsementMode.Print)
                {
                    result = DCCAPI.BUICSetParam(DCCAPI.BPARAM_PRINTER, 1);
                    // The printer parameter's return is compared only with -553, which is reported
                    // as a missing print head. The code then goes on to DCCBatchPrintBMP, and a
                    // negative return from that call is reported through ResolveErrorMessage.
                    if (result == -553)
                    {
                        OnStateChange(ScannerControllerState.Error, "Print endorsement configured but no print head detected.");
                        return result;
                    }

                    result = DCCAPI.DCCBatchPrintBMP(endorsementSettings.EndorsementText, 100, 0, 0, 0,
                        endorsementSettings.TextHeight,
                        endorsementSettings.OffsetLeft,
                        endorsementSettings.OffsetTop,
                        endorsementSettings.Bold ? 1 : 0,
                        endorsementSettings.Italic ? 1 : 0,
                        endorsementSettings.Font.ToString());
                    if (result < 0)
                    {
                        OnStateChange(ScannerControllerState.Error, DCCAPI.ResolveErrorMessage(result));
                        return result;
                    }
                }
                else
                {
                    OnStateChange(ScannerControllerState.Error,
                        $"encountered unknown endorsement mode: {_config.Endorsement.Mode}");
                    return result;
                }
            }

            // Create memory pointers for images
            DCCAPI.MemoryGet(ref _tifImgHandleFront, ref _tifImgMemPtrFront);
            DCCAPI.MemoryGet(ref _tifImgHandleBack, ref _tifImgMemPtrBack);
            DCCAPI.MemoryGet(ref _jpgImgHandleFront, ref _jpgImgMemPtrFront);
            DCCAPI.MemoryGet(ref _jpgImgHandleBack, ref _jpgImgMemPtrBack);

            // Reached only when every setting above was accepted. The MemoryGet returns are not
            // kept, so result is still the return of the last parameter or endorsement call.
            return result;
        }

        /// <summary>
        /// Always returns true without asking the device.
        /// </summary>
        public bool IsEnvelopeCapable()
        {
            return true;
        }

        /// <summary>
        /// The return value is dropped. A failure inside SetScannerMode still sets Error, so
        /// ApplyConfig carries on and Initialize's finally block then skips the Initialized event.
        /// </summary>
        private void ApplyDefaultSettings()
        {
            SetScannerMode(ScannerBatchTypeCode.Check);
        }

        /// <summary>
        /// Maps the batch type to the value sent as parameter 7: Check and None give 2, Envelope
        /// gives 0, and any other value keeps the starting 2. A negative device return sets Error
        /// with the resolved message and is also returned.
        /// </summary>
        private int SetScannerMode(ScannerBatchTypeCode scannerBatchType)
        {
            int batchType = 2;

            // configure document task
            switch (scannerBatchType)
            {
                case ScannerBatchTypeCode.Check:
                    {
                        batchType = 2;
                        break;
                    }
                case ScannerBatchTypeCode.None:
                    {
                        batchType = 2;
                        break;
                    }
                case ScannerBatchTypeCode.Envelope:
                    {
                        batchType = 0;
                        break;
                    }
                default:
                    break;
            }

            int result = DCCAPI.BUICSetParam(7, batchType);

            if (result < 0)
            {
                OnStateChange(ScannerControllerState.Error, DCCAPI.ResolveErrorMessage(result));
                return result;
            }

            return result;
        }

        /// <summary>
        /// Queues one task that feeds documents until the feeder is empty, a cancel is seen, or a
        /// scan sets Error. The task never calls SetScannerMode, so it uses the batch mode last
        /// sent: Check after ApplyConfig or ScanCheck, Envelope after ScanEnvelope.
        /// </summary>
        public void ScanAllLoadedChecks()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                base.ScanAllLoadedChecks();

                bool empty = false;

                try
                {
                    // Any state other than Initialized only raises Feedback. The return still
                    // passes through the finally block, which changes nothing unless State is
                    // Scanning or CancelScanning.
                    if (State == ScannerControllerState.Initialized)
                        OnStateChange(ScannerControllerState.Scanning,
                            "Scan all loaded checks started.");
                    else
                    {
                        ThrowFeedback($"Cannot start check scanning unless State == Initialized.  Current state is: {State}");
                        return;
                    }

                    // Parameter 160 is 1 for the length of the run and is set back to 0 after the
                    // loop. ScanCheck and ScanEnvelope send 0 before their single scan.
                    DCCAPI.BUICSetParam(160, 1);

                    // Captured before the loop so the finally block can tell a run that found no
                    // documents from one that emptied the feeder. Example: with an empty feeder
                    // the loop is skipped, empty is true, and the finally reports "Cannot start
                    // check scanning. Feeder empty."
                    empty = !FeederIsLoaded;

                    while (FeederIsLoaded)
                    {
                        // CancelScanning is set from another thread by CancelScan. It is checked only
                        // between checks, so the check being scanned always finishes.
                        if (State == ScannerControllerState.CancelScanning)
                        {
                            // The state goes straight to Initialized here with the default "State:
                            // Initialized" message. The finally block's cancel branch fires only
                            // when the cancel lands after the loop has already ended.
                            OnStateChange(ScannerControllerState.Initialized, null);
                            break;
                        }

                        // InternalScanCheck sets Error on a negative DCCScan result. Breaking here
                        // ends the run, and the finally block leaves State as Error.
                        if (State == ScannerControllerState.Error)
                            break;

                        InternalScanCheck();
                    }

                    // Runs after every normal loop exit, including cancel and error, but not after
                    // an exception.
                    DCCAPI.BUICClearDocument();
                    DCCAPI.BUICSetParam(160, 0);
                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                    return;
                }
                finally
                {
                    if (State == ScannerControllerState.Scanning)
                    {
                        if (empty)
                            OnStateChange(ScannerControllerState.Initialized,
                                "Cannot start check scanning. Feeder empty.");
                        else
                            OnStateChange(ScannerControllerState.Initialized,
                                "Check scanning completed. Feeder empty.");
                    }
                    else if (State == ScannerControllerState.CancelScanning)
                        OnStateChange(ScannerControllerState.Initialized,
                           "Check scanning cancelled.");
                }
            });

            QueueTask(task);
        }
        /// <summary>
        /// Queues a single-document scan. A given key becomes the result's Key, and without one
        /// InternalScanCheck makes a new Guid.
        /// </summary>
        public void ScanCheck(Guid? key = null)
        {
            // Scan a single check
            ControllerTask task = new ControllerTask(() =>
            {

                try
                {
                    // Check mode and parameter 160 = 0 are sent before the state test, so they
                    // reach the device even when the scan is then refused.
                    SetScannerMode(ScannerBatchTypeCode.Check);
                    DCCAPI.BUICSetParam(160, 0);
                    // ensure state is intialized and scan has not been recently canceled
                    if (State == ScannerControllerState.Initialized)
                        OnStateChange(ScannerControllerState.Scanning,
                            "Check scan started");
                    else
                    {
                        ThrowFeedback($"Cannot start scanning unless State == Initialized.  Current state is: {State}");
                        return;
                    }

                    // State is already Scanning here, so this return still goes through the
                    // finally block. After the empty-feeder Feedback, the state moves back to
                    // Initialized with "Check scan completed".
                    if (!FeederIsLoaded)
                    {
                        ThrowFeedback("Check feeder empty.  No checks could be scanned.");
                        return;
                    }

                    InternalScanCheck(key);
                    DCCAPI.BUICClearDocument();
                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                    return;
                }
                finally
                {
                    if (State == ScannerControllerState.Scanning)
                    {
                        OnStateChange(ScannerControllerState.Initialized,
                            "Check scan completed");
                    }
                    else if (State == ScannerControllerState.CancelScanning)
                        OnStateChange(ScannerControllerState.Initialized,
                            "Check scan cancelled");
                }
            });
            QueueTask(task);
        }   
        /// <summary>
        /// Scans one document into the four static buffers, copies each buffer into a managed
        /// array, reads the OCR MICR text, optionally writes files, and raises CheckScanned. It
        /// relies on ApplyConfig having filled the buffer addresses and on the caller having set
        /// the batch mode and State. A negative DCCScan return sets Error and raises no result.
        /// </summary>
        private void InternalScanCheck(Guid? key = null)
        {
            int result = 0;
            int anyErrors = 0;
            int nextDocCountDown = 0;
            StringBuilder micrLine = new StringBuilder(255);
            DCCAPI.typDocStatus docStatus = DCCAPI.typDocStatus.CreateInstance();

            // Each destination string is "MD:" followed by the decimal value of one buffer
            // address, one per side and format. micrLine has a capacity of 255, and it is passed
            // with the ref arguments for the native call to fill.
            result = DCCAPI.DCCScan(
                "MD:" + _tifImgMemPtrFront,
                "MD:" + _tifImgMemPtrBack,
                "MD:" + _jpgImgMemPtrFront,
                "MD:" + _jpgImgMemPtrBack,
                micrLine,
                    ref anyErrors,    // [0] is no error
                    ref nextDocCountDown,
                    ref docStatus    // [0] is ON-US, [1] is AUX, [2] is Any error
                );

            if (result < 0)
            {
                OnStateChange(ScannerControllerState.Error, DCCAPI.ResolveErrorMessage(result));
                return;
            }

            //read the DIB image buffers into a byte array
            byte[] tifImgFrontData = new byte[DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrFront)];
            // Each array is sized by DCCGetSinglePageSize for its own buffer, and these lengths
            // later become the ImageInfo Size values.
            byte[] tifImgBackData = new byte[DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrBack)];
            byte[] jpgImgFrontData = new byte[DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrFront)];
            byte[] jpgImgBackData = new byte[DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrBack)];

            //copy the data from buffers into byte arrays
            Marshal.Copy((IntPtr)_tifImgMemPtrFront, tifImgFrontData, 0, DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrFront));
            // The byte count for each copy is fetched again from DCCGetSinglePageSize, and the int
            // address is widened to IntPtr for Marshal.Copy.
            Marshal.Copy((IntPtr)_tifImgMemPtrBack, tifImgBackData, 0, DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrBack));
            Marshal.Copy((IntPtr)_jpgImgMemPtrFront, jpgImgFrontData, 0, DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrFront));
            Marshal.Copy((IntPtr)_jpgImgMemPtrBack, jpgImgBackData, 0, DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrBack));

            StringBuilder ocrMicrLine = new StringBuilder(255);
            StringBuilder ocrMicrLineConfidence = new StringBuilder(255);
            // The OCR text and its confidence text go into the result whatever this call returns.
            result = DCCAPI.DCCScanGetOCRMicr(ocrMicrLine, ocrMicrLineConfidence); //retrieve OCR data

            // Build file names
            int id = GetNextId();
            // One id from GetNextId names all four files, so the front and back TIFF and JPEG
            // images of a document share it. Each path joins ImageDirectory and the name with a
            // backslash.
            string frontTiffName = GetFileName(id, ImageSide.CheckFront, ImageType.Tif);
            string backTiffName = GetFileName(id, ImageSide.CheckBack, ImageType.Tif);
            string frontJpegName = GetFileName(id, ImageSide.CheckFront, ImageType.Jpg);
            string backJpegName = GetFileName(id, ImageSide.CheckBack, ImageType.Jpg);

            string imgFileFront = $"{_config.ImageDirectory}\\{frontTiffName}";
            string imgFileBack = $"{_config.ImageDirectory}\\{backTiffName}";
            string imgFileFrontGS = $"{_config.ImageDirectory}\\{frontJpegName}";
            string imgFileBackGS = $"{_config.ImageDirectory}\\{backJpegName}";

            // All three are flag tests, so a destination with both Disk and Memory set writes
            // files and also attaches the bytes.
            bool includeGrayScale = (ImageType.Jpg & _config.ImageType) == ImageType.Jpg;
            bool shouldSaveFile = (ScanDestination.Disk & _config.ImageScanDestination) == ScanDestination.Disk;
            bool shouldIncludeData = (ScanDestination.Memory & _config.ImageScanDestination) == ScanDestination.Memory;

            // TIFF files are written whenever Disk is set, and JPEG files only when Jpg is also in
            // ImageType. FileMode.Create overwrites any existing file with the same name.
            if (shouldSaveFile)
            {
                if (includeGrayScale)
                {
                    using (FileStream fsFrontGSImg = new FileStream(imgFileFrontGS, FileMode.Create, FileAccess.Write))
                    {
                        fsFrontGSImg.Write(jpgImgFrontData, 0, jpgImgFrontData.Length);
                        fsFrontGSImg.Flush();
                        fsFrontGSImg.Close();
                    }
                    using (FileStream fsBackGSImg = new FileStream(imgFileBackGS, FileMode.Create, FileAccess.Write))
                    {
                        fsBackGSImg.Write(jpgImgBackData, 0, jpgImgBackData.Length);
                        fsBackGSImg.Flush();
                        fsBackGSImg.Close();
                    }
                }

                using (FileStream fsFrontImg = new FileStream(imgFileFront, FileMode.Create, FileAccess.Write))
                {
                    fsFrontImg.Write(tifImgFrontData, 0, tifImgFrontData.Length);
                    fsFrontImg.Flush();
                    fsFrontImg.Close();
                }

                using (FileStream fsBackImg = new FileStream(imgFileBack, FileMode.Create, FileAccess.Write))
                {
                    fsBackImg.Write(tifImgBackData, 0, tifImgBackData.Length);
                    fsBackImg.Flush();
                    fsBackImg.Close();
                }
            }

            // raise scan checkScanned event
            CheckScanResult checkScanResult = new CheckScanResult()
            {
                Key = key == null ? Guid.NewGuid() : key.Value,
                MICRLine = micrLine.ToString(),
                MICRQuality = docStatus.MICRQualityStatus,
                MICRLineOCR = ocrMicrLine.ToString(),
                MICRLineOCRConfidence = ocrMicrLineConfidence.ToString(),
                CheckDimensions = ResolveCheckSizeDescription(docStatus.DocSizeInTenths),
                ImageColor = _config.ImageColor,
                ImageContrast = _config.ImageContrast,
                ImageResolution = _config.ImageResolution,
                ImageType = _config.ImageType,
                ImageLocation = _config.ImageScanDestination
            };

            // The result built above takes the MICR data from the DCCScan outputs and the
            // dimensions from docStatus.DocSizeInTenths through ResolveCheckSizeDescription. Its
            // image settings are copied from the current config, not read back from the device.
            ImageInfo imageInfo = null;

            // ImageInfos order is JPEG front and JPEG back when Jpg is set, then TIFF front and
            // TIFF back. Size is the array length even when the bytes are not attached.
            if (includeGrayScale)
            {
                imageInfo = new ImageInfo()
                {
                    ImageName = frontJpegName,
                    ImageType = ImageType.Jpg,
                    Size = jpgImgFrontData.Length,
                    Side = ImageSide.CheckFront,
                    ImagePath = shouldSaveFile ? imgFileFrontGS : null
                };

                // Image bytes are attached only when Memory is set. ImagePath is null unless
                // Disk is set.
                if (shouldIncludeData)
                    imageInfo.SetImageData(jpgImgFrontData);

                checkScanResult.ImageInfos.Add(imageInfo);

                imageInfo = new ImageInfo()
                {
                    ImageName = backJpegName,
                    ImageType = ImageType.Jpg,
                    Size = jpgImgBackData.Length,
                    Side = ImageSide.CheckBack,
                    ImagePath = shouldSaveFile ? imgFileBackGS : null
                };

                if (shouldIncludeData)
                    imageInfo.SetImageData(jpgImgBackData);

                checkScanResult.ImageInfos.Add(imageInfo);
            }

            imageInfo = new ImageInfo()
            {
                ImageName = frontTiffName,
                ImageType = ImageType.Tif,
                Size = tifImgFrontData.Length,
                Side = ImageSide.CheckFront,
                ImagePath = shouldSaveFile ? imgFileFront : null
            };

            if (shouldIncludeData)
                imageInfo.SetImageData(tifImgFrontData);

            checkScanResult.ImageInfos.Add(imageInfo);

            imageInfo = new ImageInfo()
            {
                ImageName = backTiffName,
                ImageType = ImageType.Tif,
                Size = tifImgBackData.Length,
                Side = ImageSide.CheckBack,
                ImagePath = shouldSaveFile ? imgFileBack : null
            };

            if (shouldIncludeData)
                imageInfo.SetImageData(tifImgBackData);

            checkScanResult.ImageInfos.Add(imageInfo);

            // Raised on the timer thread while the task lock is held, so a CheckScanned handler
            // that blocks delays every queued task.
            OnCheckScanned(checkScanResult);
        }

        /// <summary>
        /// Follows the same flow as ScanCheck, but in envelope mode and through
        /// InternalScanEnvelope, and key has no default value. The Envelope batch mode stays set on
        /// the device after the scan ends.
        /// </summary>
        public void ScanEnvelope(Guid? key)
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    // Envelope mode is applied when the task runs, in the same way as in ScanCheck.
                    SetScannerMode(ScannerBatchTypeCode.Envelope);
                    DCCAPI.BUICSetParam(160, 0);

                    if (State == ScannerControllerState.Initialized)
                        OnStateChange(ScannerControllerState.Scanning,
                            "Envelope scan started");
                    else
                    {
                        ThrowFeedback($"Cannot start scanning unless State == Initialized.  Current state is: {State}");
                        return;
                    }

                    // As in ScanCheck, this return happens in Scanning, and the finally block
                    // reports "Envelope scan completed".
                    if (!FeederIsLoaded)
                    {
                        ThrowFeedback("Check feeder empty. No envelopes could be scanned.");
                        return;
                    }

                    InternalScanEnvelope(key);

                    DCCAPI.BUICClearDocument();
                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                    return;
                }
                finally
                {
                    if (State == ScannerControllerState.Scanning)
                    {
                        OnStateChange(ScannerControllerState.Initialized,
                            "Envelope scan completed");
                    }
                    else if (State == ScannerControllerState.CancelScanning)
                        OnStateChange(ScannerControllerState.Initialized,
                            "Envelope scan cancelled");
                }
            });

            QueueTask(task);
        }

        /// <summary>
        /// Mirrors InternalScanCheck with envelope sides, but builds a plain ScanResult. The MICR
        /// line and docStatus that DCCScan fills are not copied into it, and no OCR call is made.
        /// The result goes out through the base OnEnvelopeScanned.
        /// </summary>
        private void InternalScanEnvelope(Guid? key = null)
        {
            int result = 0;
            int anyErrors = 0;
            int nextDocCountDown = 0;
            StringBuilder micrLine = new StringBuilder(255);
            DCCAPI.typDocStatus docStatus = DCCAPI.typDocStatus.CreateInstance();

            result = DCCAPI.DCCScan(
                "MD:" + _tifImgMemPtrFront,
                "MD:" + _tifImgMemPtrBack,
                "MD:" + _jpgImgMemPtrFront,
                "MD:" + _jpgImgMemPtrBack,
                micrLine,
                    ref anyErrors,    // [0] is no error
                    ref nextDocCountDown,
                    ref docStatus    // [0] is ON-US, [1] is AUX, [2] is Any error
                );

            if (result < 0)
            {
                OnStateChange(ScannerControllerState.Error, DCCAPI.ResolveErrorMessage(result));
                return;
            }

            //read the DIB image buffers into a byte array
            byte[] tifImgFrontData = new byte[DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrFront)];
            byte[] tifImgBackData = new byte[DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrBack)];
            byte[] jpgImgFrontData = new byte[DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrFront)];
            byte[] jpgImgBackData = new byte[DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrBack)];

            //copy the data from buffers into byte arrays
            Marshal.Copy((IntPtr)_tifImgMemPtrFront, tifImgFrontData, 0, DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrFront));
            Marshal.Copy((IntPtr)_tifImgMemPtrBack, tifImgBackData, 0, DCCAPI.DCCGetSinglePageSize(_tifImgMemPtrBack));
            Marshal.Copy((IntPtr)_jpgImgMemPtrFront, jpgImgFrontData, 0, DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrFront));
            Marshal.Copy((IntPtr)_jpgImgMemPtrBack, jpgImgBackData, 0, DCCAPI.DCCGetSinglePageSize(_jpgImgMemPtrBack));

            // Build file names
            int id = GetNextId();
            // File names use the envelope sides and draw from the same GetNextId source as check
            // images.
            string frontTiffName = GetFileName(id, ImageSide.EnvelopeFront, ImageType.Tif);
            string backTiffName = GetFileName(id, ImageSide.EnvelopeBack, ImageType.Tif);
            string frontJpegName = GetFileName(id, ImageSide.EnvelopeFront, ImageType.Jpg);
            string backJpegName = GetFileName(id, ImageSide.EnvelopeBack, ImageType.Jpg);

            string imgFileFront = $"{_config.ImageDirectory}\\{frontTiffName}";
            string imgFileBack = $"{_config.ImageDirectory}\\{backTiffName}";
            string imgFileFrontGS = $"{_config.ImageDirectory}\\{frontJpegName}";
            string imgFileBackGS = $"{_config.ImageDirectory}\\{backJpegName}";

            bool includeGrayScale = (ImageType.Jpg & _config.ImageType) == ImageType.Jpg;
            bool shouldSaveFile = (ScanDestination.Disk & _config.ImageScanDestination) == ScanDestination.Disk;
            bool shouldIncludeData = (ScanDestination.Memory & _config.ImageScanDestination) == ScanDestination.Memory;

            if (shouldSaveFile)
            {
                if (includeGrayScale)
                {
                    using (FileStream fsFrontGSImg = new FileStream(imgFileFrontGS, FileMode.Create, FileAccess.Write))
                    {
                        fsFrontGSImg.Write(jpgImgFrontData, 0, jpgImgFrontData.Length);
                        fsFrontGSImg.Flush();
                        fsFrontGSImg.Close();
                    }
                    using (FileStream fsBackGSImg = new FileStream(imgFileBackGS, FileMode.Create, FileAccess.Write))
                    {
                        fsBackGSImg.Write(jpgImgBackData, 0, jpgImgBackData.Length);
                        fsBackGSImg.Flush();
                        fsBackGSImg.Close();
                    }
                }

                using (FileStream fsFrontImg = new FileStream(imgFileFront, FileMode.Create, FileAccess.Write))
                {
                    fsFrontImg.Write(tifImgFrontData, 0, tifImgFrontData.Length);
                    fsFrontImg.Flush();
                    fsFrontImg.Close();
                }

                using (FileStream fsBackImg = new FileStream(imgFileBack, FileMode.Create, FileAccess.Write))
                {
                    fsBackImg.Write(tifImgBackData, 0, tifImgBackData.Length);
                    fsBackImg.Flush();
                    fsBackImg.Close();
                }
            }

            // raise scan checkScanned event
            ScanResult scanResult = new ScanResult()
            {
                Key = key == null ? Guid.NewGuid() : key.Value,
                ImageColor = _config.ImageColor,
                ImageContrast = _config.ImageContrast,
                ImageResolution = _config.ImageResolution,
                ImageType = _config.ImageType,
                ImageLocation = _config.ImageScanDestination
            };

            ImageInfo imageInfo = null;

            if (includeGrayScale)
            {
                imageInfo = new ImageInfo()
                {
                    ImageName = frontJpegName,
                    ImageType = ImageType.Jpg,
                    Size = jpgImgFrontData.Length,
                    Side = ImageSide.EnvelopeFront,
                    ImagePath = shouldSaveFile ? imgFileFrontGS : null
                };

                if (shouldIncludeData)
                    imageInfo.SetImageData(jpgImgFrontData);

                scanResult.ImageInfos.Add(imageInfo);

                imageInfo = new ImageInfo()
                {
                    ImageName = backJpegName,
                    ImageType = ImageType.Jpg,
                    Size = jpgImgBackData.Length,
                    Side = ImageSide.EnvelopeBack,
                    ImagePath = shouldSaveFile ? imgFileBackGS : null
                };

                if (shouldIncludeData)
                    imageInfo.SetImageData(jpgImgBackData);

                scanResult.ImageInfos.Add(imageInfo);
            }

            imageInfo = new ImageInfo()
            {
                ImageName = frontTiffName,
                ImageType = ImageType.Tif,
                Size = tifImgFrontData.Length,
                Side = ImageSide.EnvelopeFront,
                ImagePath = shouldSaveFile ? imgFileFront : null
            };

            if (shouldIncludeData)
                imageInfo.SetImageData(tifImgFrontData);

            scanResult.ImageInfos.Add(imageInfo);

            imageInfo = new ImageInfo()
            {
                ImageName = backTiffName,
                ImageType = ImageType.Tif,
                Size = tifImgBackData.Length,
                Side = ImageSide.EnvelopeBack,
                ImagePath = shouldSaveFile ? imgFileBack : null
            };

            if (shouldIncludeData)
                imageInfo.SetImageData(tifImgBackData);

            scanResult.ImageInfos.Add(imageInfo);

            // Raised under the task lock on the timer thread, like CheckScanned.
            OnEnvelopeScanned(scanResult);
        }

        /// <summary>
        /// Runs on the caller's thread instead of being queued. A running ScanAllLoadedChecks task
        /// holds _taskQueueLock, so a queued cancel would run only after the loop had finished. It
        /// only sets CancelScanning, and the loop sees it before the next document.
        /// </summary>
        public void CancelScan()
        {
            base.CancelScan();
            if (State == ScannerControllerState.Scanning)
                OnStateChange(ScannerControllerState.CancelScanning, null);
            else
                ThrowFeedback("Cancel request ignored.  Scanning is not in progress.");
        }
        /// <summary>
        /// Accepted only from Initialized or Error. The state passes through Ejecting and the
        /// finally block returns it to Initialized, so a successful eject from Error also leaves
        /// Error.
        /// </summary>
        public void Eject()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    base.Eject();

                    if (State != ScannerControllerState.Initialized
                        && State != ScannerControllerState.Error)
                    {
                        ThrowFeedback($"Eject request ignored.  Scanner 'State' is currently: {State}");
                        return;
                    }

                    OnStateChange(ScannerControllerState.Ejecting, null);
                    DCCAPI.BUICEjectDocument();

                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                    return;
                }
                finally
                {
                    if (State == ScannerControllerState.Ejecting)
                        OnStateChange(ScannerControllerState.Initialized, null);
                }
            });
            QueueTask(task);
        }
        /// <summary>
        /// There is no state check, so the task runs from any state. It frees the four buffers by
        /// handle and ends the native session with BUICExit. Released is set unless an exception
        /// turned the state to Error.
        /// </summary>
        public void Release()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    // clean up resources
                    base.Release();
                    DCCAPI.MemoryRelease(_tifImgHandleFront);
                    DCCAPI.MemoryRelease(_tifImgHandleBack);
                    DCCAPI.MemoryRelease(_jpgImgHandleFront);
                    DCCAPI.MemoryRelease(_jpgImgHandleBack);
                    DCCAPI.BUICExit();

                }
                catch (Exception ex)
                {
                    OnStateChange(ScannerControllerState.Error, ex.Message);
                    return;
                }
                finally
                {
                    if (State != ScannerControllerState.Error)
                        OnStateChange(ScannerControllerState.Released, "Scanner released");
                }
            });
            QueueTask(task);
        }
        public string ResolveCheckSizeDescription(int sizeIn10ths)
        {
            // Width comes from the high byte and height from the low byte. Example: 15388 =
            // 60*256 + 28 gives width 60 and height 28, so the result is "6.05 x 2.85".
            float width = sizeIn10ths / 256;
            // Both the division above and this remainder work on the int before conversion to
            // float, so any fraction is dropped first.
            float height = sizeIn10ths % 256;

            width = (float)((width + .5) / 10);
            height = (float)((height + .5) / 10);

            // Format "F" uses the current culture's decimal separator and default digit count, so
            // the text can differ between machines.
            return $"{width.ToString("F")} x {height.ToString("F")}";
        }

        /// <summary>
        /// Passes zero for both ids to IsDCCUSBScannerAvailable and treats any nonzero return as
        /// connected. modelNumber receives the return code as text, or "-1" when the call throws.
        /// </summary>
        public bool IsCheckScannerConnected(out string modelNumber)
        {
            try
            {
                int vendorId = 0;
                int productId = 0;

                int returnCode = DCCAPI.IsDCCUSBScannerAvailable(vendorId, productId);

                bool success = returnCode != 0;

                modelNumber = returnCode.ToString();
                return success;
            }
            catch (Exception ex)
            {
                modelNumber = "-1";
                return false;
            }
        }

        /// <summary>
        /// A nonzero BUICStatus counts as loaded, and every FeederIsLoaded read comes here.
        /// </summary>
        private bool IsFeederLoaded()
        {
            return DCCAPI.BUICStatus() != 0;
        }
        /// <summary>
        /// Finds the highest id already used in ImageDirectory from the *.tif names, taking the
        /// text before the first underscore. Example: with 0003_x.tif and 0012_y.tif, Reverse puts
        /// 0012_y.tif first, which gives 12. No files, an unparsable prefix, a prefix of 0, or any
        /// exception such as a missing directory all give 1.
        /// </summary>
        private int TryFindLastId()
        {
            //dir that files are written to will determine what number should be used
            //next.
            try
            {
                DirectoryInfo returnItemImageDirInfo = new DirectoryInfo(_config.ImageDirectory);
                var fileArr = returnItemImageDirInfo.GetFiles("*.tif", SearchOption.TopDirectoryOnly);

                if (fileArr == null || fileArr.Length == 0)
                    return 1; //environment is clean default to min count

                fileArr = fileArr.OrderBy(f => f.Name).Reverse().ToArray();

                int.TryParse(fileArr[0].Name.Split(new char[] { '_' })[0], out int maxValue);
                return maxValue == 0 ? 1 : maxValue;
            }
            catch (Exception ex)
            {
                return 1; //default in the event the dir is structured incorrectly in our implementation
            }
        }

        /// <summary>
        /// The field is set before handlers run, so a handler that reads State already sees the new
        /// value. A null message becomes "State: " plus the state name. Apart from the forced
        /// PendingInitialization in TryConnectScanner, this is the only write to _currentState in
        /// this class.
        /// </summary>
        private void OnStateChange(ScannerControllerState state, string message = null)
        {
            _currentState = state;
            if (StateChanged != null)
            {
                StateChangedEventArgs stateArgs = new StateChangedEventArgs()
                {
                    State = state,
                    Message = message == null ? "State: " + state.ToString() : message
                };
                StateChanged(this, stateArgs);
            }
        }
        /// <summary>
        /// Does nothing when no handler is attached. Initialize's finally block raises Feedback
        /// directly rather than through this method.
        /// </summary>
        private void ThrowFeedback(string feedback)
        {
            if (Feedback != null)
            {
                CheckFeedbackEventArgs feedbackArgs = new CheckFeedbackEventArgs()
                {
                    Message = feedback
                };
                Feedback(this, feedbackArgs);
            }
        }
        /// <summary>
        /// Wraps the result in CheckScannedEventArgs. With no subscriber the scanned data is
        /// dropped, though any files written to disk remain.
        /// </summary>
        private void OnCheckScanned(CheckScanResult result)
        {
            if (CheckScanned != null)
                CheckScanned(this, new CheckScannedEventArgs { CheckScanResult = result });
        }
        /// <summary>
        /// Does nothing if the state is already Released. Otherwise it queues Release and spins
        /// with Thread.Sleep(0) until the queue count reaches zero, which happens once the timer
        /// has dequeued the release task.
        /// </summary>
        public void Dispose()
        {
            if (State != ScannerControllerState.Released)
            {
                Release();
                while (HasQueuedTasks())
                    Thread.Sleep(0);
            }
        }
        #endregion
    }
}
