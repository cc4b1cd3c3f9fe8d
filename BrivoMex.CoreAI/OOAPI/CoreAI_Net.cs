/*
 * Wraps a native engine, reached through an Engine object, in an object model of sessions,
 * channels, requests, documents, document tables and page sets. Session creates and initialises
 * the Engine and hands that one instance to every object it opens. Each object keeps the engine
 * and its own native handle in SessionObject and forwards its calls with that handle. APIStructure
 * adds path-addressed value getters and setters shared by Document, Request and ChannelParameters.
 * A Channel keeps a table from native request ids to Request objects: OpenRequest adds to it,
 * Request.Close removes from it, and GetResult uses it to map the id the engine returns back to
 * its Request, updating that request's state and error fields. Most public methods come in pairs,
 * one plain and one with an extra out APIException parameter.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Collections.Concurrent;

namespace BrivoMex.CoreAI.OOAPI
{
    #region AbstractClasses

    /// <summary>
    /// Base for objects whose contents the engine exposes as values addressed by path strings, such
    /// as "Output.status" read in Channel. Each method forwards to the engine with this object's
    /// handle and adds nothing of its own, so what happens on a missing path, a wrong type or a
    /// null argument is decided by the engine call. Each value type has four getter shapes: plain,
    /// with an out error, with a default, and with a default plus an out error.
    /// </summary>
    public abstract class APIStructure : SessionObject
    {
        #region IntegerValuesAccessors

        /// <summary>
        /// With only a path, C# binds a call to this overload rather than the one with an optional
        /// default, because a candidate that needs no default filled in is preferred. The
        /// default-taking overload is reached only when a default is passed explicitly.
        /// </summary>
        public long GetNumValue(string valuePath)
        {
            return _API.GetNumValue(this._handle, valuePath);
        }

        /// <summary>
        /// Same engine read as the plain overload, but with an out parameter for the error; what
        /// value comes back on failure is up to the engine call.
        /// </summary>
        public long GetNumValue(string valuePath,out APIException errorStatus)
        {
            return _API.GetNumValue(this._handle, valuePath, out errorStatus);
        }

        /// <summary>
        /// The defaultValue is passed to the engine call unchanged; GetNumValue(path, 5) hands 5 to
        /// the engine together with the path.
        /// </summary>
        public long GetNumValue(string valuePath, long defaultValue = 0)
        {
            return _API.GetNumValue(this._handle, valuePath, defaultValue);
        }

        public long GetNumValue(string valuePath, long defaultValue, out APIException errorStatus)
        {
            return _API.GetNumValue(this._handle, valuePath, defaultValue, out errorStatus);
        }

        /// <summary>
        /// Writes through to the native structure behind this handle; APIStructure has no fields,
        /// so nothing is kept locally and a later getter asks the engine again.
        /// </summary>
        public void SetNumValue(string valuePath,long newValue)
        {
            _API.SetNumValue(this._handle, valuePath, newValue);
        }

        public void SetNumValue(string valuePath, long newValue, out APIException errorStatus)
        {
            _API.SetNumValue(this._handle, valuePath, newValue, out errorStatus);
        }

        #endregion IntegerValuesAccessors

        #region FloatValuesAccessors

        /// <summary>
        /// The float group mirrors the integer group: the same four getter shapes and two setters,
        /// each a one-line forward with this handle.
        /// </summary>
        public float GetFloatValue(string valuePath)
        {
            return _API.GetFloatValue(this._handle, valuePath);
        }

        public float GetFloatValue(string valuePath,out APIException errorStatus)
        {
            return _API.GetFloatValue(this._handle, valuePath, out errorStatus);
        }

        /// <summary>
        /// GetFloatValue(path) binds to the one-argument overload, not this one; pass a default
        /// such as 0.5f to reach it.
        /// </summary>
        public float GetFloatValue(string valuePath, float defaultValue = 0f)
        {
            return _API.GetFloatValue(this._handle, valuePath, defaultValue);
        }

        public float GetFloatValue(string valuePath, float defaultValue, out APIException errorStatus)
        {
            return _API.GetFloatValue(this._handle, valuePath, defaultValue, out errorStatus);
        }

        public void SetFloatValue(string valuePath, float newValue)
        {
            _API.SetFloatValue(this._handle, valuePath, newValue);
        }

        public void SetFloatValue(string valuePath, float newValue, out APIException errorStatus)
        {
            _API.SetFloatValue(this._handle, valuePath, newValue, out errorStatus);
        }

        #endregion FloatValuesAccessors

        #region BufferValuesAccessors

        /// <summary>
        /// The byte array comes straight from the engine call; this wrapper does not check its
        /// length or content.
        /// </summary>
        public byte[] GetBufferValue(string valuePath)
        {
            return _API.GetBufferValue(this._handle, valuePath);
        }

        public byte[] GetBufferValue(string valuePath,out APIException errorStatus)
        {
            return _API.GetBufferValue(this._handle, valuePath, out errorStatus);
        }

        /// <summary>
        /// The declared default here is null rather than an empty array, unlike the zero defaults
        /// of the number groups.
        /// </summary>
        public byte[] GetBufferValue(string valuePath, byte[] defaultValue = null)
        {
            return _API.GetBufferValue(this._handle, valuePath, defaultValue);
        }

        public byte[] GetBufferValue(string valuePath, byte[] defaultValue, out APIException errorStatus)
        {
            return _API.GetBufferValue(this._handle, valuePath, defaultValue, out errorStatus);
        }

        /// <summary>
        /// Sends newValue to the engine for the path; this wrapper does not check it for null or
        /// length before the call.
        /// </summary>
        public void SetBufferValue(string valuePath, byte[] newValue)
        {
            _API.SetBufferValue(this._handle, valuePath, newValue);
        }

        public void SetBufferValue(string valuePath, byte[] newValue, out APIException errorStatus)
        {
            _API.SetBufferValue(this._handle, valuePath, newValue, out errorStatus);
        }

        #endregion BufferValuesAccessors

        #region CharValuesAccessors
        /// <summary>
        /// The char group follows the same pattern; its declared default is the null character.
        /// </summary>
        public char GetCharValue(string valuePath)
        {
            return _API.GetCharValue(this._handle, valuePath);
        }

        public char GetCharValue(string valuePath, out APIException errorStatus)
        {
            return _API.GetCharValue(this._handle, valuePath, out errorStatus);
        }

        public char GetCharValue(string valuePath, char defaultValue = '\0')
        {
            return _API.GetCharValue(this._handle, valuePath, defaultValue);
        }

        public char GetCharValue(string valuePath, char defaultValue, out APIException errorStatus)
        {
            return _API.GetCharValue(this._handle, valuePath, defaultValue, out errorStatus);
        }

        public void SetCharValue(string valuePath, char newValue)
        {
            _API.SetCharValue(this._handle, valuePath, newValue);
        }

        public void SetCharValue(string valuePath, char newValue, out APIException errorStatus)
        {
            _API.SetCharValue(this._handle, valuePath, newValue, out errorStatus);
        }

        #endregion CharValuesAccessors

        #region StringValuesAccessors

        /// <summary>
        /// Typed string getters: the two-string overload below takes a default, not a format
        /// option, which is what separates it from GetStringValueFormatted.
        /// </summary>
        public string GetStringValue(string valuePath)
        {
            return _API.GetStringValue(this._handle, valuePath);
        }

        public string GetStringValue(string valuePath, out APIException errorStatus)
        {
            return _API.GetStringValue(this._handle, valuePath, out errorStatus);
        }

        /// <summary>
        /// GetStringValue(path, "x") binds here, since no other overload of this name takes two
        /// strings; "x" goes to the engine as the default.
        /// </summary>
        public string GetStringValue(string valuePath, string defaultValue = "")
        {
            return _API.GetStringValue(this._handle, valuePath, defaultValue);
        }

        public string GetStringValue(string valuePath, string defaultValue, out APIException errorStatus)
        {
            return _API.GetStringValue(this._handle, valuePath, defaultValue, out errorStatus);
        }

        public void SetStringValue(string valuePath, string newValue)
        {
            _API.SetStringValue(this._handle, valuePath, newValue);
        }

        public void SetStringValue(string valuePath, string newValue, out APIException errorStatus)
        {
            _API.SetStringValue(this._handle, valuePath, newValue, out errorStatus);
        }

        /// <summary>
        /// GetStringValueFormatted(path) binds here with an empty outputOption, because no
        /// one-argument formatted overload exists; GetStringValueFormatted(path, opt) also binds
        /// here, since it needs no default filled in.
        /// </summary>
        public string GetStringValueFormatted(string valuePath, string outputOption = "")
        {
            return _API.GetStringValueFormatted(this._handle, valuePath, outputOption);
        }

        public string GetStringValueFormatted(string valuePath, string outputOption, out APIException errorStatus)
        {
            return _API.GetStringValueFormatted(this._handle, valuePath, outputOption, out errorStatus);
        }

        /// <summary>
        /// Three strings are needed to reach this overload: path, output option and default, in
        /// that order; swapping the last two changes which text the engine takes as the option.
        /// </summary>
        public string GetStringValueFormatted(string valuePath, string outputOption,string defaultValue = "")
        {
            return _API.GetStringValueFormatted(this._handle, valuePath, outputOption, defaultValue);
        }

        public string GetStringValueFormatted(string valuePath, string outputOption, string defaultValue  , out APIException errorStatus)
        {
            return _API.GetStringValueFormatted(this._handle, valuePath, outputOption, defaultValue, out errorStatus);
        }
        #endregion StringValuesAccessors

        #region ItemValuesAccessors

        /// <summary>
        /// The count comes back as a uint, so this wrapper never returns a negative count.
        /// </summary>
        public uint GetItemCount(string valuePath)
        {
            return _API.GetItemCount(this._handle, valuePath);
        }

        public uint GetItemCount(string valuePath,out APIException errorStatus)
        {
            return _API.GetItemCount(this._handle, valuePath, out errorStatus);
        }

        public uint GetItemCount(string valuePath, uint defaultValue = 0)
        {
            return _API.GetItemCount(this._handle, valuePath, defaultValue);
        }

        public uint GetItemCount(string valuePath, uint defaultValue, out APIException errorStatus)
        {
            return _API.GetItemCount(this._handle, valuePath, defaultValue, out errorStatus);
        }
        /// <summary>
        /// The new count is a uint, so a negative count cannot be passed through this wrapper.
        /// </summary>
        public void SetItemCount(string valuePath, uint newValue)
        {
            _API.SetItemCount(this._handle, valuePath, newValue);
        }

        public void SetItemCount(string valuePath, uint newValue, out APIException errorStatus)
        {
            _API.SetItemCount(this._handle, valuePath, newValue, out errorStatus);
        }

        #endregion ItemValuesAccessors

        /// <summary>
        /// No array is returned, unlike GetBufferValue; the path and the output file name go to the
        /// engine in one call.
        /// </summary>
        public void WriteBufferToFile(string valuePath,string outputFileName)
        {
            _API.WriteBufferToFile(this._handle, valuePath, outputFileName);
        }

        public void WriteBufferToFile(string valuePath,string outputFileName, out APIException errorStatus)
        {
            _API.WriteBufferToFile(this._handle, valuePath, outputFileName, out errorStatus);
        }

        /// <summary>
        /// Forwards to the engine's GetValueAsString, a separate engine call from the typed
        /// GetStringValue, with the same four overload shapes.
        /// </summary>
        public string GetValueAsString(string valuePath)
        {
            return _API.GetValueAsString(this._handle, valuePath);
        }

        public string GetValueAsString(string valuePath, out APIException errorStatus)
        {
            return _API.GetValueAsString(this._handle, valuePath, out errorStatus);
        }

        public string GetValueAsString(string valuePath,string defaultValue = "")
        {
            return _API.GetValueAsString(this._handle, valuePath, defaultValue);
        }

        public string GetValueAsString(string valuePath,string defaultValue, out APIException errorStatus)
        {
            return _API.GetValueAsString(this._handle, valuePath, defaultValue, out errorStatus);
        }

        /// <summary>
        /// Same four shapes again, forwarded to the engine's display-string call.
        /// </summary>
        public string GetValueAsDisplayString(string valuePath)
        {
            return _API.GetValueAsDisplayString(this._handle, valuePath);
        }

        public string GetValueAsDisplayString(string valuePath, out APIException errorStatus)
        {
            return _API.GetValueAsDisplayString(this._handle, valuePath, out errorStatus);
        }

        public string GetValueAsDisplayString(string valuePath,string defaultValue = "")
        {
            return _API.GetValueAsDisplayString(this._handle, valuePath, defaultValue);
        }

        public string GetValueAsDisplayString(string valuePath,string defaultValue, out APIException errorStatus)
        {
            return _API.GetValueAsDisplayString(this._handle, valuePath, defaultValue, out errorStatus);
        }

        /// <summary>
        /// A one-argument call binds here with an empty outputOption, and so does a two-string
        /// call; to pass a default the caller must supply all three strings.
        /// </summary>
        public string GetValueAsStringFormatted(string valuePath,string outputOption = "")
        {
            return _API.GetValueAsStringFormatted(this._handle, valuePath, outputOption);
        }

        public string GetValueAsStringFormatted(string valuePath, string outputOption, out APIException errorStatus)
        {
            return _API.GetValueAsStringFormatted(this._handle, valuePath, outputOption, out errorStatus);
        }

        public string GetValueAsStringFormatted(string valuePath, string outputOption, string defaultValue = "")
        {
            return _API.GetValueAsStringFormatted(this._handle, valuePath, outputOption, defaultValue);
        }

        public string GetValueAsStringFormatted(string valuePath, string outputOption, string defaultValue, out APIException errorStatus)
        {
            return _API.GetValueAsStringFormatted(this._handle, valuePath, outputOption, defaultValue, out errorStatus);
        }

        /// <summary>
        /// Both optional parameters can be left out, so GetValueAsDisplayStringFormatted(path)
        /// binds here; a call with path, option and a length also binds here rather than to the
        /// default-taking overload below.
        /// </summary>
        public string GetValueAsDisplayStringFormatted(string valuePath, string outputOption = "", uint maxLength = StringOutput.NoMaxLength)
        {
            return _API.GetValueAsDisplayStringFormatted(this._handle, valuePath, outputOption, maxLength);
        }

        public string GetValueAsDisplayStringFormatted(string valuePath, string outputOption,uint maxLength, out APIException errorStatus)
        {
            return _API.GetValueAsDisplayStringFormatted(this._handle, valuePath, outputOption, maxLength, out errorStatus);
        }

        /// <summary>
        /// Reached only when a defaultValue string is passed after maxLength.
        /// </summary>
        public string GetValueAsDisplayStringFormatted(string valuePath, string outputOption,uint maxLength, string defaultValue = "")
        {
            return _API.GetValueAsDisplayStringFormatted(this._handle, valuePath, outputOption, maxLength, defaultValue);
        }

        public string GetValueAsDisplayStringFormatted(string valuePath, string outputOption, uint maxLength, string defaultValue, out APIException errorStatus)
        {
            return _API.GetValueAsDisplayStringFormatted(this._handle, valuePath, outputOption, maxLength, defaultValue, out errorStatus);
        }

        /// <summary>
        /// Writes what the engine holds under apiPath for this handle to outputFileName; an empty
        /// apiPath is passed as is and its meaning is left to the engine.
        /// </summary>
        public void DumpAPI(string outputFileName, string apiPath = "")
        {
            _API.DumpAPI(this._handle, outputFileName, apiPath);
        }
        public void DumpAPI(string outputFileName, string apiPath,out APIException errorStatus)
        {
            _API.DumpAPI(this._handle, outputFileName, apiPath, out errorStatus);
        }

    }

    #endregion AbstractClasses

    #region ClassChannel

    /// <summary>
    /// Wraps a native channel handle and tracks the Request objects opened through it, so the ids
    /// the engine reports can be matched back to wrapper objects. Results are fetched in two ways:
    /// GetResult without a request returns whichever request the engine hands back, and GetResult
    /// with a request is allowed only in SpecificTimeout mode.
    /// </summary>
    public class Channel : SessionObject
    {
        /// <summary>
        /// Keyed by the native request handle. OpenRequest fills it, Request.Close removes one
        /// entry, and Close() empties it. As a ConcurrentDictionary, lookups in GetResult and
        /// removals in Request.Close need no lock here; it is internal so Request can remove
        /// itself.
        /// </summary>
        internal ConcurrentDictionary<ulong,Request> requests;

        /// <summary>
        /// Stores the engine and an already open native handle and starts with an empty request
        /// table; it opens nothing itself. Session.OpenChannel is the shown caller.
        /// </summary>
        public Channel(Engine engine, ulong handle)
        {
            _API = engine;
            _handle = handle;
            requests = new ConcurrentDictionary<ulong, Request>();
        }
        #region CloseObject
        /// <summary>
        /// The native channel is closed first and the request table is then emptied. A request
        /// opened on it can still be closed or aborted afterwards.
        /// </summary>
        public override void Close()
        {
            _API.CloseChannel(_handle);
            // Clearing drops the wrappers from the table without closing them; when a caller later
            // closes such a Request, its TryRemove finds nothing and does nothing.
            this.requests.Clear();
        }

        public override void Close(out APIException errorStatus)
        {

            _API.CloseChannel(_handle, out errorStatus);

        }
        #endregion CloseObject

        #region SetResultMode
        /// <summary>
        /// The enum is cast to long for the engine and cast back in GetResultMode; the mode read
        /// back decides whether GetResult(Request, ...) may be used.
        /// </summary>
        public void SetResultMode(ResultMode resultMode = ResultMode.AnyTimeout )
        {
            _API.SetResultMode(_handle, (long)resultMode);
        }

        public void SetResultMode(ResultMode resultMode , out APIException errorStatus)
        {
            _API.SetResultMode(_handle, (long)resultMode, out errorStatus);
        }

        /// <summary>
        /// Asks the engine on every call; the channel keeps no cached mode, so GetResult(Request)
        /// makes this native call each time.
        /// </summary>
        public ResultMode GetResultMode()
        {
            return (ResultMode) _API.GetResultMode(_handle);
        }
        public ResultMode GetResultMode(out APIException errorStatus)
        {
            return (ResultMode)_API.GetResultMode(_handle, out errorStatus);
        }
        #endregion SetResultMode
         
        #region SetMaxProcessTime
        /// <summary>
        /// Sets the channel's process-time limit; OpenRequest takes its own per-request limits, and
        /// both default to Timeout.Default.
        /// </summary>
        public void SetMaxProcessTime(long maxProcessTime = Timeout.Default)
        {
            _API.SetMaxProcessTime(_handle, maxProcessTime);
        }
        public void SetMaxProcessTime(long maxProcessTime, out APIException errorStatus)
        {
            _API.SetMaxProcessTime(_handle, maxProcessTime, out errorStatus);
        }
        public long GetMaxProcessTime()
        {
            return _API.GetMaxProcessTime(_handle);
        }

        public long GetMaxProcessTime(out APIException errorStatus)
        {
            return _API.GetMaxProcessTime(_handle, out errorStatus);
        }
        #endregion SetMaxProcessTime

        #region SetMaxResponseTime
        /// <summary>
        /// The response-time limit is set and read the same way as the process-time limit.
        /// </summary>
        public void SetMaxResponseTime(long maxResponseTime = Timeout.Default)
        {
            _API.SetMaxResponseTime(_handle, maxResponseTime);
        }
        public void SetMaxResponseTime(long maxResponseTime, out APIException errorStatus)
        {
            _API.SetMaxResponseTime(_handle, maxResponseTime, out errorStatus);
        }
        public long GetMaxResponseTime()
        {
            return _API.GetMaxResponseTime(_handle);
        }

        public long GetMaxResponseTime(out APIException errorStatus)
        {
            return _API.GetMaxResponseTime(_handle, out errorStatus);
        }
        #endregion SetMaxResponseTime

        #region OpenRequest
        /// <summary>
        /// The document goes to the engine by native id only, so the request keeps no reference to
        /// the Document wrapper. The new Request is stored under the handle the engine returned;
        /// the indexer overwrites any entry already under that id instead of failing. A null doc
        /// raises NullReferenceException before any native call.
        /// </summary>
        public Request OpenRequest(Document doc ,
                                   long maxProcessTime = Timeout.Default,long maxResponseTime = Timeout.Default)
        {
            ulong requestID = _API.OpenRequest(_handle, doc.GetID(), maxProcessTime, maxResponseTime);
            Request request = new Request(_API, requestID, this);
            requests[requestID] = request;
            return request;
        }

        /// <summary>
        /// Catches only APIException, then returns null with errorStatus set; other exceptions,
        /// such as the one a null doc causes, still propagate.
        /// </summary>
        public Request OpenRequest(Document doc,
                                    long maxProcessTime, long maxResponseTime,
                                    out APIException errorStatus)
        {
            errorStatus = null;
            Request request = null;
            try
            {
                request = OpenRequest(doc, maxProcessTime, maxResponseTime);
            }
            catch (APIException e) { errorStatus = e; }
            return request;
        }
        #endregion OpenRequest

        #region GetResult
        /// <summary>
        /// Passes 0 as the request id, where the specific overload passes the request's handle, and
        /// takes back the id of the request the engine returns. If that id is in the table, the
        /// request's state and error fields are updated and the corrected state is returned.
        /// Otherwise null comes back and requestState is the raw native state cast to the enum,
        /// with no flags removed.
        /// </summary>
        public Request GetResult(long maxWaitTime, out RequestState requestState)
        {
            long state = 0;
            // maxWaitTime goes to the engine unchanged; how long this call blocks is decided
            // there.
            ulong reqID = _API.GetResult(_handle,out state, maxWaitTime, 0);
            requestState = (RequestState)state;
            Request request;
            // An id not in the table, such as one whose Request was removed by Request.Close,
            // yields null rather than a new wrapper.
            if (requests.TryGetValue(reqID, out request))
            {
                requestState = UpdateErrorAndState(request, state);
                return request;
            }
            return null;
        }

        /// <summary>
        /// If the engine call throws before the state is read, requestState stays NoRequest. If the
        /// throw comes later, from the value reads inside UpdateErrorAndState, requestState already
        /// holds the raw cast state.
        /// </summary>
        public Request GetResult(long maxWaitTime, out RequestState requestState, out APIException errorStatus)
        {
            Request request = null;
            requestState = RequestState.NoRequest;
            errorStatus = null;
            try
            {
                request = GetResult(maxWaitTime, out requestState);
            }catch(APIException e) { errorStatus = e; }
            return request;
        }

        /// <summary>
        /// Guards with a live GetResultMode call and throws APIException unless the mode is
        /// SpecificTimeout. The id the engine returns is discarded; only the out state is used, and
        /// it is applied to the given request whether or not that request is in this channel's
        /// table.
        /// </summary>
        public RequestState GetResult(Request request, long maxWaitTime = WaitTime.GetSpecificResultDefault)
        {
            if (GetResultMode() != ResultMode.SpecificTimeout)
            {
                throw new APIException("This GetResult() method is only available if the channel mode is set to SpecificTimeout");
            }
            long state = 0;
            _API.GetResult(_handle, out state, maxWaitTime, request.GetID());
            return UpdateErrorAndState(request, state);
        }

        public RequestState GetResult(Request request, long maxWaitTime, out APIException errorStatus)
        {
            errorStatus = null;
            try
            {
                // UpdateErrorAndState has already stored this state on the request; the assignment
                // writes the same value again.
                request.state = GetResult(request, maxWaitTime);
                return request.state;
            }
            catch (APIException e)
            {
                errorStatus = e;
                // On any APIException, including the wrong-mode one, the request is marked
                // ProcessedWithError, but errorContext and errorCode keep their old values; the
                // message is only in errorStatus.
                request.state = RequestState.ProcessedWithError;
            }
            return request.state;
        }
        #endregion GetResult

        #region SearchOldRequest

        /// <summary>
        /// Returns a raw native request id; this method neither wraps it in a Request nor adds it
        /// to the table.
        /// </summary>
        public ulong SearchOldRequest(long minRequestAgeMS = 0, 
                                      long searchedStates = RequestStates.Any)
        {
            return _API.SearchOldRequest(_handle, minRequestAgeMS, searchedStates);
        }

        public ulong SearchOldRequest(long minRequestAgeMS, long searchedStates, 
                                                                   out APIException errorStatus)
        {
            return _API.SearchOldRequest(_handle, minRequestAgeMS, searchedStates, out errorStatus);
        }
        #endregion SearchOldRequest

        #region SetBackgroundThreadConfig

        /// <summary>
        /// The options value is passed to the engine unchanged; the default is
        /// ThreadOption.CheckTimeoutInGetResult.
        /// </summary>
        public void SetBackgroundThreadConfig(long backgroundThreadOptions = ThreadOption.CheckTimeoutInGetResult)
        {
            _API.SetBackgroundThreadConfig(_handle, backgroundThreadOptions);
        }

        public void SetBackgroundThreadConfig(long backgroundThreadOptions, out APIException errorStatus)
        {
            _API.SetBackgroundThreadConfig(_handle, backgroundThreadOptions, out errorStatus);
        }

        public long GetBackgroundThreadConfig()
        {
            return _API.GetBackgroundThreadConfig(_handle);
        }

        public long GetBackgroundThreadConfig(out APIException errorStatus)
        {
            return _API.GetBackgroundThreadConfig(_handle, out errorStatus);
        }

        #endregion SetBackgroundThreadConfig

        #region UploadPersistentData

        /// <summary>
        /// The argument order differs from the other channel calls: the document table id comes
        /// first and this channel's handle second.
        /// </summary>
        public void UploadPersistentData(DocumentTable docTable)
        {
            _API.UploadDocumentTablePersistentData(docTable.GetID(), _handle);
        }

        public void UploadPersistentData(DocumentTable docTable, out APIException errorStatus)
        {
            _API.UploadDocumentTablePersistentData(docTable.GetID(), _handle, out errorStatus);
        }
        #endregion UploadPersistentData

        #region FreeAllPersistents

        /// <summary>
        /// Forwards to the engine's FreeAllPersistents with this channel's handle; no managed state
        /// changes here.
        /// </summary>
        public void FreeAllPersistents()
        {
            _API.FreeAllPersistents(_handle);
        }

        public void FreeAllPersistents(out APIException errorStatus)
        {
            _API.FreeAllPersistents(_handle, out errorStatus);
        }

        #endregion FreeAllPersistents

        //Update the state of a request
        //Set the error context and code if the request was set on failure
        protected RequestState UpdateErrorAndState(Request request,long reqState)
        {
            // Example: a native state with both the engine-error flag and the process-timeout flag
            // first takes statusContext and status from the request. CorrectState then drops the
            // error flag, and the timeout branch overwrites the context with "Process timeout" and
            // the code with -1, so the timeout text wins.
            RequestState state = (RequestState)reqState;
            
            
            // The test needs every bit of RequestFlag.EngineError set in the native state. The two
            // reads call back into the engine through this request's handle; if either throws, the
            // request's state field is left unchanged.
            if ((reqState & RequestFlag.EngineError) == RequestFlag.EngineError)
            {
                request.errorContext = request.GetStringValue("Output.statusContext");
                request.errorCode = request.GetNumValue("Output.status");
                // CorrectState removes the error flag only when a timeout flag is also present;
                // otherwise it returns the same value, so the error flag stays in the stored
                // state.
                state = Request.CorrectState(reqState); //remove native error flags
            }
             
            // Process timeout is checked first, so when both timeout flags are set the context
            // reads "Process timeout". These branches run whether or not the error flag was set,
            // and replace any engine context read above.
            if (state.HasFlag(RequestState.TimeoutProcessTime))
            {
                request.errorContext = "Process timeout";
                request.errorCode = -1;
            }
            else if (state.HasFlag(RequestState.TimeoutResponseTime))
            {
                request.errorContext = "Response timeout";
                request.errorCode = -1;
            }
            request.state = state;
            return state;

        }
    }
    #endregion ClassChannel

    #region ClassChannelParameters

    /// <summary>
    /// Path-addressed parameter structure created by Session.CreateChannelParams; its handle is
    /// passed to Session.OpenChannel, which sends 0 when no parameters are given.
    /// </summary>
    public class ChannelParameters : APIStructure
    {

        public ChannelParameters(Engine engine, ulong handle)
        {
            _API = engine;
            _handle = handle;
        }

        #region CloseObject
        public override void Close()
        {
            _API.CloseChannelParam(_handle);
        }

        public override void Close(out APIException errorStatus)
        {
            _API.CloseChannelParam(_handle, out errorStatus);
        }

        #endregion CloseObject

    }
    #endregion ClassChannelParameters

    #region ClassDocument

    /// <summary>
    /// Document handle with the value accessors of APIStructure plus page operations.
    /// Channel.OpenRequest sends its id to the engine, and DocumentTable hands out new Document
    /// wrappers for named or default documents.
    /// </summary>
    public class Document : APIStructure
    {
        public Document(Engine engine, ulong handle)
        {
            _API = engine;
            _handle = handle;
        }

        #region CloseObject
        public override void Close()
        {
            _API.CloseDocument(_handle);
        }

        public override void Close(out APIException errorStatus)
        {
            _API.CloseDocument(_handle, out errorStatus);
        }
        #endregion CloseObject

        #region PageMethods

        /// <summary>
        /// Defaults: the type is taken from the file extension, the image is written to the first
        /// page, and the first image in the file is used. Other targets come from PageIndex, such
        /// as Last for the final page.
        /// </summary>
        public void SetPageIFromFile(string imageFileName, string imageType = ImageType.FromExtension, long targetPageIndex = PageIndex.First, long imageIndex = ImageIndex.First)
        {
            _API.SetPageIFromFile(this._handle, imageFileName, imageType, targetPageIndex, imageIndex);
        }

        public void SetPageIFromFile(string imageFileName, string imageType , long targetPageIndex , long imageIndex , out APIException errorStatus )
        {
            _API.SetPageIFromFile(this._handle, imageFileName, imageType, targetPageIndex, imageIndex , out errorStatus);
        }

        /// <summary>
        /// A buffer has no file name, so the default type here is FromContent rather than
        /// FromExtension.
        /// </summary>
        public void SetPageIFromBuffer(Byte[] buffer , string imageType = ImageType.FromContent, long targetPageIndex = PageIndex.First )
        {
            _API.SetPageIFromBuffer(this._handle, buffer, imageType, targetPageIndex);
        }
        public void SetPageIFromBuffer(Byte[] buffer, string imageType, long targetPageIndex, out APIException errorStatus)
        {
            _API.SetPageIFromBuffer(this._handle, buffer, imageType, targetPageIndex , out errorStatus);
        }

        /// <summary>
        /// Imports a range of images from one file, from ImageIndex.First (0) to ImageIndex.Max
        /// (1000) by default.
        /// </summary>
        public void SetPagesFromFile(string imageFileName, string imageType = ImageType.FromExtension, long imageStartIndex = ImageIndex.First, long imageEndIndex = ImageIndex.Max )
        {
            _API.SetPagesFromFile(this._handle, imageFileName, imageType, imageStartIndex, imageEndIndex);
        }

        public void SetPagesFromFile(string imageFileName, string imageType, long imageStartIndex, long imageEndIndex, out APIException errorStatus)
        {
            _API.SetPagesFromFile(this._handle, imageFileName, imageType, imageStartIndex, imageEndIndex , out errorStatus);
        }

        /// <summary>
        /// The source goes to the engine by native id. The PagesSet and Document overloads differ
        /// only in the wrapper type and call the same engine method, so either kind of source can
        /// be used here.
        /// </summary>
        public void SetPagesFrom(PagesSet pagesSet)
        {
            _API.SetPagesFrom(this._handle, pagesSet.GetID());
        }
        public void SetPagesFrom(PagesSet pagesSet, out APIException errorStatus)
        {
            _API.SetPagesFrom(this._handle, pagesSet.GetID(), out errorStatus);
        }
        public void SetPagesFrom(Document document)
        {
            _API.SetPagesFrom(this._handle, document.GetID());
        }
        public void SetPagesFrom(Document document, out APIException errorStatus)
        {
            _API.SetPagesFrom(this._handle, document.GetID(), out errorStatus);
        }
        /// <summary>
        /// SetPageIFrom places the source at one target page index, by default the first page.
        /// </summary>
        public void SetPageIFrom(PagesSet pagesSet, long targetPageIndex = PageIndex.First)
        {
            _API.SetPageIFrom(this._handle, pagesSet.GetID(), targetPageIndex);
        }

        public void SetPageIFrom(PagesSet pagesSet, long targetPageIndex, out APIException errorStatus)
        {
            _API.SetPageIFrom(this._handle, pagesSet.GetID(), targetPageIndex, out errorStatus);
        }
        
        public void SetPageIFrom(Document document, long targetPageIndex = PageIndex.First)
        {
            _API.SetPageIFrom(this._handle, document.GetID(), targetPageIndex);
        }

        public void SetPageIFrom(Document document, long targetPageIndex, out APIException errorStatus)
        {
            _API.SetPageIFrom(this._handle, document.GetID(), targetPageIndex, out errorStatus);
        }

        /// <summary>
        /// AddPageFrom and AddPagesFrom take either a PagesSet or a Document by id with no index;
        /// both source types reach the same engine method.
        /// </summary>
        public void AddPageFrom(PagesSet pagesSet)
        {
            _API.AddPageFrom(this._handle, pagesSet.GetID());
        }

        public void AddPageFrom(PagesSet pagesSet, out APIException errorStatus)
        {
            _API.AddPageFrom(this._handle, pagesSet.GetID(), out errorStatus);
        }
        public void AddPageFrom(Document document)
        {
            _API.AddPageFrom(this._handle, document.GetID());
        }
        public void AddPageFrom(Document document, out APIException errorStatus)
        {
            _API.AddPageFrom(this._handle, document.GetID(), out errorStatus);
        }
        public void AddPagesFrom(PagesSet pagesSet)
        {
            _API.AddPagesFrom(this._handle, pagesSet.GetID());
        }
        public void AddPagesFrom(PagesSet pagesSet, out APIException errorStatus)
        {
            _API.AddPagesFrom(this._handle, pagesSet.GetID(), out errorStatus);
        }
        public void AddPagesFrom(Document document)
        {
            _API.AddPagesFrom(this._handle, document.GetID());
        }
        public void AddPagesFrom(Document document, out APIException errorStatus)
        {
            _API.AddPagesFrom(this._handle, document.GetID(), out errorStatus);
        }

        /// <summary>
        /// The page count is read and written as a uint; PagesSet offers the same two calls on its
        /// own handle.
        /// </summary>
        public uint GetPageCount()
        {
            return _API.GetPageCount(this._handle);
        }

        public uint GetPageCount(out APIException errorStatus)
        {
            return _API.GetPageCount(this._handle,out errorStatus);
        }

        /// <summary>
        /// Sets the count directly on the native document; what happens to existing pages is
        /// decided by the engine.
        /// </summary>
        public void SetPageCount(uint pageCount)
        {
            _API.SetPageCount(this._handle, pageCount);
        }

        public void SetPageCount(uint pageCount, out APIException errorStatus)
        {
            _API.SetPageCount(this._handle, pageCount, out errorStatus);
        }
        
                #endregion PageMethods
    }
    #endregion ClassDocument

    #region ClassDocumentTable

    /// <summary>
    /// Handle for a table opened by Session.OpenDocumentTable; it hands out Document wrappers and
    /// is passed by id to Channel.UploadPersistentData.
    /// </summary>
    public class DocumentTable : SessionObject
    {
        public DocumentTable(Engine engine, ulong handle)
        {
            _API = engine;
            _handle = handle;
        }

        #region CloseObject
        public override void Close()
        {
            _API.CloseDocumentTable(_handle);
        }

        public override void Close(out APIException errorStatus)
        {
            _API.CloseDocumentTable(_handle, out errorStatus);
        }

        #endregion CloseObject

        /// <summary>
        /// Each call builds a fresh Document wrapper around the handle the engine returns, so two
        /// calls give two distinct objects, and closing either one calls CloseDocument on its
        /// handle.
        /// </summary>
        public Document GetDefaultDocument()
        {
            return new Document(this._API, _API.GetDefaultDocument(this._handle));
        }
        /// <summary>
        /// The Document is built even when errorStatus is set, around whatever handle the engine
        /// call returned.
        /// </summary>
        public Document GetDefaultDocument(out APIException errorStatus)
        {
            return new Document(this._API, _API.GetDefaultDocument(this._handle, out errorStatus));
        }
        /// <summary>
        /// The name is passed to the engine as is; the result is always a new wrapper object.
        /// </summary>
        public Document GetDocumentByName(string documentName)
        {
            return new Document(this._API, _API.GetDocumentByName(this._handle, documentName));
        }
        public Document GetDocumentByName(string documentName, out APIException errorStatus)
        {
             return new Document(_API, _API.GetDocumentByName(this._handle,documentName, out errorStatus));
        }
    }
    #endregion ClassDocumentTable
    #region ClassPagesSet

    /// <summary>
    /// Handle for images loaded by Session.PageFromBuffer, PageFromFile or PagesFromFile. It serves
    /// as a source for the Document page methods by id and offers only page count and close.
    /// </summary>
    public class PagesSet : SessionObject
    {
        public PagesSet(Engine engine, ulong handle)
        {
            _API = engine;
            _handle = handle;
        }

        #region CloseObject
        public override void Close()
        {
            _API.ClosePages(_handle);
        }

        public override void Close(out APIException errorStatus)
        {
            _API.ClosePages(_handle, out errorStatus);
        }

        #endregion CloseObject

        #region PageMethods
        public uint GetPageCount()
        {
            return _API.GetPageCount(this._handle);
        }

        public uint GetPageCount(out APIException errorStatus)
        {
            return _API.GetPageCount(this._handle, out errorStatus);
        }

        public void SetPageCount( uint pageCount)
        {
            _API.SetPageCount(this._handle, pageCount);
        }

        public void SetPageCount(uint pageCount, out APIException errorStatus)
        {
            _API.SetPageCount(this._handle, pageCount, out errorStatus);
        }
        #endregion PageMethods

    }
    #endregion ClassPagesSet

    #region ClassRequest

    /// <summary>
    /// Wrapper for one native request, created by Channel.OpenRequest and registered in that
    /// channel's table. Its public state, errorContext and errorCode fields are written by
    /// Channel.UpdateErrorAndState, by GetState and by the error path of Channel.GetResult, and
    /// callers read them directly.
    /// </summary>
    public class Request : APIStructure
    {
        /// <summary>
        /// The owning channel, needed to remove this request from its table on close and to route
        /// GetResult and GetState through the channel.
        /// </summary>
        private Channel _channel;
        /// <summary>
        /// Caller-owned tag; it is never sent to the engine.
        /// </summary>
        private Object _customObject;
        /// <summary>
        /// Starts as Processing and changes only when a result or state call runs, so it can lag
        /// behind the engine between such calls.
        /// </summary>
        public RequestState state;
        public String errorContext;
        /// <summary>
        /// Starts at 0; set to -1 for timeouts or to the engine's Output.status value after an
        /// engine error.
        /// </summary>
        public Int64 errorCode;

        public Request(Engine engine, ulong handle, Channel channel)
        {
            _API = engine;
            _handle = handle;
            _channel = channel;
            _customObject = null;
            state = RequestState.Processing;
            errorContext ="";
            errorCode = 0;
        }



        /// <summary>
        /// Abort is the same as Close: the native request is closed and its entry removed from the
        /// channel table.
        /// </summary>
        public void Abort()
        {
            this.Close();
        }
        public void Abort(out APIException errorStatus)
        {
            this.Close(out errorStatus);
        }

        /// <summary>
        /// The table entry is removed only after CloseRequest returns; if that call throws, the
        /// entry stays in place.
        /// </summary>
        public override void Close()
        {
            _API.CloseRequest(_handle);
            Request request;
            _channel.requests.TryRemove(this._handle,out request);
        }
        /// <summary>
        /// Wraps Close so an APIException lands in errorStatus; other exception types still
        /// propagate.
        /// </summary>
        public override void Close(out APIException errorStatus)
        {
            errorStatus = null;
            try { this.Close(); } 
            catch (APIException e) { errorStatus = e; }
        }

        public void SetCustomObject(Object customObject)
        {
            _customObject = customObject;
        }

        public Object GetCustomObject()
        {
            return _customObject;
        }

        /// <summary>
        /// Reads the state and four timing values from the engine, keyed by channel id and request
        /// handle, and stores the corrected state in the field. Unlike Channel.GetResult, it does
        /// not fill errorContext or errorCode.
        /// </summary>
        public RequestState GetState(out Int64 requestCreatedAt,
                                     out Int64 requestStartedProcessingAt,
                                     out Int64 requestStoppedProcessingAt,
                                     out Int64 resultReturnedAt)
        {
            state = CorrectState(_API.GetRequestState(this._channel.GetID(), this._handle,
                                     out requestCreatedAt,
                                     out requestStartedProcessingAt,
                                     out requestStoppedProcessingAt,
                                     out resultReturnedAt
                ));
            return state;
        }

        public RequestState GetState(out Int64 requestCreatedAt,
                                     out Int64 requestStartedProcessingAt,
                                     out Int64 requestStoppedProcessingAt,
                                     out Int64 resultReturnedAt,
                                     out APIException errorStatus)
        {
            state = CorrectState(_API.GetRequestState(this._channel.GetID(), this._handle,
                                     out requestCreatedAt,
                                     out requestStartedProcessingAt,
                                     out requestStoppedProcessingAt,
                                     out resultReturnedAt,
                                     out errorStatus));
            return state;
        }
        /// <summary>
        /// Forwards to Channel.GetResult(Request, ...), so it throws APIException unless the
        /// channel's mode is SpecificTimeout.
        /// </summary>
        public RequestState GetResult(Int64 maxWaitTime = WaitTime.GetSpecificResultDefault)
        {
            return _channel.GetResult(this, maxWaitTime);
        }

        /// <summary>
        /// The error overload marks the request ProcessedWithError when that call fails.
        /// </summary>
        public RequestState GetResult(Int64 maxWaitTime, out APIException errorStatus)
        {
            return _channel.GetResult(this, maxWaitTime, out errorStatus);
        }

        //Clears the native error flag from a state that has timed out
        public static RequestState CorrectState(Int64 reqState)
        {
            // Static so UpdateErrorAndState can reuse it. Example: a state carrying the
            // engine-error flag and TimeoutResponseTime comes back with only the error flag
            // removed; a state carrying the error flag but no timeout flag comes back unchanged.
            RequestState state = (RequestState)reqState;
            if (state.HasFlag(RequestState.TimeoutProcessTime) ||
                state.HasFlag(RequestState.TimeoutResponseTime))
            {
                // ~RequestFlag.EngineError clears only bit 0 across the full 64-bit width. Every
                // other flag in the native state is kept.
                state = (RequestState)(reqState & ~RequestFlag.EngineError);
            }
            return state;
        }
    }
    #endregion ClassRequest

    #region ClassSession

    /// <summary>
    /// Entry point that owns the Engine: the constructor initialises it, and every object the
    /// session creates is handed that same engine. _isClosed records whether the engine is
    /// initialised and not yet closed.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Starts true and turns false only after Init succeeds, so a failed initialisation still
        /// reads as closed.
        /// </summary>
        private bool _isClosed = true;

        /// <summary>
        /// Internal with a private setter: set once by a constructor and shared with every object
        /// the session creates.
        /// </summary>
        internal Engine _engine { get; private set; }

        public Session(string paramDir, string  engineLibPath = "", string enginePath="")
        {
            // The catch rethrows with throw;, keeping the original stack trace and changing
            // nothing, so a failing Init simply makes the constructor throw.
            try
            {
                _engine = new Engine();
                _engine.Init(paramDir, engineLibPath, enginePath);
                _isClosed = false;
            }
            catch (System.Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Exceptions other than the failures Init reports through errorStatus still escape the
        /// constructor, as in the plain overload.
        /// </summary>
        public Session(string paramDir, string engineLibPath, string enginePath, out APIException errorStatus)
        {
            try
            {
                _engine = new Engine();
                // Init failures reported through errorStatus do not throw, so _isClosed stays
                // true when initialisation failed.
                _engine.Init(paramDir, engineLibPath, enginePath, out errorStatus);
                _isClosed = errorStatus != null;
            }
            catch (System.Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// If _engine.Close throws, _isClosed is not set and stays false.
        /// </summary>
        public void Close()
        {
            _engine.Close();
            _isClosed = true;

        }

        /// <summary>
        /// _isClosed becomes true even when errorStatus reports a failure from the engine close.
        /// </summary>
        public void Close(out APIException errorStatus)
        {
            _engine.Close(out errorStatus);
            _isClosed = true;
        }

        /// <summary>
        /// The version text comes from the engine; API.VersionString is a separate constant kept in
        /// this wrapper.
        /// </summary>
        public String GetEngineVersionString()
        {
            return _engine.GetEngineVersionString();
        }
        public String GetEngineVersionString(out APIException errorStatus)
        {
            return _engine.GetEngineVersionString(out errorStatus);
        }

        public String GetAPIVersionString()
        {
            return _engine.GetAPIVersionString();
        }
        public String GetAPIVersionString(out APIException errorStatus)
        {
            return _engine.GetAPIVersionString(out errorStatus);
        }

        /// <summary>
        /// Passes the password string to the engine unchanged; the wrapper neither stores nor
        /// checks it.
        /// </summary>
        public void Identify(string password)
        {
            _engine.Identify(password);
        }
        public void Identify(string password, out APIException errorStatus)
        {
            _engine.Identify(password, out errorStatus);
        }

        /// <summary>
        /// Creates a native parameter structure and wraps it; the session keeps no reference, so
        /// closing it is up to the caller.
        /// </summary>
        public ChannelParameters CreateChannelParams()
        {
            return new ChannelParameters(this._engine, this._engine.CreateChannelParam());
        }
        /// <summary>
        /// The wrapper is built even when errorStatus is set, around whatever handle the engine
        /// call returned.
        /// </summary>
        public ChannelParameters CreateChannelParams(out APIException errorStatus)
        {
            return new ChannelParameters(this._engine, this._engine.CreateChannelParam(out errorStatus));
        }

        /// <summary>
        /// A null channelParams is sent as handle 0. The timeout, result mode and both time limits
        /// go to the engine in one call, with the mode cast to Int64. The session keeps no list of
        /// channels, and Session.Close only closes the engine.
        /// </summary>
        public Channel OpenChannel(ChannelParameters channelParams = null,
                                 Int64 timeout = 0,
                                 ResultMode resultMode = ResultMode.AnyTimeout,
                                 Int64 maxProcessTime = Timeout.Default, Int64 maxResponseTime = Timeout.Default)
        {
            ulong param = channelParams != null ? channelParams.GetID() : 0;
            return new Channel(this._engine,
                               this._engine.OpenChannelMode(param, timeout,
                                                       (Int64)resultMode,
                                                       maxProcessTime, maxResponseTime));
        }
        /// <summary>
        /// Same mapping as above; the Channel is returned even when errorStatus is set, around
        /// whatever handle came back.
        /// </summary>
        public Channel OpenChannel(ChannelParameters channelParams , 
                                 Int64 timeout, 
                                 ResultMode resultMode ,
                                 Int64 maxProcessTime , Int64 maxResponseTime, 
                                 out APIException errorStatus)
        {
            ulong param = channelParams != null ? channelParams.GetID() : 0;
            return new Channel(this._engine,
                               this._engine.OpenChannelMode(param, timeout,
                                                       (Int64)resultMode,
                                                       maxProcessTime, maxResponseTime,
                                                       out errorStatus));
        }

        /// <summary>
        /// Opens the table through the engine by file name and wraps the returned handle.
        /// </summary>
        public DocumentTable OpenDocumentTable(String fileName)
        {
            return new DocumentTable(this._engine, this._engine.OpenDocumentTable(fileName));
        }

        public DocumentTable OpenDocumentTable(String fileName, out APIException errorStatus)
        {
            return new DocumentTable(this._engine, this._engine.OpenDocumentTable(fileName, out errorStatus));
        }

        /// <summary>
        /// Creates a standalone PagesSet from bytes, by default typed from content; it can then
        /// feed Document.SetPagesFrom, SetPageIFrom or the AddPage methods.
        /// </summary>
        public PagesSet PageFromBuffer(Byte[] buffer, string imageType = ImageType.FromContent )
        {
            return new PagesSet(this._engine, this._engine.PageFromBuffer(buffer,imageType));
        }

        public PagesSet PageFromBuffer(Byte[] buffer, string imageType,  out APIException errorStatus)
        {
            return new PagesSet(this._engine, this._engine.PageFromBuffer(buffer, imageType, out errorStatus));
        }

        /// <summary>
        /// Loads one image from a file, by default the first one, typed by extension.
        /// </summary>
        public PagesSet PageFromFile(string imageFileName, string imageType = ImageType.FromExtension, Int64 imageIndex = ImageIndex.First)
        {
            return new PagesSet(this._engine, this._engine.PageFromFile(imageFileName, imageType, imageIndex));
        }

        public PagesSet PageFromFile(string imageFileName, string imageType , Int64 imageIndex , out APIException errorStatus )
        {
            return new PagesSet(this._engine, this._engine.PageFromFile(imageFileName, imageType, imageIndex, out errorStatus));
        }

        /// <summary>
        /// Loads a range of images into one PagesSet, by default indices 0 through 1000.
        /// </summary>
        public PagesSet PagesFromFile(string imageFileName, string imageType = ImageType.FromExtension, Int64 imageStartIndex = ImageIndex.First, Int64 imageEndIndex = ImageIndex.Max)
        {
            return new PagesSet(this._engine, this._engine.PagesFromFile(imageFileName, imageType, imageStartIndex, imageEndIndex));
        }
        /// <summary>
        /// Reports the flag kept by the constructors and Close; it does not ask the engine.
        /// </summary>
        public bool IsClosed()
        {
            return _isClosed;
        }
        public PagesSet PagesFromFile(string imageFileName, string imageType , Int64 imageStartIndex , Int64 imageEndIndex , out APIException errorStatus)
        {
            return new PagesSet(this._engine, this._engine.PagesFromFile(imageFileName, imageType, imageStartIndex, imageEndIndex, out errorStatus));
        }

        /// <summary>
        /// The search directory setting lives in the engine; the getter and setter forward it
        /// unchanged.
        /// </summary>
        public string GetRelativeImageSearchDir()
        {
            return _engine.GetRelativeImageSearchDir();
        }
        public string GetRelativeImageSearchDir(out APIException errorStatus)
        {
            return _engine.GetRelativeImageSearchDir(out errorStatus);
        }

        public void SetRelativeImageSearchDir(string relativeImageSearchDir)
        {
            _engine.SetRelativeImageSearchDir(relativeImageSearchDir);
        }
        public void SetRelativeImageSearchDir(string relativeImageSearchDir, out APIException errorStatus)
        {
            _engine.SetRelativeImageSearchDir(relativeImageSearchDir, out errorStatus);
        }

        //Returns the error message for a specified error code.
        public String GetErrorMessage(long errorCode)
        {
            // Looks the text up through the engine, for example for the Output.status value that
            // UpdateErrorAndState stores in Request.errorCode.
            return _engine.GetErrorMessage(errorCode);
        }
        public String GetErrorMessage(long errorCode, out APIException errorStatus)
        {
            return _engine.GetErrorMessage(errorCode, out errorStatus);
        }

        /// <summary>
        /// Maps the flag to the strings "Yes" and "No", the form the engine call takes.
        /// </summary>
        public void EventLog(bool enableLog)
        {
            if (enableLog)
            {
                this._engine.EventLog("Yes");
            }
            else
                _engine.EventLog("No");

        }
        /// <summary>
        /// Same mapping, with errorStatus handed to the engine call.
        /// </summary>
        public void EventLog(bool enableLog, out APIException errorStatus)
        {
            if (enableLog)
            {
                this._engine.EventLog("Yes", out errorStatus);
            }
            else
                _engine.EventLog("No", out errorStatus);

        }
    }
    #endregion ClassSession

    #region ClassSessionObject

    //Abstract base class for the objects opened within a session
    public abstract class SessionObject
    {
        /// <summary>
        /// Set by each derived constructor, so that all objects opened from one session talk to the
        /// same engine instance.
        /// </summary>
        protected Engine _API;
        /// <summary>
        /// Native handle for this object; GetID exposes it so other wrappers can pass it to engine
        /// calls, as OpenRequest does with a document.
        /// </summary>
        protected UInt64 _handle;

        /// <summary>
        /// Each subclass maps Close to its own engine close call; Channel and Request also update
        /// the channel's request table.
        /// </summary>
        public abstract void Close();

        public abstract void Close(out APIException errorStatus);

        public UInt64 GetID()
        {
            return _handle;
        }
    }
    #endregion ClassSessionObject

    #region API

    /// <summary>
    /// Holds this wrapper's own version constant, separate from the engine's GetAPIVersionString
    /// result.
    /// </summary>
    public static class API 
    {
        public const string VersionString = "0.0.5.0";
    }
    #endregion API

    #region ImageIndex

    /// <summary>
    /// Image index constants for file and buffer imports; First and Max are the defaults of the
    /// page loading methods.
    /// </summary>
    public static class ImageIndex
    {
        /// <summary>
        ///  ImageIndex::Max -- The maximum (and default) image index to process.
        ///  Allows all possible images to processed.
        /// </summary>
        public const long Max = 1000;

        /// <summary>
        ///  ImageIndex::First -- The index of the first image or document page.
        /// </summary>
        public const long First = 0;

        /// <summary>
        ///  ImageIndex::Last -- The index of the last image or document page in the
        ///  image file or buffer .
        /// </summary>
        public const long Last = -1;

    }
    #endregion ImageIndex

    #region PageIndex

    /// <summary>
    /// Page positions inside an existing document, used as targetPageIndex by
    /// Document.SetPageIFromFile, SetPageIFromBuffer and SetPageIFrom.
    /// </summary>
    public static class PageIndex
    {
        /// <summary>
        ///  PageIndex::First -- The first page of an existing document.
        /// </summary>
        public const long First = 0;

        /// <summary>
        ///  PageIndex::Last -- The last page of an existing document.
        /// </summary>
        public const long Last = -1;

        /// <summary>
        ///  PageIndex::New -- A page location for a page to be added that increases
        ///  the page count of the document, usually by appending the page to the
        ///  end of the document.
        /// </summary>
        public const long New = 1000;


    }
    #endregion PageIndex

    #region ImageType
    /// <summary>
    /// String constants for the imageType argument of the page loading methods; the engine receives
    /// them as plain strings.
    /// </summary>
    public static class ImageType
    {
        /// <summary>
        ///  ImageType::Default -- When used in place of an image type parameter, this
        ///  means use the default type for the image type parameter.
        /// </summary>
        public const string Default = "";

        /// <summary>
        ///  ImageType::FromExtension -- When used in place of an image type
        ///  parameter, the images provided will be identified from their file-name
        ///  extensions, e.g. ".bmp" for BMP images, ".jpg" or ".jpeg" for JPEG
        ///  images, ".tif" or ".tiff" for TIFF images, ".png" for PNG images, and
        ///  ".pdf" for encoded PDF input images.
        /// </summary>
        public const string FromExtension = "extension";

        /// <summary>
        ///  ImageType::FromContent -- When used in place of an image type parameter,
        ///  the image or images provided will be identified from their first 64
        ///  bytes, e.g. "BM" for BMP images, 3-byte start sequences for JPEG images
        ///  or Adobe Acrobat PDF files (which are encoded within PDF images),
        ///  little-endian or big-endian TIFF start sequences for both TIFF images
        ///  and Camera RAW images, and an 8-byte start sequence for PNG images.
        /// </summary>
        public const string FromContent = "content";

        /// <summary>
        ///  ImageType::BYTE -- A buffer of 8-bit byte pixel-data that specifies the
        ///  image as a sequence of 8-bit pixel values, starting at the top left and
        ///  increasing left to right, then top to bottom, preceded by an eight-byte
        ///  header containing the image dimensions, followed by an optional palette
        ///  of eight-byte entries. The image dimensions are four bytes in little-
        ///  endian byte order: width, height. The resolution is also four bytes in
        ///  little-endian byte order: dpi.
        /// </summary>
        public const string BYTE = "Byte";

        /// <summary>
        ///  ImageType::BMP -- A Microsoft Bitmap (BMP) image file. The
        ///  BMP_IMAGE_FILE format is documented in the Microsoft Windows API.
        /// </summary>
        public const string BMP = "Bmp";

        /// <summary>
        ///  ImageType::JPEG -- A JPEG image file. The JPEG_IMAGE_FILE format is
        ///  documented as ISO IEC 10918-1.
        /// </summary>
        public const string JPEG = "Jpeg";

        /// <summary>
        ///  ImageType::TIFF -- A TIFF image file or Camera RAW image file. The
        ///  TIFF_IMAGE_FILE and CAMERA_RAW_IMAGE_FILE formats are documented by
        ///  Adobe as TIFF Revision 6.0 (PDF).
        /// </summary>
        public const string TIFF = "Tiff";

        /// <summary>
        ///  ImageType::PNG -- A PNG image file. The PNG_IMAGE_FILE format is
        ///  documented by RFC 2083.
        /// </summary>
        public const string PNG = "Png";

        /// <summary>
        ///  ImageType::PDF -- An Adobe Acrobat PDF image file or PDF document.
        /// </summary>
        public const string PDF = "Pdf";

        /// <summary>
        ///  ImageType::MIME_BMP --  A Microsoft Bitmap (BMP) image file. Microsoft
        ///  calls this the  BMP_IMAGE_FILE format. This is documented in the
        ///  Microsoft Windows API.
        /// </summary>
        public const string MIME_BMP = "image/bmp";

        /// <summary>
        ///  ImageType::MIME_JPEG -- A JPEG image file. This file format is
        ///  documented as ISO IEC 10918-1.
        /// </summary>
        public const string MIME_JPEG = "image/jpeg";

        /// <summary>
        ///  ImageType::MIME_TIFF -- A TIFF image file or Camera RAW image file.
        ///  These two file formats is documented by Adobe as TIFF Revision 6.0.
        /// </summary>
        public const string MIME_TIFF = "image/tiff";

        /// <summary>
        ///  ImageType::MIME_PNG -- A PNG image file. This file format is
        ///  documented by RFC 2083.
        /// </summary>
        public const string MIME_PNG = "image/png";

        /// <summary>
        ///  ImageType::MIME_PDF -- An ISO 32000-2 PDF image or document.
        /// </summary>
        public const string MIME_PDF = "image/pdf";
    }
    #endregion ImageType

}
