using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Vision.CheckImaging.ScannerController.DigitalCheck;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.Interface.MICR;

namespace Vision.CheckImaging.ScannerController.MagTek
{
    /// <summary>
    /// This API is used to interact with the MagTek ImageSafe check scanner.
    /// </summary>
    public class MagTekImageSafeCheckScannerController : BaseCheckScannerController, ICheckScannerController, IDisposable
    {
        #region Member Variables

        private string _scannerName;
        private string _scannerOptions;

        #endregion
        #region Imported functions
        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRGetImage(string strDeviceName, string strImageID, byte[] imageBuf, ref int nBufLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRGetDevice(int dwDeviceContext, StringBuilder strDeviceName);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRQueryInfo(string strDeviceName, string strQueryParm, StringBuilder strResponse, ref int nResponseLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRSendCommand(string strDeviceName, string strSendParm, StringBuilder strResponse, ref int nResponseLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRSetValue(StringBuilder strOptions, string strSection, string strKey, string strValue, ref int nActualLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRGetValue(string strDocInfo, string strSection, string strKey, StringBuilder strResponse, ref int nResponseLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRSetIndexValue(StringBuilder strOptions, string strSection, string strKey, int nIndex, string strValue, ref int nActualLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRGetIndexValue(string strDocInfo, string strSection, string strKey, int nIndex, StringBuilder strResponse, ref int nResponseLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRProcessCheck(string strDeviceName, string strOptions, StringBuilder strResponse, ref int nResponseLength);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRSetLogFileHandle(int hLogHandle);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRSetLogEnable(int nEnable);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICROpenDevice(string strDeviceName);

        [DllImport("mtxmlmcr.dll", SetLastError = true)]
        private static extern int MTMICRCloseDevice(string strDeviceName);
        #endregion
        #region Properties

        /// <summary>
        /// Gets a static string representing the device which this scanner controller interacts with.
        /// </summary>
        public static string ModelNumber
        {
            get
            {
                return "MagTek ImageSafe";
            }
        }

        /// <summary>
        /// Gets a static string representing the USB vendor ID this library uses when hooking in with a scanner device.
        /// </summary>
        public static string VendorIdentifier
        {
            get
            {
                return "VID_0801";
            }
        }

        public static string ProductIdentifier
        {
            get
            {
                return "PID_2234";
            }
        }

        /// <summary>
        /// Gets the string from the latest device error that occurred. Only use when scanner is in an 'Error' state.
        /// </summary>
        public string ErrorMessage { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MagTekImageSafeCheckScannerController"/> class.
        /// </summary>
        public MagTekImageSafeCheckScannerController()
            : this(CheckConfiguration.GetDefaultConfiguration())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MagTekImageSafeCheckScannerController"/> class.
        /// </summary>
        /// <param name="config">The config.</param>
        public MagTekImageSafeCheckScannerController(CheckConfiguration config)
        {
            this._config = config;

            //Set the default configuration
            _config.ImageType = ImageType.Tif;
            // These delimiters overwrite whatever the passed configuration held. They are the
            // markers MICRNormalize uses when it rewrites the raw MICR line.
            _config.AmountDelimiter = "$";
            _config.DashDelimiter = "-";
            _config.OnUsDelimiter = "U";
            _config.TransitDelimiter = "T";

            try
            {
               ConnectToScanner();
            }
            catch (Exception ex)
            {
                // Any connection failure surfaces as ScannerNotFoundException. The task queue and
                // timer below are then never created, so no queued work runs on a half-built
                // controller.
                throw new ScannerNotFoundException(ex.Message);
            }

            // The queue must exist before the timer starts. The timer fires at once and then every
            // 100 ms to run queued tasks one after another.
            _taskQueue = new Queue<ControllerTask>();
            _taskExectionTimer = new Timer(ProcessQueuedTasks);
            _taskExectionTimer.Change(0, 100);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepares the check scanner for use.  This should be called before anything else.
        /// </summary>
        public void Initialize()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                //Prepare the scanner with configurations and whatnot
                base.Initialize();

                int returnValue = 0;

                try
                {
                    //Check for a valid state before initializing
                    ThrowFeedback("Attempting scanner initialization.");

                    //If the scanner isn't in the PendingInitialization state, this is an invalid call
                    if (this._currentState != ScannerControllerState.PendingInitialization)
                    {
                        this.OnStateChange(ScannerControllerState.Error, string.Format("Attempted scanner initialization.  Current state of scan controller is: {0}", this.State.ToString()));
                        return;
                    }

                    // The length and the capacity are kept equal. The length is passed by value,
                    // so every helper below starts from 4096, and the options all accumulate in
                    // the same builder.
                    int scannerOptionsLength = 4096;
                    StringBuilder scannerOptions = new StringBuilder();
                    scannerOptions.Capacity = 4096;

                    // returnValue is overwritten by each step, and the finally block checks only
                    // the last value. The helpers throw on failure, and that exception is what
                    // moves the state to Error.
                    returnValue = OpenScanner();

                    returnValue = InitializeScannerParameters(ref scannerOptions, scannerOptionsLength);

                    returnValue = InitializeOperationalParameters(ref scannerOptions, scannerOptionsLength);

                    returnValue = InitializeImageParameters(ImageSide.CheckFront, scannerOptionsLength, ref scannerOptions);

                    returnValue = InitializeImageParameters(ImageSide.CheckBack, scannerOptionsLength, ref scannerOptions);

                    // The options string is built once here and reused by every later
                    // MTMICRProcessCheck call. A scan before initialization completes has no
                    // options to send.
                    _scannerOptions = scannerOptions.ToString();
                }
                catch (Exception ex)
                {
                    //An error occurred setting something up.
                    this.OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    //Operations completed
                    if (State != ScannerControllerState.Error)
                    {
                        if (returnValue != (int)MagTekStatus.Success)
                        {
                            ThrowFeedback(ErrorMessage);
                            this.OnStateChange(ScannerControllerState.Error, "Error initializing scanner.");
                        }
                        else
                        {
                            this.OnStateChange(ScannerControllerState.Initialized, "Scanner initialized.");
                        }
                    }
                }
            });

            this.QueueTask(task);
        }
        #endregion

        #region Private Functions

        private int ConnectToScanner()
        {
            StringBuilder deviceName = new StringBuilder(256);
            int dwDeviceContext = 1;
            // The first lookup only decides whether to search at all. The loop asks for context 1
            // again because of the post-increment, then 2, 3 and so on, until a device name
            // contains "imagesafe" (case-insensitive) or the SDK reports DeviceNotFound.
            int returnValue = MTMICRGetDevice(dwDeviceContext, deviceName);

            if (returnValue != (int)MagTekStatus.DeviceNotFound)
            {
                bool found = false;
                while (found == false && returnValue != (int)MagTekStatus.DeviceNotFound)
                {
                    returnValue = MTMICRGetDevice(dwDeviceContext++, deviceName);
                    if (deviceName.ToString().ToLower().Contains("imagesafe"))
                    {
                        _scannerName = deviceName.ToString();
                        found = true;
                    }
                }
            }

            // Reaching DeviceNotFound means no ImageSafe device was matched before the list ran
            // out. Throwing here lets the constructor and IsCheckScannerConnected treat that as
            // "no scanner".
            if (returnValue == (int)MagTekStatus.DeviceNotFound)
            {
                ErrorMessage = "Unable to connect to your scanner.\n\nEnsure that driver is installed correctly\nand scanner is powered on";
                throw new ScannerNotFoundException(this.ErrorMessage);
            }

            return returnValue;
        }


        private int InitializeScannerParameters(ref StringBuilder scannerOptions, int scannerOptionsLength)
        {
            int returnValue = MTMICRSetValue(scannerOptions, "Application", "Transfer", "HTTP", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to initialize your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            //Set the document units
            returnValue = MTMICRSetValue(scannerOptions, "Application", "DocUnits", "ENGLISH", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to initialize your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }
            return returnValue;
        }

        private int InitializeOperationalParameters(ref StringBuilder scannerOptions, int scannerOptionsLength)
        {
            //Set the document timeout to 10 seconds 
            int returnValue = MTMICRSetValue(scannerOptions, "ProcessOptions", "DocFeedTimeout", "10000", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set the document feed timeout your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            //Set the docfeed to manual
            returnValue = MTMICRSetValue(scannerOptions, "ProcessOptions", "DocFeed", "MANUAL", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set the document feed timeout your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            returnValue = MTMICRSetValue(scannerOptions, "ProcessOptions", "ReadMICR", "E13B", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            //Set the E13B formatting code
            returnValue = MTMICRSetValue(scannerOptions, "ProcessOptions", "MICRFmtCode", "6200", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            return returnValue;
        }

        private int InitializeImageParameters(ImageSide imageSide, int scannerOptionsLength, ref StringBuilder scannerOptions)
        {
            // Index 1 is the front and index 2 is the back. GetDocumentSide reads images back with
            // the same numbering.
            int imageNumber = imageSide == ImageSide.CheckFront ? 1 : 2;
            string strImageSide = imageSide == ImageSide.CheckFront ? "FRONT" : "BACK";

            int returnValue = MTMICRSetValue(scannerOptions, "ImageOptions", "Number", imageNumber.ToString(), ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }


            returnValue = MTMICRSetIndexValue(scannerOptions, "ImageOptions", "ImageSide", imageNumber, strImageSide, ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            returnValue = MTMICRSetIndexValue(scannerOptions, "ImageOptions", "ImageColor", imageNumber, "GRAY8", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            returnValue = MTMICRSetIndexValue(scannerOptions, "ImageOptions", "Resolution", imageNumber, "200x200", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }


            // The device delivers JPEG data. GetDocumentSide decodes it and saves it again as
            // TIFF.
            returnValue = MTMICRSetIndexValue(scannerOptions, "ImageOptions", "Compression", imageNumber, "JPEG", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }

            returnValue = MTMICRSetIndexValue(scannerOptions, "ImageOptions", "FileType", imageNumber, "JPG", ref scannerOptionsLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to set image parameters for your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }
            return returnValue;
        }

        private int OpenScanner()
        {
            int returnValue = MTMICROpenDevice(_scannerName);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to open your scanner.\n\n";
                throw new Exception(this.ErrorMessage);
            }
            return returnValue;
        }
        #endregion
        #region ICheckScannerController Implementation

        /// <summary>
        /// Determines whether the scanner is capable of scanning envelopes.  This must be true to perform envelope scanning operations.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is envelope capable; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEnvelopeCapable()
        {
            return false;
        }

        /// <summary>
        /// Initiates a scan operation.  A single check should be in the input slot.  
        /// </summary>
        /// <param name="key">The unique identifier for this scan request.  Will be returned in the 'CheckScanned' event.</param>
        public void ScanCheck(Guid? key)
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    DCCAPI.BUICSetParam(160, 0); //param 160 is 'MICRFailEmpty' to turn off the setting so no error

                    //Can't start scanning unless scanner has been initialized
                    if (this.State == ScannerControllerState.Initialized)
                        this.OnStateChange(ScannerControllerState.Scanning, "Check scan started");
                    else
                    {
                        this.ThrowFeedback(string.Format("Cannot start scanning unless State == Initialized.  Current state is: {0}", this.State.ToString()));
                        return;
                    }

                    int processResultLength = 4096;

                    StringBuilder processResult = new StringBuilder();
                    processResult.Capacity = 4096;

                    int returnValue = MTMICRProcessCheck(_scannerName, _scannerOptions, processResult, ref processResultLength);

                    if (returnValue == (int) MagTekStatus.Success)
                    {

                        string resultSet = processResult.ToString();


                        //Get the unique identifier
                        if (key == null || key == Guid.Empty)
                        {
                            key = Guid.NewGuid();
                        }

                        returnValue = MTMICRGetValue(resultSet, "CommandStatus", "ReturnCode", processResult, ref processResultLength);
                        if (returnValue != (int) MagTekStatus.Success)
                        {
                            this.ErrorMessage = "Unable to extract the MICR";
                            throw new Exception(this.ErrorMessage);
                        }
                        // The device's own return code for the scan; anything but Success is a failed scan.
                        if (processResult.ToString() != ((int) MagTekStatus.Success).ToString())
                        {
                            this.ErrorMessage = "Unable to scan check";
                            throw new Exception(this.ErrorMessage);
                        }

                        string rawMicr = String.Empty;

                        // A fresh builder is used so the raw MICR value does not mix with the text
                        // read into the previous builder.
                        processResult = new StringBuilder(256);
                        processResultLength = processResult.Capacity;
                        returnValue = MTMICRGetValue(resultSet, "DocInfo", "MICRRaw", processResult, ref processResultLength);
                        if (returnValue != (int) MagTekStatus.Success)
                        {
                            this.ErrorMessage = "Unable to extract the raw MICR";
                            throw new Exception(this.ErrorMessage);
                        }

                        rawMicr = processResult.ToString();

                        //Normalize the MICR
                        string normalizedMicr = MICRNormalize.Normalize(rawMicr, this._config.AmountDelimiter, this._config.DashDelimiter, this._config.OnUsDelimiter, this._config.TransitDelimiter);
                        // One id is used for both sides, so the front and back file names pair up
                        // for the same document.
                        int nextId = GetNextId();

                        //Front Docs
                        string fileName = GetFileName(nextId, ImageSide.CheckFront, ImageType.Tif);
                        string fullpath = string.Format(@"{0}\{1}", this._config.ImageDirectory, fileName);

                        string backFileName = GetFileName(nextId, ImageSide.CheckBack, ImageType.Tif);
                        string backFullpath = string.Format(@"{0}\{1}", this._config.ImageDirectory, backFileName);

                        // The front is saved before the back. An exception on either side skips
                        // OnCheckScanned entirely, so no result is raised for a partly saved
                        // check.
                        GetDocumentSide(ImageSide.CheckFront, fileName,
                            resultSet, processResult, processResultLength);
                        GetDocumentSide(ImageSide.CheckBack, backFileName,
                            resultSet, processResult, processResultLength);

                        var scanResult = new CheckScanResult()
                        {
                            Key = key.Value,
                            ImageColor = ImageColor.GreyScale,
                            ImageContrast = this._config.ImageContrast,
                            ImageResolution = this._config.ImageResolution,
                            ImageType = ImageType.Tif,
                            ImageLocation = _config.ImageScanDestination,
                            MICRLine = normalizedMicr
                        };
                        var imageInfo = new ImageInfo()
                        {
                            Id = key.Value,
                            ImageName = fileName,
                            ImagePath = fullpath,
                            ImageType = ImageType.Tif,
                            Side = ImageSide.CheckFront
                        };
                        scanResult.ImageInfos.Add(imageInfo);
                        var backImageInfo = new ImageInfo()
                        {
                            Id = key.Value,
                            ImageName = backFileName,
                            ImagePath = backFullpath,
                            ImageType = ImageType.Tif,
                            Side = ImageSide.CheckBack
                        };
                        scanResult.ImageInfos.Add(backImageInfo);

                        this.OnCheckScanned(scanResult);
                    }
                    else
                    {
                        this.ErrorMessage = "Unable to scan check";
                        throw new Exception(this.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {
                    this.OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    // The state returns to Initialized only after a normal finish. After an
                    // exception it stays in Error, and after the early return it was never
                    // Scanning.
                    if (this.State == ScannerControllerState.Scanning)
                        this.OnStateChange(ScannerControllerState.Initialized, "Check scan completed");
                }
            });

            this.QueueTask(task);
        }

        /// <summary>
        /// Initiates a scan operation for the check in the input slot.
        /// </summary>
        public void ScanAllLoadedChecks()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    // ScanCheck queues its own task, so the scan runs as a separate task after
                    // this one, and its errors are handled inside that task rather than here.
                    ScanCheck(null);
                }
                catch (Exception ex)
                {
                    this.OnStateChange(ScannerControllerState.Error, ex.Message);
                }
            });

            this.QueueTask(task);
        }

        /// <summary>
        /// Initiates a scan operation.  A single envelope should be in the input slot.  
        /// </summary>
        /// <param name="key">The unique identifier for this scan request.  Will be returned in the 'EnvelopeScanned' event.</param>

        public void ScanEnvelope(Guid? key)
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    DCCAPI.BUICSetParam(160, 0); //param 160 is 'MICRFailEmpty' to turn off the setting so no error

                    //Can't start scanning unless scanner has been initialized
                    if (this.State == ScannerControllerState.Initialized)
                        this.OnStateChange(ScannerControllerState.Scanning, "Envelope scan started");
                    else
                    {
                        this.ThrowFeedback(string.Format("Cannot start scanning unless State == Initialized.  Current state is: {0}", this.State.ToString()));
                        return;
                    }

                    int processResultLength = 4096;

                    StringBuilder processResult = new StringBuilder();
                    processResult.Capacity = 4096;

                    int returnValue = MTMICRProcessCheck(_scannerName, _scannerOptions, processResult, ref processResultLength);

                    if (returnValue == (int) MagTekStatus.Success)
                    {

                        string resultSet = processResult.ToString();

                        //Get the unique identifier
                        int nextId = GetNextId();

                        //Front Docs
                        string fileName = GetFileName(nextId, ImageSide.EnvelopeFront, ImageType.Tif);
                        string fullpath = string.Format(@"{0}\{1}", this._config.ImageDirectory, fileName);

                        string backFileName = GetFileName(nextId, ImageSide.EnvelopeBack, ImageType.Tif);
                        string backFullpath = string.Format(@"{0}\{1}", this._config.ImageDirectory, backFileName);

                        GetDocumentSide(ImageSide.EnvelopeFront, fileName,
                            resultSet, processResult, processResultLength);
                        GetDocumentSide(ImageSide.EnvelopeBack, backFileName,
                            resultSet, processResult, processResultLength);

                        // The envelope key is resolved only after both images are saved. An empty
                        // Guid is treated as missing, as it is for checks.
                        key = key.HasValue && key.Value != Guid.Empty ? key.Value : Guid.NewGuid();
                        var scanResult = new ScanResult()
                        {
                            Key = key.Value,
                            ImageColor = ImageColor.GreyScale,
                            ImageContrast = this._config.ImageContrast,
                            ImageResolution = this._config.ImageResolution,
                            ImageType = ImageType.Tif,
                            ImageLocation = _config.ImageScanDestination
                        };
                        var imageInfo = new ImageInfo()
                        {
                            Id = key.Value,
                            ImageName = fileName,
                            ImagePath = fullpath,
                            ImageType = ImageType.Tif,
                            Side = ImageSide.EnvelopeFront
                        };
                        scanResult.ImageInfos.Add(imageInfo);
                        var backImageInfo = new ImageInfo()
                        {
                            Id = key.Value,
                            ImageName = backFileName,
                            ImagePath = backFullpath,
                            ImageType = ImageType.Tif,
                            Side = ImageSide.EnvelopeBack
                        };
                        scanResult.ImageInfos.Add(backImageInfo);
                        this.OnEnvelopeScanned(scanResult);
                    }
                    else
                    {
                        this.ErrorMessage = "Unable to scan envelope";
                        throw new Exception(this.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {
                    this.OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    if (this.State == ScannerControllerState.Scanning)
                        this.OnStateChange(ScannerControllerState.Initialized, "Envelope scan completed");
                }
            });

            this.QueueTask(task);
        }

        /// <summary>
        /// Cancels any scanning the scanner is currently doing.
        /// </summary>
        public void CancelScan()
        {
            // This throws straight to the caller instead of queuing a task, so no state change is
            // raised.
            throw new Exception("Cancel is not supported by this device.");
        }

        /// <summary>
        /// Ejects any document that is loaded on the device or waiting to be picked by the feeder.
        /// </summary>
        public void Eject()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    base.Eject();

                    //This should only be used if scanner isn't busy
                    if (this.State != ScannerControllerState.Initialized && this.State != ScannerControllerState.Error)
                    {
                        this.ThrowFeedback(string.Format("Eject request ignored.  Scanner 'State' is currently: {0}", this.State.ToString()));
                        return;
                    }

                    // The state passes through Ejecting and is put back to Initialized in the
                    // finally block. A failure leaves it in Error instead.
                    this.OnStateChange(ScannerControllerState.Ejecting);
                }
                catch (Exception ex)
                {
                    this.OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    if (this.State == ScannerControllerState.Ejecting)
                        this.OnStateChange(ScannerControllerState.Initialized);
                }
            });
            this.QueueTask(task);
        }

        /// <summary>
        /// Releases any scanner resources associated with this instance.
        /// </summary>
        public void Release()
        {
            ControllerTask task = new ControllerTask(() =>
            {
                try
                {
                    base.Release();

                    // Any result other than 0 (Success) from closing counts as a failure and
                    // leaves the state in Error.
                    if (MTMICRCloseDevice(_scannerName) != (int)MagTekStatus.Success)
                    {
                        throw new Exception("Unable to close scanner");
                    }

                }
                catch (Exception ex)
                {
                    this.OnStateChange(ScannerControllerState.Error, ex.Message);
                }
                finally
                {
                    // Released is set only when the close did not fail. Dispose relies on
                    // Released to skip a second release.
                    if (this.State != ScannerControllerState.Error)
                        this.OnStateChange(ScannerControllerState.Released, "Scanner released");
                }
            });
            this.QueueTask(task);
        }

        /// <summary>
        /// Releases any scanner resources associated with this instance.
        /// </summary>
        public void Dispose()
        {
            if (this.State != ScannerControllerState.Released)
            {
                // Release only queues its work. The loop yields until the queue drains, so the
                // device is closed before Dispose returns.
                this.Release();

                while (this.HasQueuedTasks())
                    Thread.Sleep(0);
            }
        }

        public bool IsCheckScannerConnected(out string modelNumber)
        {
            modelNumber = string.Empty;

            try
            {
                var retVal = ConnectToScanner();

                modelNumber = _scannerName;

                // retVal is the last MTMICRGetDevice result. The scanner counts as connected only
                // when that result is Success, and any exception, including not found, yields
                // false.
                return (retVal == (int)MagTekStatus.Success);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Setting PendingInitialization first is what allows Initialize to proceed. Initialize queues its own
        /// task, so it runs after this one completes.
        /// </summary>
        public void TryConnectScanner(bool initializeIfDetected)
        {
            ControllerTask task = new ControllerTask(() =>
            {
                ThrowFeedback("Attempting to detect digital check scanner");
                OnStateChange(ScannerControllerState.PendingInitialization);

                if (initializeIfDetected)
                {
                    Initialize();
                }
            });

            QueueTask(task);
        }

        #endregion 

        private void GetDocumentSide(ImageSide imageSide, string fileName, string documentInfo, StringBuilder response, int responseLength)
        {
            // Envelope fronts use image index 1 like check fronts, and everything else uses index
            // 2, matching the index set in InitializeImageParameters.
            int side = (imageSide == ImageSide.CheckFront || imageSide == ImageSide.EnvelopeFront) ? 1 : 2;
            int imageSize = Int32.MinValue;

            response = new StringBuilder(256);
            responseLength = response.Capacity;
            int returnValue = MTMICRGetIndexValue(documentInfo, "ImageInfo", "ImageSize", side, response, ref responseLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to get the front side of the document";
                throw new Exception(ErrorMessage);
            }
            
            // A non-numeric size makes int.Parse throw. The scan task catches that and moves to
            // Error.
            imageSize = int.Parse(response.ToString());

            //Get URL
            string url = string.Empty;
            responseLength = response.Capacity;
            returnValue = MTMICRGetIndexValue(documentInfo, "ImageInfo", "ImageURL", side, response, ref responseLength);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to get the front side of the document";
                throw new Exception(ErrorMessage);
            }
            url = response.ToString();

            //Get Image File
            byte[] imageBuffer = new byte[imageSize];
            returnValue = MTMICRGetImage(_scannerName, url, imageBuffer, ref imageSize);
            if (returnValue != (int)MagTekStatus.Success)
            {
                this.ErrorMessage = "Unable to get the front side of the document";
                throw new Exception(ErrorMessage);
            }

            // The bytes are decoded with System.Drawing and saved as TIFF under the given file
            // name, whatever encoding the device sent.
            using (var ms = new MemoryStream(imageBuffer))
            using (System.Drawing.Image img = Image.FromStream(ms))
            {
                SaveAsTiff(img, fileName);
            }
        }
        /// <summary>
        /// Return codes of the mtxmlmcr functions; every call's result is compared against these
        /// values cast to int, so the numbers must stay as they are.
        /// </summary>
        public enum MagTekStatus
        {
            Success = 0, //The function succeeded
            UnknownError = 1, //An unknown error is reported by the function
            BadParameter = 2, //One or more passed parameters are not valid
            Pending = 3, //Asynchronous operations are pending for completion
            CheckScanFailure = 4, //An error has occurred while processing the check
            Overflow = 5, //The buffer size is too small for the function to write the information
            DeviceNotFound = 6, //The requested device is not found on the system
            AccessDenied = 7, //Access denied.
            DeviceNotResponding = 8, //The device is not communicating with the host
            DeviceNotReady = 9, //The device is not ready for the operation
            HopperEmpty = 10, //There are no documents in the hopper
            FileCopyError = 11, //File copy error occurred
            DeviceProcessError = 12, //An error is reported by the device while processing the documents
            ImageNotSpecified = 13, //No images are found in the HTML string
            ImageNotFound = 14, //Images are not found while retrieving the images
            NoChecksPresent = 15, //There are no documents loaded in the device
            NotEnoughMemory = 16, //There is not enough memory on the device to complete the operation
            KeyNotFound = 17, //Requested field is not found in the specified section
            SectionNotFound = 18, //Requested section is not found in the input data
            InvalidSection = 19, //Requested section does not exist in the input data
            InvalidData = 20, //No host response available in the input data
            FunctionNotSupported = 21, //Requested operation is not supported
            MemoryAllocationProblem = 22, //Could not allocate necessary memory
            RequestTimeout = 23, //Request timeout
            QueryDataLengthError = 24, //Query data length error
            DeviceConnectionError = 25, //Device connection error
            DeviceNotOpen = 26, //Device is not open
            GetDomPointerError = 27, //Get XML DOM error
            XMLLoadError = 28, //XML could not be loaded
            KeyNumberNotFound = 29, //Requested field number is not found in the specified section
            InternetConnectionError = 30, //Internet connection can not be established
            HttpOpenRequestError = 31, //HTTP open request operation error
            HttpSendRequestError = 32, //HTTP send operation error
            CreateEventError = 33, //Failed to start an internal event
            DomCreateNodeError = 34, //XML create node error
            DomQueryInterfaceError = 35, //QueryInterface() error
            DomAddKeyError = 36, //XML add node error
            DomAppendChildError = 37, //XML append node error
            DomGetDocumentElementError = 38, //XML document element error
            DomGetXMLError = 39, //Get XML data error
            DomGetItemError = 40, //XML Get field error
            DomGetChildNodesError = 41, //XML Getchildnodes error
            DomGetBaseNameError = 42, //XML Getbasename error
            DomGetLengthError = 43, //XML Getlenth error
            DomGetElementByNameError = 44, //XML Getelbytgn error
            DomGetTextError = 45, //XML Gettext error
            DomPutTextError = 46, //XML Puttext error
            HttpQueryInfoError = 47, //HTTP query info error
            InsufficientData = 48,
            BadHttpConnection = 49,
            ContentZeroLegnth = 50, //Cotent zero length error
            BadDeviceName = 51, //Bad device name
            BadData = 52, //Bad data
            BadSectionName = 53, //Bad section name
            BadKeyName = 54, //Bad key name
            BadValueBuffer = 55, //Bad valuse buffer
            BadBufferLength = 56, //Bad buffer length
            BadQueryParam = 57,
            BadImageName = 58, //Bad image name
            BadBuffer = 59, //Bad Query buffer
            BadBufferSize = 60,
            ConnectRequestTimeout = 61, //Connection timeout
            InsufficientDiskSpace = 62, //Insufficient Disk Space
            MSMXLFailed = 63, //MSXML parsing failed
            QueryContentError = 64, //Query Content error
            InternetConnectionError2 = 65, //Internet Connection error
            BadDeviceIPOrDomain = 66,

            USBGetDataFailure = 67,
            InternetGetDataFailed = 68,
            HttpHeaderNotFound = 69

        }
    }
}
