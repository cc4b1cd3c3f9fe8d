/*
 * Keeps the shared plumbing of a check scanner controller: numbering and TIFF saving for scanned
 * images on disk, a locked task queue drained a few tasks per call, and the state, feedback and
 * scan events. GetNextId seeds itself once from the numbered .tif and .bmp files already in the
 * image folder, GetFileName turns an id and side into a name, and SaveAsTiff writes the image
 * under that name. Work goes in through QueueTask and runs through ProcessQueuedTasks, whose
 * signature fits a TimerCallback. DetectScannerModel tries each known scanner model and hands back
 * a separate controller for the one it finds.
 */
using Vision.CheckImaging.ScannerController.DigitalCheck;
using Vision.CheckImaging.ScannerController.Epson;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Vision.CheckImaging.Interface;

namespace Vision.CheckImaging.ScannerController
{
    public class BaseCheckScannerController : ICheckScannerController
    {
        #region ICheckScannerController Implementation

        public event StateChangedEventHander StateChanged;

        public event CheckFeedbackEventHandler Feedback;

        public event CheckScannedEventHandler CheckScanned;

        public event EnvelopeScannedEventHandler EnvelopeScanned;

        /// <summary>
        /// Reads the field that OnStateChange writes.
        /// </summary>
        public ScannerControllerState State { get { return _currentState; } }

        #endregion ICheckScannerController Implementation

        #region Protected Members

        protected delegate void ControllerTask();

        protected CheckConfiguration _config;

        protected ScannerControllerState _currentState;

        protected Timer _taskExectionTimer;

        /// <summary>
        /// Queue&lt;T&gt; is not thread-safe, so QueueTask, ProcessQueuedTasks and HasQueuedTasks
        /// lock this queue object itself around every access.
        /// </summary>
        protected Queue<ControllerTask> _taskQueue;

        /// <summary>
        /// ProcessQueuedTasks holds this for the whole drain, so two timer callbacks cannot run
        /// tasks side by side. QueueTask never takes it, so queuing is not blocked while tasks run.
        /// </summary>
        protected object _taskQueueLock = new object();

        #endregion Protected Members

        #region Private Fields

        /// <summary>
        /// Zero means the value has not been read from disk yet, and GetNextId loads it on first
        /// use.
        /// </summary>
        private int _lastImageId = 0;

        #endregion Private Fields

        #region General Functions

        public int GetNextId()
        {
            // Example: if 12_x.tif is the highest file, the first call seeds 12 and returns 13.
            // With an empty folder the seed is 1, so the first id is 2.
            if (_lastImageId == 0)
            {
                _lastImageId = TryFindLastId();
            }

            return ++_lastImageId;
        }

        /// <summary>
        /// Example: id 12 with ImageType.Tif gives "12_&lt;side&gt;.tif", with the extension
        /// lowercased.
        /// </summary>
        protected string GetFileName(int id, ImageSide side, ImageType imageType)
        {
            return $"{id}_{side}.{imageType.ToString().ToLower()}";
        }

        /// <summary>
        /// Returns the highest id found among .tif and .bmp files directly in the image folder. It returns 1
        /// when there are none, when none is numbered or when any exception is thrown, so callers
        /// never see 0.
        /// </summary>
        protected int TryFindLastId()
        {
            try
            {
                var dir = new DirectoryInfo(_config.ImageDirectory);
                // Only the top folder and only these two extensions count, so files in subfolders
                // or in other formats do not affect the seed.
                var files = dir.GetFiles("*.tif", SearchOption.TopDirectoryOnly).Concat(dir.GetFiles("*.bmp", SearchOption.TopDirectoryOnly)).ToArray();
                if (files == null || files.Length == 0)
                {
                    return 1;
                }

                // Only names whose part before '_' is a number count. They sort by the length of
                // that number and then by name, so numeric order holds: "9_x.tif" and "10_x.tif"
                // put "10_x.tif" first after Reverse.
                files = files.Where(f => int.TryParse(f.Name.Split('_')[0], out _)).OrderBy(f => f.Name.Split('_')[0].Length).ThenBy(f => f.Name).Reverse().ToArray();
                // With no numbered name left, files[0] throws and the catch gives 1; a prefix of 0
                // leaves lastId at 0, which falls back to 1 below.
                int.TryParse(files[0].Name.Split('_')[0], out int lastId);
                return lastId == 0 ? 1 : lastId;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Saves with the TIFF encoder and a single Compression parameter. The file name is joined
        /// to ImageDirectory with the platform's separator.
        /// </summary>
        protected void SaveAsTiff(Image image, string fileName)
        {
            var myEncoder = System.Drawing.Imaging.Encoder.Compression;
            var myEncoderParameters = new EncoderParameters(1);
            // CCITT Group 4 is a bilevel fax compression, which matches the black-and-white
            // default in CheckConfiguration.
            var myEncoderParameter = new EncoderParameter(myEncoder, (long)EncoderValue.CompressionCCITT4);
            myEncoderParameters.Param[0] = myEncoderParameter;
            var codecs = ImageCodecInfo.GetImageEncoders().ToList();
            // Picks the encoder by its MIME type from the encoders that GDI+ has installed.
            var myImageCodecInfo = codecs.Find(i => i.MimeType == "image/tiff");
            // GetFullPath resolves a relative ImageDirectory against the process's current
            // directory.
            image.Save(Path.GetFullPath(Path.Combine(_config.ImageDirectory, fileName)), myImageCodecInfo, myEncoderParameters);
        }

        protected void QueueTask(ControllerTask task)
        {
            lock (_taskQueue)
            {
                _taskQueue.Enqueue(task);
            }
        }

        protected void ProcessQueuedTasks(object state)
        {
            var taskLimit = 3;
            lock (_taskQueueLock)
            {
                // This caps one call at three tasks: the checks see taskLimit as 2, 1 and 0, then
                // stop at -1. Any tasks still queued wait for the next call.
                while (HasQueuedTasks() && --taskLimit > -1)
                {
                    ControllerTask task;
                    // The queue itself is locked as QueueTask locks it, so a task queued from
                    // another thread meanwhile cannot corrupt it.
                    lock (_taskQueue)
                    {
                        task = _taskQueue.Dequeue();
                    }
                    // The task runs outside the queue lock, so other threads can keep queuing
                    // while it works. If it throws, both locks are released and the remaining
                    // tasks stay queued for a later call.
                    task();
                }
            }
        }

        protected bool HasQueuedTasks()
        {
            bool hasTasks;
            lock (_taskQueue)
            {
                hasTasks = _taskQueue.Count > 0;
            }

            return hasTasks;
        }

        protected void OnCheckScanned(CheckScanResult result)
        {
            // With no subscriber the result is dropped. Handlers run synchronously on the calling
            // thread.
            if (CheckScanned != null)
            {
                CheckScanned(this, new CheckScannedEventArgs() { CheckScanResult = result });
            }
        }

        protected void OnEnvelopeScanned(ScanResult result)
        {
            if (EnvelopeScanned != null)
            {
                EnvelopeScanned(this, new EnvelopeScannedEventArgs() { EnvelopeScanResult = result });
            }
        }

        #endregion General Functions

        #region ICheckScannerController Implementation

        public void TryConnectScanner(bool initializeIfDetected)
        {
        }

        public void Initialize()
        {
            if (!Directory.Exists(_config.ImageDirectory))
            {
                // CreateDirectory also creates any missing parent folders, so a nested
                // ImageDirectory works on the first run.
                Directory.CreateDirectory(_config.ImageDirectory);
            }
        }

        public bool IsEnvelopeCapable()
        {
            return false;
        }

        public CheckScannerType DetectScannerModel(CheckConfiguration config, out ICheckScannerController controller)
        {
            controller = null;
            // Models are tried in a fixed order, DigitalCheck first. Only ScannerNotFoundException
            // moves on to the next model, and any other exception escapes to the caller.
            try
            {
                controller = new DigiCheckScannerController(config);
                // This instance raises the feedback, not the new controller, so only this
                // instance's subscribers receive it.
                ThrowFeedback($"Scanner detected.  Model: {DigiCheckScannerController.ModelNumber}");
                return CheckScannerType.DigiCheckTS240;
            }
            catch (ScannerNotFoundException) { }

            try
            {
                controller = new EpsonTMS1000CheckScannerController(config);
                ThrowFeedback($"Scanner detected.  Model: {EpsonTMS1000CheckScannerController.ModelNumber}");
                return CheckScannerType.EpsonTMS1000;
            }
            catch (ScannerNotFoundException)
            {
                controller = null;
            }

            // Reaching here means both constructors threw ScannerNotFoundException, so controller
            // is null and the state becomes Error.
            OnStateChange(ScannerControllerState.Error, "No digital check scanner detected");
            return CheckScannerType.NoDeviceDetected;
        }

        public bool IsCheckScannerConnected(out string modelNumber)
        {
            modelNumber = string.Empty;
            return false;
        }

        public void ScanCheck(Guid? key = default)
        {
        }

        public void ScanAllLoadedChecks()
        {
        }

        public void ScanEnvelope(Guid? key)
        {
        }

        public void CancelScan()
        {
        }

        public void Eject()
        {
        }

        public void Release()
        {
        }

        public void Dispose()
        {
        }

        #endregion ICheckScannerController Implementation

        #region Event Throwers

        protected void OnStateChange(ScannerControllerState state, string message = null)
        {
            // The state is stored before the subscriber check, so State stays current even when
            // nobody is listening.
            _currentState = state;
            if (StateChanged != null)
            {
                // Without a message, the text is built from the state, for example "State: Error".
                StateChangedEventArgs args = new StateChangedEventArgs()
                {
                    State = state,
                    Message = message ?? "State: " + state.ToString()
                };
                StateChanged(this, args);
            }
        }

        protected void ThrowFeedback(string feedback)
        {
            if (Feedback != null)
            {
                CheckFeedbackEventArgs args = new CheckFeedbackEventArgs()
                {
                    Message = feedback
                };
                Feedback(this, args);
            }
        }

        #endregion Event Throwers
    }
}
