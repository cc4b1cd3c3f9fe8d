namespace BrivoMex.CoreAI
{
    using System;
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.Security.Permissions;
    using System.Security;
    using System.Text;

    public class Engine : IDisposable {

        #region Constants section : contains all C# API constants

        /// <summary>API version string.</summary>
        public const string API_VersionString = "0.0.5.0";

        // Means: File type is automatically identified
        public const string ImageType_Default = @"";

        // Allowed only for the _full_ low-level API SetImageItemIFromXXX() functions.
        // Means: File type is identified from the file extension, or as a fallback from the file content. For all other image setter functions, the type name must be specified strictly.
        public const string ImageType_FromExtension = @"extension";

        // Allowed only for the _full_ low-level API SetImageItemIFromXXX() functions.
        // Means: File type is always identified from the file content.
        public const string ImageType_FromContent = @"content";

        // Unstructured data (size of data is controlled separately)
        public const string ImageType_BYTE = @"Byte";

        // Microsoft Bitmap
        public const string ImageType_BMP = @"Bmp";

        // JPEG Image (JPG, JPEG, JPE, JIF, JFIF)
        public const string ImageType_JPEG = @"Jpeg";

        // Tagged Image File Format (TIF, TIFF)
        public const string ImageType_TIFF = @"Tiff";

        // Portable Network Graphic
        public const string ImageType_PNG = @"Png";

        // Adobe Portable Document Format
        public const string ImageType_PDF = @"Pdf";

        // MIME_-type of Bmp
        public const string ImageType_MIME_BMP = @"image/bmp";

        // MIME_-type of Jpeg
        public const string ImageType_MIME_JPEG = @"image/jpeg";

        // MIME_-type of Tiff
        public const string ImageType_MIME_TIFF = @"image/tiff";

        // MIME_-type of Png
        public const string ImageType_MIME_PNG = @"image/png";

        // MIME_-type of Pdf
        public const string ImageType_MIME_PDF = @"image/pdf";

        // No special formatting
        public const string StringOutput_Default = @"";

        // Masks C escape sequences ('\n', '\t', e.g.) and non-printable characters
        public const string StringOutput_EscapeC = @"EscapeC";

        // Masks XML special characters ('<', '>', '&', etc.) and non-printable characters
        public const string StringOutput_EscapeXML = @"EscapeXML";

        // No trunkation
        public const uint StringOutput_NoMaxLength = 0;

        // No character set/content conversion: The buffer is copied 'as is'
        public const string StringOutput_BufferRaw = @"BufferRaw";

        // The buffer is converted to UTF-8 from CP1252 (Windows-1252, assuming the buffer is CP1252-encoded)
        public const string StringOutput_BufferCP1252ToUTF8 = @"BufferCP1252ToUTF8";

        // The buffer is converted to CP1252 (Windows-1252) from UTF-8 (assuming the buffer is UTF8-encoded)
        public const string StringOutput_BufferUTF8ToCP1252 = @"BufferUTF8ToCP1252";

        // Similar to 
        // StringOutput_BufferRaw
        // : The buffer is copied 'as is', but the API also checks that buffer has no '\0' bytes (the buffer is not a "binary" buffer)
        public const string StringOutput_BufferCheckNotBinary = @"BufferCheckNotBinary";

        // Similar to 
        // StringOutput_BufferRaw
        // : The buffer is copied 'as is', but the API also checks that buffer has no '\0' bytes, and that buffer is valid UTF-8
        public const string StringOutput_BufferCheckUTF8 = @"BufferCheckUTF8";

        // Similar to 
        // StringOutput_BufferRaw
        // : The buffer is copied 'as is', but the API also checks that buffer has no '\0' bytes, and that buffer is valid CP1252
        public const string StringOutput_BufferCheckCP1252 = @"BufferCheckCP1252";

        /// <summary>
        /// The default end index for the multi-page loaders. PageIndex_New below uses the same
        /// value, 1000.
        /// </summary>
        public const long ImageIndex_Max = 1000; // Maximal image index

        public const long ImageIndex_First = 0; // First image index
        /// <summary>
        /// -1 selects the last item, so indices are signed even though valid positions start at 0.
        /// </summary>
        public const long ImageIndex_Last = -1; // Last image index

        public const long PageIndex_First = 0; // First page index
        public const long PageIndex_Last = -1; // Last page index
        /// <summary>
        /// 1000 is one past the last allowed page position and means "append a page".
        /// </summary>
        public const long PageIndex_New = 1000; // One after last page index

        /// <summary>
        /// 0 lets the engine pick the time-out. It is the default for maxProcessTime and
        /// maxResponseTime throughout this class.
        /// </summary>
        public const long Timeout_Default = 0; // Time-out value picked by the API
        public const long Timeout_100Ms = 100; // 100 milliseconds Time-out
        public const long Timeout_1Sec = 1000; // 1000 milliseconds Time-out = 1 second
        public const long Timeout_2Sec = 2000; // 2000 milliseconds Time-out = 2 seconds
        public const long Timeout_3Sec = 3000; // 3000 milliseconds Time-out = 3 seconds
        public const long Timeout_4Sec = 4000; // 4000 milliseconds Time-out = 4 seconds
        public const long Timeout_5Sec = 5000; // 5000 milliseconds Time-out = 5 seconds

        // Default timeout values
        public const long WaitTime_GetResultDefault = Timeout_5Sec; // default wait time in ms for GetResult API
        /// <summary>
        /// One day plus one second in milliseconds: 1000 * (60*60*24 + 1) = 1000 * 86401 =
        /// 86,401,000.
        /// </summary>
        public const long WaitTime_GetSpecificResultDefault = Timeout_1Sec * ((60 * 60 * 24) + 1); // default wait time in ms for a specific result (one day and one second)

        // Bit masks for the request completion states (for CoreAIEngineApi_GetRequestState)
        public const long RequestFlag_EngineError = 1;
        /// <summary>
        /// The Finished bit (16) is part of every final state below. For example, Processed 24 = 16
        /// | 8, and ProcessedWithError 25 = 24 | EngineError 1.
        /// </summary>
        public const long RequestFlag_Finished = 16;
        /// <summary>
        /// The Returned bit (128) is added once the result has been handed out. For example, 152 =
        /// 24 | 128 and 153 = 25 | 128.
        /// </summary>
        public const long RequestFlag_Returned = 128;

        // Request completion states (for CoreAIEngineApi_GetRequestState)
        public const long RequestState_NoRequest = 0; // Request is no longer known by the engine. Default state if not available.
        /// <summary>
        /// 2 and 4 have neither the Finished bit nor the Returned bit, so (state &amp;
        /// RequestFlag_Finished) == 0 identifies a request still in progress.
        /// </summary>
        public const long RequestState_WaitingProcessor = 2; // Request is waiting for a free CPU to be processed
        public const long RequestState_Processing = 4; // Request is being processed maximum time per request not reached
        public const long RequestState_Processed = 24; // Request has been successfully processed
        public const long RequestState_ProcessedWithError = 25; // A problem occurred with this request (device down, I/O error, error_Encrypted_document, etc.). See result for more information
        /// <summary>
        /// 48 = 32 | 16, meaning a process-time timeout also carries the Finished bit.
        /// </summary>
        public const long RequestState_TimeoutProcessTime = 48; // Request timed out, it still might be processing
        /// <summary>
        /// 80 = 64 | 16, a response-time timeout with the Finished bit set.
        /// </summary>
        public const long RequestState_TimeoutResponseTime = 80;
        public const long RequestState_ProcessedReturned = 152;
        public const long RequestState_ProcessedWithErrorReturned = 153;
        /// <summary>
        /// 176 = 48 | 128, the process-time timeout after the result was returned.
        /// </summary>
        public const long RequestState_TimeoutProcessTimeReturned = 176;
        /// <summary>
        /// 208 = 80 | 128, the response-time timeout after the result was returned.
        /// </summary>
        public const long RequestState_TimeoutResponseTimeReturned = 208;

        /// <summary>
        /// It shares the value 0 with RequestState_NoRequest. In a search call, 0 means "any state"
        /// rather than "no request".
        /// </summary>
        public const long RequestStates_Any = 0; // a state constant allowing a request to be in any state - for use with CoreAIEngineApi_SearchOldRequest only

        // Result return modes (for CoreAIEngineApi_SetResultMode)
        public const long ResultMode_FIFOLegacy = 0; // Custom timeout given as _API engine_ parameter and request processing in First In First Out order
        /// <summary>
        /// The modes have the values 0, 1, 2 and 4, so each non-legacy mode is a single bit.
        /// </summary>
        public const long ResultMode_FIFOTimeout = 1; // Custom timeout given as _channel_ parameter and request processing in First In First Out order
        public const long ResultMode_AnyTimeout = 2; // Custom timeout given as _channel_ parameter and results are always processed and returned (no timeout).
        public const long ResultMode_SpecificTimeout = 4; // Custom timeout given as _channel_ parameter and a custom timeout is given for individual requests for maximum processing time and maximum response answer time.

        // Various thread concurrency options for the Background Thread feature
        public const long ThreadOption_CheckTimeoutInBackground = 10; // Some actions can be taken before or after processing
        /// <summary>
        /// 0 keeps all time-out checking inside GetResult. This is the default used by
        /// SetBackgroundThreadConfig.
        /// </summary>
        public const long ThreadOption_CheckTimeoutInGetResult = 0; // all timeout control is in CoreAIEngineApi_GetResult

        #endregion

        /// <summary>
        /// The native object pointer. It is zeroed by Dispose, and every member passes it through
        /// getCPtr.
        /// </summary>
        private System.Runtime.InteropServices.HandleRef _nativeResource;
        private bool _alive;

        /// <summary>
        /// Declared to let a caller change where Windows looks for the native DLL before the engine
        /// is loaded.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", SetLastError = true)]
        [SecurityPermission(SecurityAction.LinkDemand)]
        internal static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Initializes the API object.
        /// </summary>
        /// <param name="paramDir">: Directory containing necessary Engine parameter files.
        ///     It must contain at least the words.ind and the license files.</param>
        /// <param name="engineLibPath">Full pathname to the directory where CoreAIEngineDLL.dll is located.
        ///     If set to an empty string then this argument is ignored.</param>
        /// <param name="enginePath"> Full pathname to the engine directory which contains the file CoreAIEngine.dll</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void Init(string paramDir, string engineLibPath = "", string enginePath = "") {
            // All public members follow one pattern. The native call returns a zero pointer on
            // success or an error handle, which is turned into an APIException and thrown.
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.Init(ThisPtr, paramDir, engineLibPath, enginePath);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                // A missing native export, usually an engine build without this function, is
                // rethrown as an APIException with the original exception kept as the inner
                // exception.
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Initializes the API object.
        /// </summary>
        /// <param name="paramDir">: Directory containing necessary Engine parameter files.
        ///     It must contain at least the words.ind and the license files.</param>
        /// <param name="engineLibPath">Full pathname to the directory where CoreAIEngineDLL.dll is located.
        ///     If set to an empty string then this argument is ignored.</param>
        /// <param name="enginePath"> Full pathname to the engine directory which contains the file CoreAIEngine.dll</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void Init(string paramDir, string engineLibPath, string enginePath, out APIException errorStatus) {
            // The errorStatus overloads report engine errors through the out parameter instead of
            // throwing. A missing export is still thrown.
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.Init(ThisPtr, paramDir, engineLibPath, enginePath);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    // Only the error is stored. The method returns normally, so the caller must
                    // check errorStatus.
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes the API object.
        /// </summary>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void Close() {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.Close(ThisPtr);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes the API object.
        /// </summary>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void Close(out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.Close(ThisPtr);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets the version string of the engine.
        /// </summary>
        /// <returns>Version string of the engine.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetEngineVersionString() {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue1;
            try {
                System.IntPtr outputValue1Ptr;
                bool mustFreeOutputValue1;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetEngineVersionString(ThisPtr, out outputValue1Ptr, out mustFreeOutputValue1);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                // Runs only on success, because the throw above exits first. This way the output
                // pointer is never read after a failed call.
                OutputValue1 = this.RetrieveAndFreeOutputString(outputValue1Ptr, mustFreeOutputValue1);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue1;
        }

        /// <summary>
        /// Gets the version string of the engine.
        /// </summary>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Version string of the engine.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetEngineVersionString(out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue1;
            try {
                System.IntPtr outputValue1Ptr;
                bool mustFreeOutputValue1;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetEngineVersionString(ThisPtr, out outputValue1Ptr, out mustFreeOutputValue1);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    // On failure the string pointer is not read at all, and "" is returned
                    // alongside errorStatus.
                    OutputValue1 = "";
                } else {
                    // The ref errorStatus overload is used here so that this variant follows the
                    // non-throwing path.
                    OutputValue1 = this.RetrieveAndFreeOutputString(ref errorStatus, outputValue1Ptr, mustFreeOutputValue1);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue1;
        }

        /// <summary>
        /// Gets the version string of the API.
        /// </summary>
        /// <returns>Version string of the API.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetAPIVersionString() {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue1;
            try {
                System.IntPtr outputValue1Ptr;
                bool mustFreeOutputValue1;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetAPIVersionString(ThisPtr, out outputValue1Ptr, out mustFreeOutputValue1);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue1 = this.RetrieveAndFreeOutputString(outputValue1Ptr, mustFreeOutputValue1);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue1;
        }

        /// <summary>
        /// Gets the version string of the API.
        /// </summary>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Version string of the API.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetAPIVersionString(out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue1;
            try {
                System.IntPtr outputValue1Ptr;
                bool mustFreeOutputValue1;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetAPIVersionString(ThisPtr, out outputValue1Ptr, out mustFreeOutputValue1);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue1 = "";
                } else {
                    OutputValue1 = this.RetrieveAndFreeOutputString(ref errorStatus, outputValue1Ptr, mustFreeOutputValue1);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue1;
        }

        /// <summary>
        /// Identifies the API object.
        /// </summary>
        /// <param name="passwordIdentifier">Password identifier.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void Identify(string passwordIdentifier) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.Identify(ThisPtr, passwordIdentifier);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Identifies the API object.
        /// </summary>
        /// <param name="passwordIdentifier">Password identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void Identify(string passwordIdentifier, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.Identify(ThisPtr, passwordIdentifier);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Opens a channel in FIFO mode with infinite timeout (ResultMode_FIFOLegacy and MaxProcessTime = MaxResponseTime = 0).
        /// </summary>
        /// <returns>New (unique) channel identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong OpenChannel() {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelId;
            try {
                // The out id is whatever the native call wrote. On failure the native side returns
                // 0, as the summary states.
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenChannel(ThisPtr, out NewChannelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelId;
        }

        /// <summary>
        /// Opens a channel in FIFO mode with infinite timeout (ResultMode_FIFOLegacy and MaxProcessTime = MaxResponseTime = 0).
        /// </summary>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) channel identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong OpenChannel(out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenChannel(ThisPtr, out NewChannelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelId;
        }

        /// <summary>
        /// Closes a channel.
        /// </summary>
        /// <param name="channelId">Channel identified.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void CloseChannel(ulong channelId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseChannel(ThisPtr, channelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes a channel.
        /// </summary>
        /// <param name="channelId">Channel identified.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void CloseChannel(ulong channelId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseChannel(ThisPtr, channelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Creates a new Channel Paramater.
        /// </summary>
        /// <returns>New (unique) channel parameter identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong CreateChannelParam() {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelParamId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CreateChannelParam(ThisPtr, out NewChannelParamId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelParamId;
        }

        /// <summary>
        /// Creates a new Channel Paramater.
        /// </summary>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) channel parameter identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong CreateChannelParam(out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelParamId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CreateChannelParam(ThisPtr, out NewChannelParamId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelParamId;
        }

        /// <summary>
        /// Closes a Channel Parameter.
        /// </summary>
        /// <param name="channelParamId">Channel parameter identified.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void CloseChannelParam(ulong channelParamId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseChannelParam(ThisPtr, channelParamId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes a Channel Parameter.
        /// </summary>
        /// <param name="channelParamId">Channel parameter identified.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void CloseChannelParam(ulong channelParamId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseChannelParam(ThisPtr, channelParamId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Opens a new Channel.
        /// </summary>
        /// <param name="channelParamId">Channel parameter identifier.</param>
        /// <param name="timeOut">Time in milliseconds beyond which requests on this channel are cancelled.</param>
        /// <returns>New (unique) channel identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong OpenChannelWithParam(ulong channelParamId, long timeOut) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenChannelWithParam(ThisPtr, channelParamId, timeOut, out NewChannelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelId;
        }

        /// <summary>
        /// Opens a new Channel.
        /// </summary>
        /// <param name="channelParamId">Channel parameter identifier.</param>
        /// <param name="timeOut">Time in milliseconds beyond which requests on this channel are cancelled.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) channel identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong OpenChannelWithParam(ulong channelParamId, long timeOut, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenChannelWithParam(ThisPtr, channelParamId, timeOut, out NewChannelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelId;
        }

        /// <summary>
        /// Opens a new channel with all time out options available.
        /// </summary>
        /// <param name="channelParamId">Channel parameter identifier.</param>
        /// <param name="timeOut">Time in milliseconds beyond which requests on this channel are cancelled.</param>
        /// <param name="resultMode">Result return mode (@see CoreAIEngineApi_SetResultMode for more information).</param>
        /// <param name="maxProcessTime">Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</param>
        /// <param name="maxResponseTime">Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</param>
        /// <returns>New (unique) channel identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong OpenChannelMode(ulong channelParamId, long timeOut, long resultMode = ResultMode_AnyTimeout, long maxProcessTime = Timeout_Default, long maxResponseTime = Timeout_Default) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenChannelMode(ThisPtr, channelParamId, timeOut, resultMode, maxProcessTime, maxResponseTime, out NewChannelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelId;
        }

        /// <summary>
        /// Opens a new channel with all time out options available.
        /// </summary>
        /// <param name="channelParamId">Channel parameter identifier.</param>
        /// <param name="timeOut">Time in milliseconds beyond which requests on this channel are cancelled.</param>
        /// <param name="resultMode">Result return mode (@see CoreAIEngineApi_SetResultMode for more information).</param>
        /// <param name="maxProcessTime">Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</param>
        /// <param name="maxResponseTime">Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) channel identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong OpenChannelMode(ulong channelParamId, long timeOut, long resultMode, long maxProcessTime, long maxResponseTime, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewChannelId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenChannelMode(ThisPtr, channelParamId, timeOut, resultMode, maxProcessTime, maxResponseTime, out NewChannelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewChannelId;
        }

        /// <summary>
        /// Sets the result mode of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="resultMode">Result return mode (@see CoreAIEngineApi_SetResultMode for more information).</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetResultMode(ulong channelId, long resultMode = ResultMode_AnyTimeout) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetResultMode(ThisPtr, channelId, resultMode);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the result mode of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="resultMode">Result return mode (@see CoreAIEngineApi_SetResultMode for more information).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetResultMode(ulong channelId, long resultMode, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetResultMode(ThisPtr, channelId, resultMode);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets the result mode of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <returns>Result return mode (@see CoreAIEngineApi_GetResultMode for more information).</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public long GetResultMode(ulong channelId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long ResultMode;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetResultMode(ThisPtr, channelId, out ResultMode);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return ResultMode;
        }

        /// <summary>
        /// Gets the result mode of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Result return mode (@see CoreAIEngineApi_GetResultMode for more information).</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public long GetResultMode(ulong channelId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long ResultMode;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetResultMode(ThisPtr, channelId, out ResultMode);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return ResultMode;
        }

        /// <summary>
        /// Sets the max process time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="maxProcessTime">Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetMaxProcessTime(ulong channelId, long maxProcessTime = Timeout_Default) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetMaxProcessTime(ThisPtr, channelId, maxProcessTime);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the max process time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="maxProcessTime">Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetMaxProcessTime(ulong channelId, long maxProcessTime, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetMaxProcessTime(ThisPtr, channelId, maxProcessTime);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets the max process time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <returns>Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public long GetMaxProcessTime(ulong channelId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue2;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetMaxProcessTime(ThisPtr, channelId, out OutputValue2);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue2;
        }

        /// <summary>
        /// Gets the max process time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public long GetMaxProcessTime(ulong channelId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue2;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetMaxProcessTime(ThisPtr, channelId, out OutputValue2);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue2;
        }

        /// <summary>
        /// Sets the max response time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="maxResponseTime">Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetMaxResponseTime(ulong channelId, long maxResponseTime = Timeout_Default) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetMaxResponseTime(ThisPtr, channelId, maxResponseTime);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the max response time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="maxResponseTime">Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetMaxResponseTime(ulong channelId, long maxResponseTime, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetMaxResponseTime(ThisPtr, channelId, maxResponseTime);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets the max response time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <returns>Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public long GetMaxResponseTime(ulong channelId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue2;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetMaxResponseTime(ThisPtr, channelId, out OutputValue2);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue2;
        }

        /// <summary>
        /// Gets the max response time of an existing channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public long GetMaxResponseTime(ulong channelId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue2;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetMaxResponseTime(ThisPtr, channelId, out OutputValue2);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue2;
        }

        /// <summary>
        /// Sets the different options of the background thread.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="backgroundThreadOptions">Thread option flags for the background thread (@see CoreAIEngineApi_SetBackgroundThreadConfig).</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetBackgroundThreadConfig(ulong channelId, long backgroundThreadOptions = ThreadOption_CheckTimeoutInGetResult) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetBackgroundThreadConfig(ThisPtr, channelId, backgroundThreadOptions);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the different options of the background thread.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="backgroundThreadOptions">Thread option flags for the background thread (@see CoreAIEngineApi_SetBackgroundThreadConfig).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetBackgroundThreadConfig(ulong channelId, long backgroundThreadOptions, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetBackgroundThreadConfig(ThisPtr, channelId, backgroundThreadOptions);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets the different options of the background thread.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <returns>Thread option flags for the background thread (@see CoreAIEngineApi_GetBackgroundThreadConfig).</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public long GetBackgroundThreadConfig(ulong channelId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long BackgroundThreadOptions;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetBackgroundThreadConfig(ThisPtr, channelId, out BackgroundThreadOptions);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return BackgroundThreadOptions;
        }

        /// <summary>
        /// Gets the different options of the background thread.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Thread option flags for the background thread (@see CoreAIEngineApi_GetBackgroundThreadConfig).</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public long GetBackgroundThreadConfig(ulong channelId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long BackgroundThreadOptions;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetBackgroundThreadConfig(ThisPtr, channelId, out BackgroundThreadOptions);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return BackgroundThreadOptions;
        }

        /// <summary>
        /// Returns information about the states of a request.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="requestId">Request identifier.</param>
        /// <returns>State of that request as a bit field of constants CoreAIEngineApi_RequestState.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public long GetRequestState(ulong channelId, ulong requestId, out long requestCreatedAt, out long requestStartedProcessingAt, out long requestStoppedProcessingAt, out long resultReturnedAt) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long RequestState;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetRequestState(ThisPtr, channelId, requestId, out requestCreatedAt, out requestStartedProcessingAt, out requestStoppedProcessingAt, out resultReturnedAt, out RequestState);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return RequestState;
        }

        /// <summary>
        /// Returns information about the states of a request.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="requestId">Request identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>State of that request as a bit field of constants CoreAIEngineApi_RequestState.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public long GetRequestState(ulong channelId, ulong requestId, out long requestCreatedAt, out long requestStartedProcessingAt, out long requestStoppedProcessingAt, out long resultReturnedAt, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long RequestState;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetRequestState(ThisPtr, channelId, requestId, out requestCreatedAt, out requestStartedProcessingAt, out requestStoppedProcessingAt, out resultReturnedAt, out RequestState);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return RequestState;
        }

        /// <summary>
        /// Searches for a request that existing for a certain amount of time on a given channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="minRequestAgeMS">Minimal age of the request to be searched in millisecond.</param>
        /// <param name="searchedStates">Searched state of the request (bit field of constants CoreAIEngineApi_RequestState).</param>
        /// <returns>Request identifier if a request is found. Otherwise it returns zero.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong SearchOldRequest(ulong channelId, long minRequestAgeMS = 0, long searchedStates = RequestStates_Any) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong RequestId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SearchOldRequest(ThisPtr, channelId, minRequestAgeMS, searchedStates, out RequestId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return RequestId;
        }

        /// <summary>
        /// Searches for a request that existing for a certain amount of time on a given channel.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="minRequestAgeMS">Minimal age of the request to be searched in millisecond.</param>
        /// <param name="searchedStates">Searched state of the request (bit field of constants CoreAIEngineApi_RequestState).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Request identifier if a request is found. Otherwise it returns zero.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong SearchOldRequest(ulong channelId, long minRequestAgeMS, long searchedStates, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong RequestId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SearchOldRequest(ThisPtr, channelId, minRequestAgeMS, searchedStates, out RequestId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return RequestId;
        }

        /// <summary>
        /// Opens a request to be processed by the engine.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="documentId">Identifier of the document, which will be sent to the engine for the processing.</param>
        /// <param name="maxProcessTime">Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</param>
        /// <param name="maxResponseTime">Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</param>
        /// <returns>New (unique) request identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong OpenRequest(ulong channelId, ulong documentId, long maxProcessTime = Timeout_Default, long maxResponseTime = Timeout_Default) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewRequestId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenRequest(ThisPtr, channelId, documentId, maxProcessTime, maxResponseTime, out NewRequestId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewRequestId;
        }

        /// <summary>
        /// Opens a request to be processed by the engine.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="documentId">Identifier of the document, which will be sent to the engine for the processing.</param>
        /// <param name="maxProcessTime">Maximum amount of time in milliseconds that a request can be processed before it times out (and all its associated resources are freed).</param>
        /// <param name="maxResponseTime">Maximum amount of time in milliseconds that the API waits for a result in CoreAIEngineApi_GetResult when no request producing any result is found. It also defines when the result is treated. If
        /// 
        /// @ param maxResponseTime=0, the result time out will be set to the maxProcessTime.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) request identifier. Zero if an error occurred.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong OpenRequest(ulong channelId, ulong documentId, long maxProcessTime, long maxResponseTime, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewRequestId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenRequest(ThisPtr, channelId, documentId, maxProcessTime, maxResponseTime, out NewRequestId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewRequestId;
        }

        /// <summary>
        /// Returns the result of a request.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="requestStatus">Additional information giving the termination status of the request (error, time-out, success, etc).</param>
        /// <param name="maxWaitTime">Maximum wait time in ms for the API to find a result (@see CoreAIEngineApi_GetResult).</param>
        /// <param name="wantedResultId">Wanted result identifier.</param>
        /// <returns>Result identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong GetResult(ulong channelId, out long requestStatus, long maxWaitTime = WaitTime_GetResultDefault, ulong wantedResultId = 0) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong ResultId;
            try {
                // requestStatus is filled by the native call even when an error is thrown, so
                // callers should read it only on success.
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetResult(ThisPtr, channelId, out requestStatus, maxWaitTime, wantedResultId, out ResultId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return ResultId;
        }

        /// <summary>
        /// Returns the result of a request.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="requestStatus">Additional information giving the termination status of the request (error, time-out, success, etc).</param>
        /// <param name="maxWaitTime">Maximum wait time in ms for the API to find a result (@see CoreAIEngineApi_GetResult).</param>
        /// <param name="wantedResultId">Wanted result identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Result identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong GetResult(ulong channelId, out long requestStatus, long maxWaitTime, ulong wantedResultId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong ResultId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetResult(ThisPtr, channelId, out requestStatus, maxWaitTime, wantedResultId, out ResultId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return ResultId;
        }

        /// <summary>
        /// Closes a request.
        /// </summary>
        /// <param name="requestId">Request identifier.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void CloseRequest(ulong requestId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseRequest(ThisPtr, requestId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes a request.
        /// </summary>
        /// <param name="requestId">Request identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void CloseRequest(ulong requestId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseRequest(ThisPtr, requestId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Persists a document type table into a plain text file.
        /// </summary>
        /// <param name="tableId">Specify the table to serialize.</param>
        /// <param name="sessionId">ID of the Jasmine session for which all persistent data must be sent.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void UploadDocumentTablePersistentData(ulong tableId, ulong sessionId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.UploadDocumentTablePersistentData(ThisPtr, tableId, sessionId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Persists a document type table into a plain text file.
        /// </summary>
        /// <param name="tableId">Specify the table to serialize.</param>
        /// <param name="sessionId">ID of the Jasmine session for which all persistent data must be sent.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void UploadDocumentTablePersistentData(ulong tableId, ulong sessionId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.UploadDocumentTablePersistentData(ThisPtr, tableId, sessionId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Releases all of the persistent data on a specific channel and inits new ones
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void FreeAllPersistents(ulong channelId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.FreeAllPersistents(ThisPtr, channelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Releases all of the persistent data on a specific channel and inits new ones
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void FreeAllPersistents(ulong channelId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.FreeAllPersistents(ThisPtr, channelId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Opens a document table from a file.
        /// </summary>
        /// <param name="fileName">Path of the file containing the document type table.</param>
        /// <returns>New (unique) document type identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong OpenDocumentTable(string fileName) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewTableId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenDocumentTable(ThisPtr, fileName, out NewTableId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewTableId;
        }

        /// <summary>
        /// Opens a document table from a file.
        /// </summary>
        /// <param name="fileName">Path of the file containing the document type table.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) document type identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong OpenDocumentTable(string fileName, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong NewTableId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.OpenDocumentTable(ThisPtr, fileName, out NewTableId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return NewTableId;
        }

        /// <summary>
        /// Closes a document type.
        /// </summary>
        /// <param name="tableId">Document table identifier.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void CloseDocumentTable(ulong tableId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseDocumentTable(ThisPtr, tableId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes a document type.
        /// </summary>
        /// <param name="tableId">Document table identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void CloseDocumentTable(ulong tableId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseDocumentTable(ThisPtr, tableId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets document identifier for the default document in a table for debugging for debug purposes only.
        /// </summary>
        /// <param name="tableId">Document table identifier.</param>
        /// <returns>Document identifier for the default document.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong GetDefaultDocument(ulong tableId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong DocumentId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetDefaultDocument(ThisPtr, tableId, out DocumentId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return DocumentId;
        }

        /// <summary>
        /// Gets document identifier for the default document in a table for debugging for debug purposes only.
        /// </summary>
        /// <param name="tableId">Document table identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Document identifier for the default document.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong GetDefaultDocument(ulong tableId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong DocumentId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetDefaultDocument(ThisPtr, tableId, out DocumentId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return DocumentId;
        }

        /// <summary>
        /// Gets document identifier for the document(debug, default...) in a table based on its name for debugging for debug purposes only.
        /// </summary>
        /// <param name="tableId">Document table identifier.</param>
        /// <param name="documentName">Document name.</param>
        /// <returns>Document identifier for the specified type.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong GetDocumentByName(ulong tableId, string documentName) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong DocumentId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetDocumentByName(ThisPtr, tableId, documentName, out DocumentId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return DocumentId;
        }

        /// <summary>
        /// Gets document identifier for the document(debug, default...) in a table based on its name for debugging for debug purposes only.
        /// </summary>
        /// <param name="tableId">Document table identifier.</param>
        /// <param name="documentName">Document name.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Document identifier for the specified type.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong GetDocumentByName(ulong tableId, string documentName, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong DocumentId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetDocumentByName(ThisPtr, tableId, documentName, out DocumentId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return DocumentId;
        }

        /// <summary>
        /// Closes a document type.
        /// </summary>
        /// <param name="documentId">Identifier of the document to modify.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void CloseDocument(ulong documentId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseDocument(ThisPtr, documentId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes a document type.
        /// </summary>
        /// <param name="documentId">Identifier of the document to modify.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void CloseDocument(ulong documentId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.CloseDocument(ThisPtr, documentId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets 64bit integer value of a value stored in the document (in the table or in the request) etc.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public long GetNumValue(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetNumValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets 64bit integer value of a value stored in the document (in the table or in the request) etc.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public long GetNumValue(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetNumValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets 64bit integer value of a value stored in the document (in the table or in the request) etc.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public long GetNumValue(ulong objectId, string valuePath, long defaultValue = 0) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue;
            try {
                // Any error handle means the default is returned. No error information reaches the
                // caller in this overload.
                if (BrivoMex.CoreAI.ManagedWrapper.GetNumValue(ThisPtr, objectId, valuePath, out OutputValue) != System.IntPtr.Zero) {
                    // The value written by the native call is replaced, so a partially written
                    // output never reaches the caller.
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets 64bit integer value of a value stored in the document (in the table or in the request) etc.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public long GetNumValue(ulong objectId, string valuePath, long defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            long OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetNumValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    // Here the default is returned and the error is also stored, so the caller
                    // gets both.
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets float value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public float GetFloatValue(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            float OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetFloatValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets float value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public float GetFloatValue(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            float OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetFloatValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets float value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public float GetFloatValue(ulong objectId, string valuePath, float defaultValue = 0) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            float OutputValue;
            try {
                if (BrivoMex.CoreAI.ManagedWrapper.GetFloatValue(ThisPtr, objectId, valuePath, out OutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets float value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public float GetFloatValue(ulong objectId, string valuePath, float defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            float OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetFloatValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document(in the table or in the request) using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetStringValue(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetStringValue(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document(in the table or in the request) using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetStringValue(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetStringValue(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document(in the table or in the request) using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public string GetStringValue(ulong objectId, string valuePath, string defaultValue = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                if (BrivoMex.CoreAI.ManagedWrapper.GetStringValue(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document(in the table or in the request) using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetStringValue(ulong objectId, string valuePath, string defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetStringValue(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets buffer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public byte[] GetBufferValue(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            // Starts as null so that the returned reference has a defined value on every path.
            byte[] OutputValue = null;
            try {
                System.IntPtr bufferValuePtr;
                uint bufferValueSize;
                bool mustFreeBufferValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetBufferValue(ThisPtr, objectId, valuePath, out bufferValuePtr, out bufferValueSize, out mustFreeBufferValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputBuffer(bufferValuePtr, bufferValueSize, mustFreeBufferValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets buffer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public byte[] GetBufferValue(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            byte[] OutputValue = null;
            try {
                System.IntPtr bufferValuePtr;
                uint bufferValueSize;
                bool mustFreeBufferValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetBufferValue(ThisPtr, objectId, valuePath, out bufferValuePtr, out bufferValueSize, out mustFreeBufferValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    // On failure the buffer pointer is not read, and the method returns null.
                    errorStatus = CreateAPIException(ExceptionPtr);
                } else {
                    OutputValue = this.RetrieveAndFreeOutputBuffer(ref errorStatus, bufferValuePtr, bufferValueSize, mustFreeBufferValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets buffer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public byte[] GetBufferValue(ulong objectId, string valuePath, byte[] defaultValue = null) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            byte[] OutputValue = null;
            try {
                System.IntPtr bufferValuePtr;
                uint bufferValueSize;
                bool mustFreeBufferValue;
                if (BrivoMex.CoreAI.ManagedWrapper.GetBufferValue(ThisPtr, objectId, valuePath, out bufferValuePtr, out bufferValueSize, out mustFreeBufferValue) != System.IntPtr.Zero) {
                    // The default may be null, since the parameter's own default is null.
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputBuffer(bufferValuePtr, bufferValueSize, mustFreeBufferValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets buffer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public byte[] GetBufferValue(ulong objectId, string valuePath, byte[] defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            byte[] OutputValue = null;
            try {
                System.IntPtr bufferValuePtr;
                uint bufferValueSize;
                bool mustFreeBufferValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetBufferValue(ThisPtr, objectId, valuePath, out bufferValuePtr, out bufferValueSize, out mustFreeBufferValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputBuffer(ref errorStatus, bufferValuePtr, bufferValueSize, mustFreeBufferValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets item count of an array  in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public uint GetItemCount(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            uint OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetItemCount(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets item count of an array  in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public uint GetItemCount(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            uint OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetItemCount(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets item count of an array  in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public uint GetItemCount(ulong objectId, string valuePath, uint defaultValue = 0) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            uint OutputValue;
            try {
                if (BrivoMex.CoreAI.ManagedWrapper.GetItemCount(ThisPtr, objectId, valuePath, out OutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets item count of an array  in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public uint GetItemCount(ulong objectId, string valuePath, uint defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            uint OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetItemCount(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Writes the content of a buffer value to a a file.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputFileName">Name of the file to write the buffer to.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void WriteBufferToFile(ulong objectId, string valuePath, string outputFileName) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.WriteBufferToFile(ThisPtr, objectId, valuePath, outputFileName);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Writes the content of a buffer value to a a file.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputFileName">Name of the file to write the buffer to.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void WriteBufferToFile(ulong objectId, string valuePath, string outputFileName, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.WriteBufferToFile(ThisPtr, objectId, valuePath, outputFileName);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets 8bit integer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public char GetCharValue(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            char OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetCharValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets 8bit integer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public char GetCharValue(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            char OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetCharValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets 8bit integer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public char GetCharValue(ulong objectId, string valuePath, char defaultValue = '\0') {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            char OutputValue;
            try {
                if (BrivoMex.CoreAI.ManagedWrapper.GetCharValue(ThisPtr, objectId, valuePath, out OutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets 8bit integer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public char GetCharValue(ulong objectId, string valuePath, char defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            char OutputValue;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetCharValue(ThisPtr, objectId, valuePath, out OutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetStringValueFormatted(ulong objectId, string valuePath, string outputOption = StringOutput_Default) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetStringValueFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetStringValueFormatted(ulong objectId, string valuePath, string outputOption, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetStringValueFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public string GetStringValueFormatted(ulong objectId, string valuePath, string outputOption, string defaultValue = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                if (BrivoMex.CoreAI.ManagedWrapper.GetStringValueFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetStringValueFormatted(ulong objectId, string valuePath, string outputOption, string defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetStringValueFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetValueAsString(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsString(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public string GetValueAsString(ulong objectId, string valuePath, string defaultValue = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                if (BrivoMex.CoreAI.ManagedWrapper.GetValueAsString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsString(ulong objectId, string valuePath, string defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetValueAsDisplayString(ulong objectId, string valuePath) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsDisplayString(ulong objectId, string valuePath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public string GetValueAsDisplayString(ulong objectId, string valuePath, string defaultValue = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                if (BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsDisplayString(ulong objectId, string valuePath, string defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayString(ThisPtr, objectId, valuePath, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a string value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetValueAsStringFormatted(ulong objectId, string valuePath, string outputOption = StringOutput_Default) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsStringFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a string value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsStringFormatted(ulong objectId, string valuePath, string outputOption, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsStringFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a string value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public string GetValueAsStringFormatted(ulong objectId, string valuePath, string outputOption, string defaultValue = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                if (BrivoMex.CoreAI.ManagedWrapper.GetValueAsStringFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets string value of a string value stored in the document (in the table or in the request) etc using its _value path_ and formats it according to the flags provided.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Output code.</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsStringFormatted(ulong objectId, string valuePath, string outputOption, string defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsStringFormatted(ThisPtr, objectId, valuePath, outputOption, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Bit field of constants CoreAIEngineApi_StringOutput</param>
        /// <param name="maxLength">Maximum length of the output (constant CoreAIEngineApi_StringOutput_NoMaxLength for unlimited length).</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetValueAsDisplayStringFormatted(ulong objectId, string valuePath, string outputOption = StringOutput_Default, uint maxLength = StringOutput_NoMaxLength) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayStringFormatted(ThisPtr, objectId, valuePath, outputOption, maxLength, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Bit field of constants CoreAIEngineApi_StringOutput</param>
        /// <param name="maxLength">Maximum length of the output (constant CoreAIEngineApi_StringOutput_NoMaxLength for unlimited length).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsDisplayStringFormatted(ulong objectId, string valuePath, string outputOption, uint maxLength, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayStringFormatted(ThisPtr, objectId, valuePath, outputOption, maxLength, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Bit field of constants CoreAIEngineApi_StringOutput</param>
        /// <param name="maxLength">Maximum length of the output (constant CoreAIEngineApi_StringOutput_NoMaxLength for unlimited length).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Value expected or default value specified.</returns>
        public string GetValueAsDisplayStringFormatted(ulong objectId, string valuePath, string outputOption, uint maxLength, string defaultValue = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                if (BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayStringFormatted(ThisPtr, objectId, valuePath, outputOption, maxLength, out outputValuePtr, out mustFreeOutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the display string representation of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="outputOption">Bit field of constants CoreAIEngineApi_StringOutput</param>
        /// <param name="maxLength">Maximum length of the output (constant CoreAIEngineApi_StringOutput_NoMaxLength for unlimited length).</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected or default value specified.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetValueAsDisplayStringFormatted(ulong objectId, string valuePath, string outputOption, uint maxLength, string defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetValueAsDisplayStringFormatted(ThisPtr, objectId, valuePath, outputOption, maxLength, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Sets 64-bit integer value to a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetNumValue(ulong objectId, string valuePath, long newValue) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetNumValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets 64-bit integer value to a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetNumValue(ulong objectId, string valuePath, long newValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetNumValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a string value to a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetStringValue(ulong objectId, string valuePath, string newValue) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetStringValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a string value to a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetStringValue(ulong objectId, string valuePath, string newValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetStringValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a buffer value to a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetBufferValue(ulong objectId, string valuePath, byte[] newValue) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            // The array is pinned before the call and its pointer passed with Length as the size.
            // The engine must not keep the pointer after the call returns.
            ByteArrayIntPtr newValueByteArrayIntPtr = this.NewByteArrayIntPtr(newValue);
            // The size comes from the managed array, so the native side always gets an exact byte
            // count.
            uint newValueSize = (uint)newValue.Length;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetBufferValue(ThisPtr, objectId, valuePath, newValueByteArrayIntPtr, newValueSize);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                // Unpins once the native call has returned, whether or not it failed.
                newValueByteArrayIntPtr.Free();
            }
        }

        /// <summary>
        /// Sets a buffer value to a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetBufferValue(ulong objectId, string valuePath, byte[] newValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ByteArrayIntPtr newValueByteArrayIntPtr = this.NewByteArrayIntPtr(newValue);
            uint newValueSize = (uint)newValue.Length;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetBufferValue(ThisPtr, objectId, valuePath, newValueByteArrayIntPtr, newValueSize);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                newValueByteArrayIntPtr.Free();
            }
        }

        /// <summary>
        /// Sets the item count of an array in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newItemCount">New item count.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetItemCount(ulong objectId, string valuePath, uint newItemCount) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetItemCount(ThisPtr, objectId, valuePath, newItemCount);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the item count of an array in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newItemCount">New item count.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetItemCount(ulong objectId, string valuePath, uint newItemCount, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetItemCount(ThisPtr, objectId, valuePath, newItemCount);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the float value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetFloatValue(ulong objectId, string valuePath, float newValue) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetFloatValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the float value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetFloatValue(ulong objectId, string valuePath, float newValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetFloatValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the 8bit integer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetCharValue(ulong objectId, string valuePath, char newValue) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetCharValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the 8bit integer value of a value stored in the document (in the table or in the request) etc using its _value path_.
        /// </summary>
        /// <param name="objectId">Document or request identifier to read from.</param>
        /// <param name="valuePath">Value/path of the value to set. Depends on the type (and it's state).</param>
        /// <param name="newValue">New value.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetCharValue(ulong objectId, string valuePath, char newValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetCharValue(ThisPtr, objectId, valuePath, newValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a page using the contents of a file.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="targetPageIndex">Page index of the image on which the specified image will be inserted.</param>
        /// <param name="imageIndex">Index of the multi-page image to use. 0 = default = use all pages.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetPageIFromFile(ulong documentOrPageSetId, string imageFileName, string imageType = ImageType_FromExtension, long targetPageIndex = PageIndex_First, long imageIndex = ImageIndex_First) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageIFromFile(ThisPtr, documentOrPageSetId, imageFileName, imageType, targetPageIndex, imageIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a page using the contents of a file.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="targetPageIndex">Page index of the image on which the specified image will be inserted.</param>
        /// <param name="imageIndex">Index of the multi-page image to use. 0 = default = use all pages.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetPageIFromFile(ulong documentOrPageSetId, string imageFileName, string imageType, long targetPageIndex, long imageIndex, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageIFromFile(ThisPtr, documentOrPageSetId, imageFileName, imageType, targetPageIndex, imageIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a page.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="buffer">Byte buffer storing the content of the image.</param>
        /// <param name="imageType">Type of the image (see ImageType constants).</param>
        /// <param name="targetPageIndex">Page index of the image on which the specified image will be inserted.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetPageIFromBuffer(ulong documentOrPageSetId, byte[] buffer, string imageType = ImageType_FromContent, long targetPageIndex = PageIndex_First) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            // Pins the image bytes for the duration of the native call, as in SetBufferValue.
            ByteArrayIntPtr bufferByteArrayIntPtr = this.NewByteArrayIntPtr(buffer);
            uint bufferSize = (uint)buffer.Length;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageIFromBuffer(ThisPtr, documentOrPageSetId, bufferByteArrayIntPtr, bufferSize, imageType, targetPageIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                // Releases the pin once the engine has taken or refused the page.
                bufferByteArrayIntPtr.Free();
            }
        }

        /// <summary>
        /// Sets a page.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="buffer">Byte buffer storing the content of the image.</param>
        /// <param name="imageType">Type of the image (see ImageType constants).</param>
        /// <param name="targetPageIndex">Page index of the image on which the specified image will be inserted.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetPageIFromBuffer(ulong documentOrPageSetId, byte[] buffer, string imageType, long targetPageIndex, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ByteArrayIntPtr bufferByteArrayIntPtr = this.NewByteArrayIntPtr(buffer);
            uint bufferSize = (uint)buffer.Length;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageIFromBuffer(ThisPtr, documentOrPageSetId, bufferByteArrayIntPtr, bufferSize, imageType, targetPageIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                bufferByteArrayIntPtr.Free();
            }
        }

        /// <summary>
        /// Sets the many pages of a page set with a file content.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="imageStartIndex">First index for multi-page file image reading. 0 = default.</param>
        /// <param name="imageEndIndex">Last index for multi-page file image reading. 1000 = default = all.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetPagesFromFile(ulong documentOrPageSetId, string imageFileName, string imageType = ImageType_FromExtension, long imageStartIndex = ImageIndex_First, long imageEndIndex = ImageIndex_Max) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPagesFromFile(ThisPtr, documentOrPageSetId, imageFileName, imageType, imageStartIndex, imageEndIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the many pages of a page set with a file content.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="imageStartIndex">First index for multi-page file image reading. 0 = default.</param>
        /// <param name="imageEndIndex">Last index for multi-page file image reading. 1000 = default = all.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetPagesFromFile(ulong documentOrPageSetId, string imageFileName, string imageType, long imageStartIndex, long imageEndIndex, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPagesFromFile(ThisPtr, documentOrPageSetId, imageFileName, imageType, imageStartIndex, imageEndIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the number of pages of a page set (existing pages are preserved).
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="pageCount">The count of page to set/set.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetPageCount(ulong documentOrPageSetId, uint pageCount) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageCount(ThisPtr, documentOrPageSetId, pageCount);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the number of pages of a page set (existing pages are preserved).
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="pageCount">The count of page to set/set.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetPageCount(ulong documentOrPageSetId, uint pageCount, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageCount(ThisPtr, documentOrPageSetId, pageCount);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets the number of pages of a page set.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <returns>Count of pages.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public uint GetPageCount(ulong documentOrPageSetId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            uint OutputValue1;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetPageCount(ThisPtr, documentOrPageSetId, out OutputValue1);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue1;
        }

        /// <summary>
        /// Gets the number of pages of a page set.
        /// </summary>
        /// <param name="documentOrPageSetId">Document identifier or pageset identifier.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Count of pages.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public uint GetPageCount(ulong documentOrPageSetId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            uint OutputValue1;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetPageCount(ThisPtr, documentOrPageSetId, out OutputValue1);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue1;
        }

        /// <summary>
        /// Sets the page array in the target document or pageset to be come a copy of the source page array.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which pages are to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which pages are copied.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetPagesFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPagesFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the page array in the target document or pageset to be come a copy of the source page array.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which pages are to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which pages are copied.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetPagesFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPagesFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a page to be a copy of another page.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which the page is to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which the page is copied.</param>
        /// <param name="targetPageIndex">Page index in the target array).</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetPageIFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId, long targetPageIndex = PageIndex_First) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageIFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId, targetPageIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets a page to be a copy of another page.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which the page is to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which the page is copied.</param>
        /// <param name="targetPageIndex">Page index in the target array).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetPageIFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId, long targetPageIndex, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetPageIFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId, targetPageIndex);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Adds a new page in the target array, which is a copy of another page.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which the page is to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which the page is copied.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void AddPageFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.AddPageFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Adds a new page in the target array, which is a copy of another page.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which the page is to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which the page is copied.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void AddPageFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.AddPageFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Adds new pages in the target array, which are a copy of all pages of another array.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which the page is to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which the page is copied.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void AddPagesFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.AddPagesFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Adds new pages in the target array, which are a copy of all pages of another array.
        /// </summary>
        /// <param name="targetDocumentOrPageSetId">Document identifier or pageset identifier in which the page is to be copied.</param>
        /// <param name="sourceDocumentOrPageSetId">Document identifier or pageset identifier from which the page is copied.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void AddPagesFrom(ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.AddPagesFrom(ThisPtr, targetDocumentOrPageSetId, sourceDocumentOrPageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Opens a page from a buffer.
        /// </summary>
        /// <param name="buffer">Byte buffer storing the content of the image.</param>
        /// <param name="imageType">Type of the image (see constants CoreAIEngineApi_ImageType_XXX).</param>
        /// <returns>New (unique) page identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong PageFromBuffer(byte[] buffer, string imageType = ImageType_FromContent) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong PageId;
            // Pinned before the call because the engine reads the image directly from this memory.
            ByteArrayIntPtr bufferByteArrayIntPtr = this.NewByteArrayIntPtr(buffer);
            uint bufferSize = (uint)buffer.Length;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.PageFromBuffer(ThisPtr, bufferByteArrayIntPtr, bufferSize, imageType, out PageId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                // PageId is valid from this point.
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                // Unpinned once the native call has returned, whether or not it failed.
                bufferByteArrayIntPtr.Free();
            }
            return PageId;
        }

        /// <summary>
        /// Opens a page from a buffer.
        /// </summary>
        /// <param name="buffer">Byte buffer storing the content of the image.</param>
        /// <param name="imageType">Type of the image (see constants CoreAIEngineApi_ImageType_XXX).</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) page identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong PageFromBuffer(byte[] buffer, string imageType, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong PageId;
            ByteArrayIntPtr bufferByteArrayIntPtr = this.NewByteArrayIntPtr(buffer);
            uint bufferSize = (uint)buffer.Length;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.PageFromBuffer(ThisPtr, bufferByteArrayIntPtr, bufferSize, imageType, out PageId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                bufferByteArrayIntPtr.Free();
            }
            return PageId;
        }

        /// <summary>
        /// Opens a page from a file.
        /// </summary>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="imageIndex">Index of the multi-page image to use from within the file. 0 = default = use all pages.</param>
        /// <returns>New (unique) page identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong PageFromFile(string imageFileName, string imageType = ImageType_FromExtension, long imageIndex = ImageIndex_First) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong PageId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.PageFromFile(ThisPtr, imageFileName, imageType, imageIndex, out PageId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return PageId;
        }

        /// <summary>
        /// Opens a page from a file.
        /// </summary>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="imageIndex">Index of the multi-page image to use from within the file. 0 = default = use all pages.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) page identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong PageFromFile(string imageFileName, string imageType, long imageIndex, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong PageId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.PageFromFile(ThisPtr, imageFileName, imageType, imageIndex, out PageId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return PageId;
        }

        /// <summary>
        /// Opens a array of pages from a file.
        /// </summary>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="imageStartIndex">First index for multi-page file image reading. 0 = default.</param>
        /// <param name="imageEndIndex">Last index for multi-page file image reading. 1000 = default = all.</param>
        /// <returns>New (unique) page array identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public ulong PagesFromFile(string imageFileName, string imageType = ImageType_FromExtension, long imageStartIndex = ImageIndex_First, long imageEndIndex = ImageIndex_Max) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong PageSetId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.PagesFromFile(ThisPtr, imageFileName, imageType, imageStartIndex, imageEndIndex, out PageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return PageSetId;
        }

        /// <summary>
        /// Opens a array of pages from a file.
        /// </summary>
        /// <param name="imageFileName">File path of the image.</param>
        /// <param name="imageType">File type of the image.</param>
        /// <param name="imageStartIndex">First index for multi-page file image reading. 0 = default.</param>
        /// <param name="imageEndIndex">Last index for multi-page file image reading. 1000 = default = all.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>New (unique) page array identifier.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public ulong PagesFromFile(string imageFileName, string imageType, long imageStartIndex, long imageEndIndex, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            ulong PageSetId;
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.PagesFromFile(ThisPtr, imageFileName, imageType, imageStartIndex, imageEndIndex, out PageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return PageSetId;
        }

        /// <summary>
        /// Closes pages or pagesets.
        /// </summary>
        /// <param name="pageSetId">Identifier of the page or the page array.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void ClosePages(ulong pageSetId) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.ClosePages(ThisPtr, pageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Closes pages or pagesets.
        /// </summary>
        /// <param name="pageSetId">Identifier of the page or the page array.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void ClosePages(ulong pageSetId, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.ClosePages(ThisPtr, pageSetId);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the relative image search path for compatibility with old files.
        /// </summary>
        /// <param name="relativeImageSearchDir">Location of the bitmaps.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void SetRelativeImageSearchDir(string relativeImageSearchDir) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetRelativeImageSearchDir(ThisPtr, relativeImageSearchDir);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Sets the relative image search path for compatibility with old files.
        /// </summary>
        /// <param name="relativeImageSearchDir">Location of the bitmaps.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void SetRelativeImageSearchDir(string relativeImageSearchDir, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.SetRelativeImageSearchDir(ThisPtr, relativeImageSearchDir);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Gets the relative image search path. Only used for compatibility with old files.
        /// </summary>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetRelativeImageSearchDir() {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetRelativeImageSearchDir(ThisPtr, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the relative image search path. Only used for compatibility with old files.
        /// </summary>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Value expected.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetRelativeImageSearchDir(out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetRelativeImageSearchDir(ThisPtr, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Gets the error code string corresponding to the provided error code. Use CoreAIEngineApi_GetLastErrorMsg to get the specific message.
        /// </summary>
        /// <param name="errorCode">Error code to be converted to a string.</param>
        /// <returns>Error string found.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string GetErrorMessage(long errorCode) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string ErrOut;
            try {
                System.IntPtr errOutPtr;
                bool tmpMustFreeErrOut;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetErrorMessage(ThisPtr, errorCode, out errOutPtr, out tmpMustFreeErrOut);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                ErrOut = this.RetrieveAndFreeOutputString(errOutPtr, tmpMustFreeErrOut);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return ErrOut;
        }

        /// <summary>
        /// Gets the error code string corresponding to the provided error code. Use CoreAIEngineApi_GetLastErrorMsg to get the specific message.
        /// </summary>
        /// <param name="errorCode">Error code to be converted to a string.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Error string found.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string GetErrorMessage(long errorCode, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string ErrOut;
            try {
                System.IntPtr errOutPtr;
                bool tmpMustFreeErrOut;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.GetErrorMessage(ThisPtr, errorCode, out errOutPtr, out tmpMustFreeErrOut);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    ErrOut = "";
                } else {
                    ErrOut = this.RetrieveAndFreeOutputString(ref errorStatus, errOutPtr, tmpMustFreeErrOut);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return ErrOut;
        }

        /// <summary>
        /// Logs or stop the logging of all API internal log events. Only available in the Debug DLL of the API.
        /// </summary>
        /// <param name="yesOrNo">"Y" / "1" / "T" / "Yes" / "True" to start logging or "N" / "0" / "F" / "No" / "False to stop logging</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void EventLog(string yesOrNo) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.EventLog(ThisPtr, yesOrNo);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Logs or stop the logging of all API internal log events. Only available in the Debug DLL of the API.
        /// </summary>
        /// <param name="yesOrNo">"Y" / "1" / "T" / "Yes" / "True" to start logging or "N" / "0" / "F" / "No" / "False to stop logging</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void EventLog(string yesOrNo, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            try {
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.EventLog(ThisPtr, yesOrNo);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
        }

        /// <summary>
        /// Generates a C++ unit test file.
        /// </summary>
        /// <param name="documentId">The used document id. 
        /// 
        /// @ param apiPath The path of the api objects to be dumped.</param>
        /// <param name="outputFileName">The output file name.</param>
        /// <returns>The C sample code.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string DumpAPI(ulong documentId, string outputFileName, string apiPath = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string SampleCode;
            try {
                System.IntPtr sampleCodePtr;
                bool mustFreeSampleCode;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DumpAPI(ThisPtr, documentId, outputFileName, apiPath, out sampleCodePtr, out mustFreeSampleCode);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                SampleCode = this.RetrieveAndFreeOutputString(sampleCodePtr, mustFreeSampleCode);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return SampleCode;
        }

        /// <summary>
        /// Generates a C++ unit test file.
        /// </summary>
        /// <param name="documentId">The used document id. 
        /// 
        /// @ param apiPath The path of the api objects to be dumped.</param>
        /// <param name="outputFileName">The output file name.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>The C sample code.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string DumpAPI(ulong documentId, string outputFileName, string apiPath, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string SampleCode;
            try {
                System.IntPtr sampleCodePtr;
                bool mustFreeSampleCode;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DumpAPI(ThisPtr, documentId, outputFileName, apiPath, out sampleCodePtr, out mustFreeSampleCode);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    SampleCode = "";
                } else {
                    SampleCode = this.RetrieveAndFreeOutputString(ref errorStatus, sampleCodePtr, mustFreeSampleCode);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return SampleCode;
        }

        /// <summary>
        /// Dummy function used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="num1_i">Input number 1.</param>
        /// <param name="num2_io">Input/output number 1.</param>
        /// <param name="num3_o">Output number 1.</param>
        /// <param name="id1_i">Input id 1.</param>
        /// <param name="id2_io">Input/Output id 1.</param>
        /// <param name="id3_o">Output id 1.</param>
        /// <param name="count1_i">Input count 1.</param>
        /// <param name="count2_io">Input/output count 1.</param>
        /// <param name="count3_o">Output count 1.</param>
        /// <returns>Output string.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public string DummyForTest1(long num1_i, ref long num2_io, out long num3_o, ulong id1_i, ref ulong id2_io, out ulong id3_o, uint count1_i, ref uint count2_io, out uint count3_o) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DummyForTest1(ThisPtr, num1_i, ref num2_io, out num3_o, id1_i, ref id2_io, out id3_o, count1_i, ref count2_io, out count3_o, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Dummy function used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="num1_i">Input number 1.</param>
        /// <param name="num2_io">Input/output number 1.</param>
        /// <param name="num3_o">Output number 1.</param>
        /// <param name="id1_i">Input id 1.</param>
        /// <param name="id2_io">Input/Output id 1.</param>
        /// <param name="id3_o">Output id 1.</param>
        /// <param name="count1_i">Input count 1.</param>
        /// <param name="count2_io">Input/output count 1.</param>
        /// <param name="count3_o">Output count 1.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Output string.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string DummyForTest1(long num1_i, ref long num2_io, out long num3_o, ulong id1_i, ref ulong id2_io, out ulong id3_o, uint count1_i, ref uint count2_io, out uint count3_o, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DummyForTest1(ThisPtr, num1_i, ref num2_io, out num3_o, id1_i, ref id2_io, out id3_o, count1_i, ref count2_io, out count3_o, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = "";
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Dummy function used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="num1_i">Input number 1.</param>
        /// <param name="num2_io">Input/output number 1.</param>
        /// <param name="num3_o">Output number 1.</param>
        /// <param name="id1_i">Input id 1.</param>
        /// <param name="id2_io">Input/Output id 1.</param>
        /// <param name="id3_o">Output id 1.</param>
        /// <param name="count1_i">Input count 1.</param>
        /// <param name="count2_io">Input/output count 1.</param>
        /// <param name="count3_o">Output count 1.</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <returns>Output string.</returns>
        public string DummyForTest1(long num1_i, ref long num2_io, out long num3_o, ulong id1_i, ref ulong id2_io, out ulong id3_o, uint count1_i, ref uint count2_io, out uint count3_o, string defaultValue = "") {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                if (BrivoMex.CoreAI.ManagedWrapper.DummyForTest1(ThisPtr, num1_i, ref num2_io, out num3_o, id1_i, ref id2_io, out id3_o, count1_i, ref count2_io, out count3_o, out outputValuePtr, out mustFreeOutputValue) != System.IntPtr.Zero) {
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Dummy function used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="num1_i">Input number 1.</param>
        /// <param name="num2_io">Input/output number 1.</param>
        /// <param name="num3_o">Output number 1.</param>
        /// <param name="id1_i">Input id 1.</param>
        /// <param name="id2_io">Input/Output id 1.</param>
        /// <param name="id3_o">Output id 1.</param>
        /// <param name="count1_i">Input count 1.</param>
        /// <param name="count2_io">Input/output count 1.</param>
        /// <param name="count3_o">Output count 1.</param>
        /// <param name="defaultValue">Default value to be returned in case of errors.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Output string.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public string DummyForTest1(long num1_i, ref long num2_io, out long num3_o, ulong id1_i, ref ulong id2_io, out ulong id3_o, uint count1_i, ref uint count2_io, out uint count3_o, string defaultValue, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            string OutputValue;
            try {
                System.IntPtr outputValuePtr;
                bool mustFreeOutputValue;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DummyForTest1(ThisPtr, num1_i, ref num2_io, out num3_o, id1_i, ref id2_io, out id3_o, count1_i, ref count2_io, out count3_o, out outputValuePtr, out mustFreeOutputValue);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                    OutputValue = defaultValue;
                } else {
                    OutputValue = this.RetrieveAndFreeOutputString(ref errorStatus, outputValuePtr, mustFreeOutputValue);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            }
            return OutputValue;
        }

        /// <summary>
        /// Dummy function returning value used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="str1_i">Pointer to input C string 1.</param>
        /// <param name="str2_o">Pointer to output C string 2.</param>
        /// <param name="str3_o">Pointer to output C string 3.</param>
        /// <param name="str4_o">Pointer to output C string 4.</param>
        /// <param name="str5_o">Pointer to output C string 5.</param>
        /// <param name="buf1_i">Pointer to input buffer 1.</param>
        /// <param name="buf2_io">Pointer to input/output buffer 2.</param>
        /// <param name="buf3_io">Pointer to input/output buffer 3.</param>
        /// <param name="buf4_io">Pointer to input/output buffer 4.</param>
        /// <param name="errorCode">Return code for TellaRia API errors. Zero if no error occurred.</param>
        /// <returns>Pointer to output buffer.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public byte[] DummyForTest2(string str1_i, out string str2_o, out string str3_o, out string str4_o, out string str5_o, byte[] buf1_i, ref byte[] buf2_io, ref byte[] buf3_io, ref byte[] buf4_io, out long errorCode) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            // The out strings are preset to "" so they have a value even when the call throws.
            str2_o = "";
            str3_o = "";
            str4_o = "";
            str5_o = "";
            byte[] buf5_o;
            System.IntPtr str2_oPtr;
            bool tmpMustFreeStr2_o;
            System.IntPtr str3_oPtr;
            bool tmpMustFreeStr3_o;
            System.IntPtr str4_oPtr;
            bool tmpMustFreeStr4_o;
            System.IntPtr str5_oPtr;
            bool tmpMustFreeStr5_o;
            ByteArrayIntPtr buf1_iByteArrayIntPtr = this.NewByteArrayIntPtr(buf1_i);
            uint buf1_iSize = (uint)buf1_i.Length;
            // Each in/out buffer's pointer is passed by ref, so the engine may return a different
            // pointer and size.
            ByteArrayIntPtr buf2_ioByteArrayIntPtr = this.NewByteArrayIntPtr(buf2_io);
            System.IntPtr buf2_ioPtr = buf2_ioByteArrayIntPtr.Ptr();
            uint buf2_ioSize = (uint)buf2_io.Length;
            bool tmpMustFreeBuf2_io;
            ByteArrayIntPtr buf3_ioByteArrayIntPtr = this.NewByteArrayIntPtr(buf3_io);
            System.IntPtr buf3_ioPtr = buf3_ioByteArrayIntPtr.Ptr();
            uint buf3_ioSize = (uint)buf3_io.Length;
            bool tmpMustFreeBuf3_io;
            ByteArrayIntPtr buf4_ioByteArrayIntPtr = this.NewByteArrayIntPtr(buf4_io);
            System.IntPtr buf4_ioPtr = buf4_ioByteArrayIntPtr.Ptr();
            uint buf4_ioSize = (uint)buf4_io.Length;
            bool tmpMustFreeBuf4_io;
            // buf5_o stays null unless the native call succeeds.
            buf5_o = null;
            try {
                System.IntPtr buf5_oPtr;
                uint buf5_oSize;
                bool tmpMustFreeBuf5;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DummyForTest2(ThisPtr, str1_i, out str2_oPtr, out tmpMustFreeStr2_o, out str3_oPtr, out tmpMustFreeStr3_o, out str4_oPtr, out tmpMustFreeStr4_o, out str5_oPtr, out tmpMustFreeStr5_o, buf1_iByteArrayIntPtr, buf1_iSize, ref buf2_ioPtr, ref buf2_ioSize, out tmpMustFreeBuf2_io, ref buf3_ioPtr, ref buf3_ioSize, out tmpMustFreeBuf3_io, ref buf4_ioPtr, ref buf4_ioSize, out tmpMustFreeBuf4_io, out errorCode, out buf5_oPtr, out buf5_oSize, out tmpMustFreeBuf5);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                // Outputs are retrieved only after success. Each is freed according to its own
                // ownership flag.
                str2_o = this.RetrieveAndFreeOutputString(str2_oPtr, tmpMustFreeStr2_o);
                str3_o = this.RetrieveAndFreeOutputString(str3_oPtr, tmpMustFreeStr3_o);
                str4_o = this.RetrieveAndFreeOutputString(str4_oPtr, tmpMustFreeStr4_o);
                str5_o = this.RetrieveAndFreeOutputString(str5_oPtr, tmpMustFreeStr5_o);
                // The in/out buffers are rebuilt from the pointer and size the engine returned,
                // not from the arrays passed in.
                buf2_io = this.RetrieveAndFreeOutputBuffer(buf2_ioPtr, buf2_ioSize, tmpMustFreeBuf2_io);
                buf3_io = this.RetrieveAndFreeOutputBuffer(buf3_ioPtr, buf3_ioSize, tmpMustFreeBuf3_io);
                buf4_io = this.RetrieveAndFreeOutputBuffer(buf4_ioPtr, buf4_ioSize, tmpMustFreeBuf4_io);
                buf5_o = this.RetrieveAndFreeOutputBuffer(buf5_oPtr, buf5_oSize, tmpMustFreeBuf5);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                // The pins are released once the outputs have been copied, or on failure.
                buf1_iByteArrayIntPtr.Free();
                buf2_ioByteArrayIntPtr.Free();
                buf3_ioByteArrayIntPtr.Free();
                buf4_ioByteArrayIntPtr.Free();
            }
            return buf5_o;
        }

        /// <summary>
        /// Dummy function returning value used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="str1_i">Pointer to input C string 1.</param>
        /// <param name="str2_o">Pointer to output C string 2.</param>
        /// <param name="str3_o">Pointer to output C string 3.</param>
        /// <param name="str4_o">Pointer to output C string 4.</param>
        /// <param name="str5_o">Pointer to output C string 5.</param>
        /// <param name="buf1_i">Pointer to input buffer 1.</param>
        /// <param name="buf2_io">Pointer to input/output buffer 2.</param>
        /// <param name="buf3_io">Pointer to input/output buffer 3.</param>
        /// <param name="buf4_io">Pointer to input/output buffer 4.</param>
        /// <param name="errorCode">Return code for TellaRia API errors. Zero if no error occurred.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <returns>Pointer to output buffer.</returns>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public byte[] DummyForTest2(string str1_i, out string str2_o, out string str3_o, out string str4_o, out string str5_o, byte[] buf1_i, ref byte[] buf2_io, ref byte[] buf3_io, ref byte[] buf4_io, out long errorCode, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            str2_o = "";
            str3_o = "";
            str4_o = "";
            str5_o = "";
            byte[] buf5_o;
            System.IntPtr str2_oPtr;
            bool tmpMustFreeStr2_o;
            System.IntPtr str3_oPtr;
            bool tmpMustFreeStr3_o;
            System.IntPtr str4_oPtr;
            bool tmpMustFreeStr4_o;
            System.IntPtr str5_oPtr;
            bool tmpMustFreeStr5_o;
            ByteArrayIntPtr buf1_iByteArrayIntPtr = this.NewByteArrayIntPtr(buf1_i);
            uint buf1_iSize = (uint)buf1_i.Length;
            ByteArrayIntPtr buf2_ioByteArrayIntPtr = this.NewByteArrayIntPtr(buf2_io);
            System.IntPtr buf2_ioPtr = buf2_ioByteArrayIntPtr.Ptr();
            uint buf2_ioSize = (uint)buf2_io.Length;
            bool tmpMustFreeBuf2_io;
            ByteArrayIntPtr buf3_ioByteArrayIntPtr = this.NewByteArrayIntPtr(buf3_io);
            System.IntPtr buf3_ioPtr = buf3_ioByteArrayIntPtr.Ptr();
            uint buf3_ioSize = (uint)buf3_io.Length;
            bool tmpMustFreeBuf3_io;
            ByteArrayIntPtr buf4_ioByteArrayIntPtr = this.NewByteArrayIntPtr(buf4_io);
            System.IntPtr buf4_ioPtr = buf4_ioByteArrayIntPtr.Ptr();
            uint buf4_ioSize = (uint)buf4_io.Length;
            bool tmpMustFreeBuf4_io;
            buf5_o = null;
            try {
                System.IntPtr buf5_oPtr;
                uint buf5_oSize;
                bool tmpMustFreeBuf5;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DummyForTest2(ThisPtr, str1_i, out str2_oPtr, out tmpMustFreeStr2_o, out str3_oPtr, out tmpMustFreeStr3_o, out str4_oPtr, out tmpMustFreeStr4_o, out str5_oPtr, out tmpMustFreeStr5_o, buf1_iByteArrayIntPtr, buf1_iSize, ref buf2_ioPtr, ref buf2_ioSize, out tmpMustFreeBuf2_io, ref buf3_ioPtr, ref buf3_ioSize, out tmpMustFreeBuf3_io, ref buf4_ioPtr, ref buf4_ioSize, out tmpMustFreeBuf4_io, out errorCode, out buf5_oPtr, out buf5_oSize, out tmpMustFreeBuf5);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    // On failure none of the outputs are read, so the out strings remain "" and
                    // buf5_o remains null.
                    errorStatus = CreateAPIException(ExceptionPtr);
                } else {
                    // Every retrieval shares one errorStatus, so the first copy failure is what
                    // the caller sees.
                    str2_o = this.RetrieveAndFreeOutputString(ref errorStatus, str2_oPtr, tmpMustFreeStr2_o);
                    str3_o = this.RetrieveAndFreeOutputString(ref errorStatus, str3_oPtr, tmpMustFreeStr3_o);
                    str4_o = this.RetrieveAndFreeOutputString(ref errorStatus, str4_oPtr, tmpMustFreeStr4_o);
                    str5_o = this.RetrieveAndFreeOutputString(ref errorStatus, str5_oPtr, tmpMustFreeStr5_o);
                    buf2_io = this.RetrieveAndFreeOutputBuffer(ref errorStatus, buf2_ioPtr, buf2_ioSize, tmpMustFreeBuf2_io);
                    buf3_io = this.RetrieveAndFreeOutputBuffer(ref errorStatus, buf3_ioPtr, buf3_ioSize, tmpMustFreeBuf3_io);
                    buf4_io = this.RetrieveAndFreeOutputBuffer(ref errorStatus, buf4_ioPtr, buf4_ioSize, tmpMustFreeBuf4_io);
                    buf5_o = this.RetrieveAndFreeOutputBuffer(ref errorStatus, buf5_oPtr, buf5_oSize, tmpMustFreeBuf5);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                buf1_iByteArrayIntPtr.Free();
                buf2_ioByteArrayIntPtr.Free();
                buf3_ioByteArrayIntPtr.Free();
                buf4_ioByteArrayIntPtr.Free();
            }
            return buf5_o;
        }

        /// <summary>
        /// Dummy function with ignored output parameters, used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="float1">1st input/output float argument.</param>
        /// <param name="char1">2nd input/output char argument.</param>
        /// <param name="strEncoded1">Encoding for strA4.</param>
        /// <param name="strA41">3rd input/output A4 string argument. 
        /// 
        /// @ param buffer Input/output pointer to buffer argument. Inputs must be quadlet (32 bit word) aligned</param>
        /// <param name="num">Input/output number as char* str.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">If any error occurs.</exception>
        public void DummyForTest3(ref float float1, ref char char1, out string strEncoded1, out string strA41, ref byte[] buffer, ref long num) {
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            strEncoded1 = "";
            strA41 = "";
            System.IntPtr strEncoded1Ptr;
            bool tmpMustFreeStrEncoded1;
            System.IntPtr strA41Ptr;
            bool tmpMustFreeStrA41;
            // The buffer pointer is passed by ref, so after the call it may refer to memory the
            // engine allocated.
            ByteArrayIntPtr bufferByteArrayIntPtr = this.NewByteArrayIntPtr(buffer);
            System.IntPtr bufferPtr = bufferByteArrayIntPtr.Ptr();
            uint bufferSize = (uint)buffer.Length;
            try {
                bool tmpMustFreeBuffer;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DummyForTest3(ThisPtr, ref float1, ref char1, out strEncoded1Ptr, out tmpMustFreeStrEncoded1, out strA41Ptr, out tmpMustFreeStrA41, ref bufferPtr, ref bufferSize, out tmpMustFreeBuffer, ref num);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    throw CreateAPIException(ExceptionPtr);
                }
                strEncoded1 = this.RetrieveAndFreeOutputString(strEncoded1Ptr, tmpMustFreeStrEncoded1);
                strA41 = this.RetrieveAndFreeOutputString(strA41Ptr, tmpMustFreeStrA41);
                // The managed array is replaced with a copy of whatever the engine returned, which
                // may differ in length.
                buffer = this.RetrieveAndFreeOutputBuffer(bufferPtr, bufferSize, tmpMustFreeBuffer);
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                // The pin is released once the output has been copied, or on failure.
                bufferByteArrayIntPtr.Free();
            }
        }

        /// <summary>
        /// Dummy function with ignored output parameters, used to test and exemplify argument passing schemes for unit tests.
        /// </summary>
        /// <param name="float1">1st input/output float argument.</param>
        /// <param name="char1">2nd input/output char argument.</param>
        /// <param name="strEncoded1">Encoding for strA4.</param>
        /// <param name="strA41">3rd input/output A4 string argument. 
        /// 
        /// @ param buffer Input/output pointer to buffer argument. Inputs must be quadlet (32 bit word) aligned</param>
        /// <param name="num">Input/output number as char* str.</param>
        /// <param name="errorStatus">Possible error status.</param>
        /// <exception cref="BrivoMex.CoreAI.APIException">Not possible error.</exception>
        public void DummyForTest3(ref float float1, ref char char1, out string strEncoded1, out string strA41, ref byte[] buffer, ref long num, out APIException errorStatus) {
            errorStatus = null;
            System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
            strEncoded1 = "";
            strA41 = "";
            System.IntPtr strEncoded1Ptr;
            bool tmpMustFreeStrEncoded1;
            System.IntPtr strA41Ptr;
            bool tmpMustFreeStrA41;
            ByteArrayIntPtr bufferByteArrayIntPtr = this.NewByteArrayIntPtr(buffer);
            System.IntPtr bufferPtr = bufferByteArrayIntPtr.Ptr();
            uint bufferSize = (uint)buffer.Length;
            try {
                bool tmpMustFreeBuffer;
                System.IntPtr ExceptionPtr = BrivoMex.CoreAI.ManagedWrapper.DummyForTest3(ThisPtr, ref float1, ref char1, out strEncoded1Ptr, out tmpMustFreeStrEncoded1, out strA41Ptr, out tmpMustFreeStrA41, ref bufferPtr, ref bufferSize, out tmpMustFreeBuffer, ref num);
                if (ExceptionPtr != System.IntPtr.Zero) {
                    errorStatus = CreateAPIException(ExceptionPtr);
                } else {
                    strEncoded1 = this.RetrieveAndFreeOutputString(ref errorStatus, strEncoded1Ptr, tmpMustFreeStrEncoded1);
                    strA41 = this.RetrieveAndFreeOutputString(ref errorStatus, strA41Ptr, tmpMustFreeStrA41);
                    buffer = this.RetrieveAndFreeOutputBuffer(ref errorStatus, bufferPtr, bufferSize, tmpMustFreeBuffer);
                }
            } catch (System.EntryPointNotFoundException e) {
                throw new APIException("This function could not be found. This may be due to using an old version of the engine.", e);
            } finally {
                bufferByteArrayIntPtr.Free();
            }
        }

        /// <summary>
        /// A null Engine maps to a zero handle, so the native layer receives a zero pointer instead
        /// of the wrapper throwing a NullReferenceException.
        /// </summary>
        internal static System.Runtime.InteropServices.HandleRef getCPtr(Engine obj) {
            return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj._nativeResource;
        }

        /// <summary>
        /// The HandleRef ties the native pointer to this object. This keeps the wrapper reachable,
        /// and so keeps it from being finalized, while a native call that received the handle is
        /// still running.
        /// </summary>
        internal Engine(System.IntPtr Instance) {
            this._nativeResource = new System.Runtime.InteropServices.HandleRef(this, Instance);
            // _alive marks that the native object has not been deleted yet. Dispose checks it so
            // delete runs at most once.
            this._alive = true;
        }

        // Recuperer une chaine UTF8
        private static string PtrToStringUtf8(System.IntPtr ptr) {
            // A null pointer maps to an empty string rather than null, so callers never have to
            // null-check a returned string.
            if (ptr == System.IntPtr.Zero) return "";
            // Counts bytes up to the first NUL terminator, so the native string must be
            // NUL-terminated or this scan runs past its end.
            var length = 0;
            while (System.Runtime.InteropServices.Marshal.ReadByte(ptr, length) != 0) { ++length; };
            // A string holding only the terminator gives an empty string without allocating a
            // zero-length array.
            if (length == 0) return "";
            var buffer = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(ptr, buffer, 0, length);
            // The bytes are decoded as UTF-8. For example, the two bytes 0xC3 0xA9 become one
            // character, so the string length can be less than the byte count.
            return System.Text.Encoding.UTF8.GetString(buffer);
        }

        /// <summary>
        /// The public constructor allocates the native object through the wrapper. Each Engine owns
        /// exactly one native instance.
        /// </summary>
        public Engine() : this(ManagedWrapper.new_A2iAProductObject()) {
        }

        /// <summary>
        /// The finalizer reuses Dispose, and Dispose suppresses further finalization once it has
        /// run.
        /// </summary>
        ~Engine() {
            Dispose();
        }

        public virtual void Dispose() {
            // Locking on this serializes a Dispose call from user code with one from the
            // finalizer, so the handle check and the delete cannot interleave.
            lock (this) {
                System.Runtime.InteropServices.HandleRef ThisPtr = getCPtr(this);
                // A handle that is already zero means the object was disposed before, so the
                // native object is not touched again.
                if (ThisPtr.Handle != System.IntPtr.Zero) {
                    // An engine already closed, or never initialised, may report an error on this
                    // close. It is not thrown, so the native object is still deleted below.
                    APIException closeError;
                    Close(out closeError);
                    // Guards against deleting the native object twice when Dispose is called more
                    // than once.
                    if (this._alive) {
                        this._alive = false;
                        // Native deletion happens inside the lock and after Close.
                        ManagedWrapper.delete_A2iAProductObject(ThisPtr);
                    }
                    // The handle is cleared after delete, so later getCPtr calls pass a zero
                    // pointer instead of a freed one.
                    this._nativeResource = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
                }
                // Once the native object is released, the finalizer must not run Dispose again.
                System.GC.SuppressFinalize(this);
            }
        }

        // Set the library location (e.g. \full\path\to\yourProject\bin\x64\Debug
        // Must be called at the beginning of the program
        public void SetEngineLibLocation(string libLocation) {
            // The only member that handles an error handle inline instead of through
            // CreateAPIException.
            System.IntPtr error = ManagedWrapper.SetEngineLibraryLocation(getCPtr(this), libLocation);
            if (error != System.IntPtr.Zero) {
                var code = ManagedWrapper.getErrorCode(error);
                // As in CreateAPIException, the message is copied before releaseError is called on
                // the same error object.
                var mess = PtrToStringUtf8(ManagedWrapper.getErrorDescription(error)); // Retrieving the error message from the error object
                // Unlike the other members, this one writes the error to the console and throws a
                // plain Exception rather than an APIException.
                System.Console.WriteLine(string.Format("Error : {0} - {1}", code, mess));
                ManagedWrapper.releaseError(error);
                // The description text becomes the exception message and the numeric code is not
                // kept.
                throw new Exception(mess);
            }
        }

        #region Utility subroutines
        /// <summary>
        /// Every buffer passed to native code goes through a pinned wrapper, so the garbage
        /// collector cannot move the array while the engine reads it.
        /// </summary>
        private ByteArrayIntPtr NewByteArrayIntPtr(byte[] buffer) {
            return new ByteArrayIntPtr_Pin(buffer);
        }


        /// <summary>
        /// Copies the native string, then frees it only when the native side reported ownership.
        /// Strings that the engine still owns must not be freed.
        /// </summary>
        private string RetrieveAndFreeOutputString(ref long nativeWrapperError, ref string nativeWrapperErrorDescription, System.IntPtr valueStr, bool mustFreeValue) {
            string result = PtrToStringUtf8(valueStr);
            if (mustFreeValue) {
                ManagedWrapper.FreeOutputStringOrBuffer(getCPtr(this), valueStr);
            }
            return result;
        }

        /// <summary>
        /// Same as the plain overload. apiException is accepted so every errorStatus overload can
        /// call the same shape, but string retrieval never sets it.
        /// </summary>
        private string RetrieveAndFreeOutputString(ref APIException apiException, System.IntPtr valueStr, bool mustFreeValue) {
            string result = PtrToStringUtf8(valueStr);
            if (mustFreeValue) {
                ManagedWrapper.FreeOutputStringOrBuffer(getCPtr(this), valueStr);
            }
            return result;
        }

        /// <summary>
        /// Shared by the throwing overloads. A null pointer yields "", and FreeOutputStringOrBuffer
        /// is called only when mustFreeValue is true.
        /// </summary>
        private string RetrieveAndFreeOutputString(System.IntPtr valueStr, bool mustFreeValue) {
            string result = PtrToStringUtf8(valueStr);
            if (mustFreeValue) {
                ManagedWrapper.FreeOutputStringOrBuffer(getCPtr(this), valueStr);
            }
            return result;
        }

        /// <summary>
        /// Copies bufferSize bytes into a new managed array and records a copy failure in the ref
        /// code and description.
        /// </summary>
        private byte[] RetrieveAndFreeOutputBuffer(ref long nativeWrapperError, ref string nativeWrapperErrorDescription, System.IntPtr bufferStart, uint bufferSize, bool mustFreeBuffer) {
            byte[] value = null;
            try {
                value = new byte[bufferSize];
                System.Runtime.InteropServices.Marshal.Copy(bufferStart, value, 0, (int)bufferSize);
            } catch (System.OverflowException ex) {
                // Only the first failure is recorded, so an error already set by an earlier output
                // of the same call is kept.
                if (nativeWrapperError == 0) {
                    nativeWrapperError = ex.HResult;
                    nativeWrapperErrorDescription = ex.Message;
                }
            } catch (System.ArgumentNullException ex) {
                if (nativeWrapperError == 0) {
                    nativeWrapperError = ex.HResult;
                    nativeWrapperErrorDescription = ex.Message;
                }
            }
            // The free happens even when the copy failed, as long as the native side reported
            // ownership.
            if (mustFreeBuffer) {
                ManagedWrapper.FreeOutputStringOrBuffer(getCPtr(this), bufferStart);
            }
            return value;
        }

        /// <summary>
        /// Returns null when the copy fails and puts the failure into apiException with origin
        /// netapi.
        /// </summary>
        private byte[] RetrieveAndFreeOutputBuffer(ref APIException apiException, System.IntPtr bufferStart, uint bufferSize, bool mustFreeBuffer) {
            byte[] value = null;
            try {
                value = new byte[bufferSize];
                System.Runtime.InteropServices.Marshal.Copy(bufferStart, value, 0, (int)bufferSize);
            } catch (System.OverflowException ex) {
                // An earlier exception is never overwritten. When several outputs are retrieved in
                // a row, the caller sees the first failure.
                if (apiException == null) {
                    apiException = new APIException(APIException.Origin.netapi, ex.HResult, ex.Message);
                }
            } catch (System.ArgumentNullException ex) {
                if (apiException == null) {
                    apiException = new APIException(APIException.Origin.netapi, ex.HResult, ex.Message);
                }
            }
            // Ownership is decided by the native side through mustFreeBuffer. Freeing a buffer the
            // engine still owns would corrupt engine state.
            if (mustFreeBuffer) {
                ManagedWrapper.FreeOutputStringOrBuffer(getCPtr(this), bufferStart);
            }
            return value;
        }


        /// <summary>
        /// This overload turns a failed copy into an APIException with origin netapi.
        /// </summary>
        private byte[] RetrieveAndFreeOutputBuffer(System.IntPtr bufferStart, uint bufferSize, bool mustFreeBuffer) {
            byte[] value = null;
            try {
                // A size of 0 produces an empty array, not null.
                value = new byte[bufferSize];
                // The uint size is cast to int for Marshal.Copy.
                System.Runtime.InteropServices.Marshal.Copy(bufferStart, value, 0, (int)bufferSize);
            } catch (System.OverflowException ex) {
                throw new APIException(APIException.Origin.netapi, ex.HResult, ex.Message);
            } catch (System.ArgumentNullException ex) {
                throw new APIException(APIException.Origin.netapi, ex.HResult, ex.Message);
            }

            if (mustFreeBuffer) {
                ManagedWrapper.FreeOutputStringOrBuffer(getCPtr(this), bufferStart);
            }
            return value;
        }

        /// <summary>
        /// Turns a native error handle into a managed exception and releases the handle.
        /// </summary>
        private static APIException CreateAPIException(System.IntPtr errorHandle) {
            // The code and the description are read before releaseError, because the description
            // pointer belongs to the error object and is not valid after release.
            long errorCode = ManagedWrapper.getErrorCode(errorHandle);
            // The description is copied into a managed string here, so the returned exception
            // holds no reference to native memory.
            string errorDescription = PtrToStringUtf8(ManagedWrapper.getErrorDescription(errorHandle));
            ManagedWrapper.releaseError(errorHandle);
            return new APIException(errorCode, errorDescription);
        }
        #endregion //Utility subroutines
    }
}
