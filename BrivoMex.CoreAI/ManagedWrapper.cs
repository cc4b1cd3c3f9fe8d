/*
 * Declares the managed entry points into the native A2iAProduct library, one static extern method
 * per exported function, with no logic on the managed side. new_A2iAProductObject returns the
 * pointer that the other calls use as their instance argument, wrapped in a HandleRef, and
 * delete_A2iAProductObject releases it. Most calls return an IntPtr of the same type that
 * getErrorCode, getErrorDescription and releaseError take. Channels, channel parameters, requests,
 * document tables, documents and page sets are passed as plain ulong ids, which one call writes
 * out and later calls take as input. Text and binary outputs come back as raw pointers paired with
 * a MustFree flag, and FreeOutputStringOrBuffer takes the instance plus such a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace BrivoMex.CoreAI
{
    /// <summary>
    /// Only static extern members, and internal, so code outside this assembly reaches the native
    /// library only through whatever wraps this class.
    /// </summary>
    internal class ManagedWrapper
    {
        #region Natively imported functions

        /// <summary>
        /// HandleRef keeps its managed wrapper reachable until the native call returns, so the
        /// instance cannot be finalized in the middle of a call. CharSet.Unicode sends the three
        /// path strings as UTF-16, and Cdecl means the caller cleans the stack, which must match
        /// how the export was built.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_Init", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr Init(HandleRef instance, string paramDir, string engineLibPath, string enginePath);

        /// <summary>
        /// Takes only the instance and does not free it; delete_A2iAProductObject is the separate
        /// call that releases the native object.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_Close", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr Close(HandleRef instance);

        /// <summary>
        /// The version text comes back as an unconverted pointer. Turning it into a managed string,
        /// and passing it to FreeOutputStringOrBuffer when the flag asks for it, is left to the
        /// caller. By default a bool out parameter is marshaled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint = "CNA_GetEngineVersionString", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetEngineVersionString(HandleRef instance, out IntPtr versionString, out bool versionStringMustFree);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetAPIVersionString", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetAPIVersionString(HandleRef instance, out IntPtr versionString, out bool versionStringMustFree);

        /// <summary>
        /// passwordIdentifier is marshaled as a UTF-16 string for the duration of the call only.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_Identify", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr Identify(HandleRef instance, string passwordIdentifier);

        /// <summary>
        /// The marshaler passes the address of a local ulong, and the native side writes the new
        /// channel id into it. That id is what the channel-level setters and getters below expect.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_OpenChannel", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr OpenChannel(HandleRef instance, out ulong channelId);

        [DllImport("A2iAProduct", EntryPoint="CNA_CloseChannel", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr CloseChannel(HandleRef instance, ulong channelId);

        /// <summary>
        /// The id written here is the channelParamId that OpenChannelWithParam and OpenChannelMode
        /// take, and CloseChannelParam releases it by the same id.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_CreateChannelParam", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr CreateChannelParam(HandleRef instance, out ulong channelParamId);

        [DllImport("A2iAProduct", EntryPoint="CNA_CloseChannelParam", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr CloseChannelParam(HandleRef instance, ulong channelParamId);

        [DllImport("A2iAProduct", EntryPoint="CNA_OpenChannelWithParam", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr OpenChannelWithParam(HandleRef instance, ulong channelParamId, long timeOut, out ulong channelId);

        /// <summary>
        /// Takes the same settings as SetResultMode, SetMaxProcessTime and SetMaxResponseTime at
        /// open time, so one call can replace opening the channel and then calling the three
        /// setters.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_OpenChannelMode", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr OpenChannelMode(HandleRef instance, ulong channelParamId, long timeOut, long resultMode, long maxProcessTime, long maxResponseTime, out ulong channelId);

        /// <summary>
        /// Each Set/Get pair from here down to GetBackgroundThreadConfig addresses an already open
        /// channel by its id and exchanges a single long.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetResultMode", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetResultMode(HandleRef instance, ulong channelId, long resultMode);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetResultMode", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetResultMode(HandleRef instance, ulong channelId, out long resultMode);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetMaxProcessTime", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetMaxProcessTime(HandleRef instance, ulong channelId, long maxProcessTime);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetMaxProcessTime", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetMaxProcessTime(HandleRef instance, ulong channelId, out long maxProcessTime);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetMaxResponseTime", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetMaxResponseTime(HandleRef instance, ulong channelId, long maxResponseTime);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetMaxResponseTime", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetMaxResponseTime(HandleRef instance, ulong channelId, out long maxResponseTime);
        
        [DllImport("A2iAProduct", EntryPoint="CNA_SetBackgroundThreadConfig", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetBackgroundThreadConfig(HandleRef instance, ulong channelId, long backgroundThreadOptions);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetBackgroundThreadConfig", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetBackgroundThreadConfig(HandleRef instance, ulong channelId, out long backgroundThreadOptions);

        /// <summary>
        /// One call fills five long outputs for the request: four times and the status. Every out
        /// argument must be supplied even if only the status is wanted.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetRequestState", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetRequestState(HandleRef instance, ulong channelId, ulong requestId, out long requestCreatedAt, out long requestStartedProcessingAt, out long requestStoppedProcessingAt, out long resultReturnedAt, out long requestStatus);

        /// <summary>
        /// Writes a request id into requestId. searchedStates and minRequestAgeMS are passed
        /// through unchanged as longs.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SearchOldRequest", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SearchOldRequest(HandleRef instance, ulong channelId, long minRequestAgeMS, long searchedStates, out ulong requestId);

        /// <summary>
        /// documentId comes from GetDefaultDocument or GetDocumentByName and channelId from one of
        /// the OpenChannel calls. The per-request time limits are passed as separate arguments from
        /// the channel-level ones.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_OpenRequest", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr OpenRequest(HandleRef instance, ulong channelId, ulong documentId, long maxProcessTime, long maxResponseTime, out ulong requestId);

        /// <summary>
        /// requestStatus and resultId are outputs and wantedResultId is an input; maxWaitTime is
        /// passed through to the native call unchanged.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetResult", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetResult(HandleRef instance, ulong channelId, out long requestStatus, long maxWaitTime, ulong wantedResultId, out ulong resultId);

        /// <summary>
        /// Identified by the request id alone; the channel it was opened on is not passed.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_CloseRequest", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr CloseRequest(HandleRef instance, ulong requestId);

        /// <summary>
        /// Takes a table id from OpenDocumentTable and a second ulong id.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_UploadDocumentTablePersistentData", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr UploadDocumentTablePersistentData(HandleRef instance, ulong tableId, ulong sessionId);

        /// <summary>
        /// Works per channel, taking only the channel id.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_FreeAllPersistents", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr FreeAllPersistents(HandleRef instance, ulong channelId);

        /// <summary>
        /// fileName is sent as UTF-16, and the table id written out is what GetDefaultDocument,
        /// GetDocumentByName and CloseDocumentTable expect.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_OpenDocumentTable", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr OpenDocumentTable(HandleRef instance, string fileName, out ulong tableId);

        [DllImport("A2iAProduct", EntryPoint="CNA_CloseDocumentTable", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr CloseDocumentTable(HandleRef instance, ulong tableId);
        
        /// <summary>
        /// Both document lookups write an id into documentId that CloseDocument takes.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetDefaultDocument", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetDefaultDocument(HandleRef instance, ulong tableId, out ulong documentId);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetDocumentByName", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetDocumentByName(HandleRef instance, ulong tableId, string documentName, out ulong documentId);

        [DllImport("A2iAProduct", EntryPoint="CNA_CloseDocument", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr CloseDocument(HandleRef instance, ulong documentId);

        /// <summary>
        /// objectId is any id the library hands out, such as a document or result id, and valuePath
        /// names the field inside it. The same pair of arguments runs through every Get and Set
        /// value call below.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetNumValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetNumValue(HandleRef instance, ulong objectId, string valuePath, out long value);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetFloatValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetFloatValue(HandleRef instance, ulong objectId, string valuePath, out float value);

        /// <summary>
        /// Same pointer-plus-flag output as the version strings; the marshaler does not copy or
        /// free the text.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetStringValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetStringValue(HandleRef instance, ulong objectId, string valuePath, out IntPtr value, out bool valueMustFree);
        
        /// <summary>
        /// The size is a uint, so one buffer is reported as at most 4,294,967,295 bytes. The
        /// pointer refers to native memory, not a managed array.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetBufferValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetBufferValue(HandleRef instance, ulong objectId, string valuePath, out IntPtr value, out uint valueSize, out bool valueMustFree);
        
        /// <summary>
        /// Reports the item count as a uint, the same type SetItemCount takes.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetItemCount", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetItemCount(HandleRef instance, ulong objectId, string valuePath, out uint value);

        /// <summary>
        /// Lets the native side write the buffer at valuePath straight to outputFileName, without
        /// copying it through managed memory.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_WriteBufferToFile", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr WriteBufferToFile(HandleRef instance, ulong objectId, string valuePath, string outputFileName);
        
        /// <summary>
        /// With CharSet.Unicode a char is marshaled as a 2-byte UTF-16 unit, matching the 2-byte
        /// managed char.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetCharValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetCharValue(HandleRef instance, ulong objectId, string valuePath, out char value);
        
        /// <summary>
        /// outputOption is a second input string that selects the formatting; the output follows
        /// the same pointer-plus-flag pattern as GetStringValue.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetStringValueFormatted", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetStringValueFormatted(HandleRef instance, ulong objectId, string valuePath, string outputOption, out IntPtr value, out bool valueMustFree);
        
        [DllImport("A2iAProduct", EntryPoint="CNA_GetValueAsString", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetValueAsString(HandleRef instance, ulong objectId, string valuePath, out IntPtr value, out bool valueMustFree);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetValueAsDisplayString", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetValueAsDisplayString(HandleRef instance, ulong objectId, string valuePath, out IntPtr value, out bool valueMustFree);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetValueAsStringFormatted", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetValueAsStringFormatted(HandleRef instance, ulong objectId, string valuePath, string outputOption, out IntPtr value, out bool valueMustFree);

        /// <summary>
        /// The only string getter with a length argument; maxLength is a uint passed as-is.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetValueAsDisplayStringFormatted", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetValueAsDisplayStringFormatted(HandleRef instance, ulong objectId, string valuePath, string outputOption, uint maxLength, out IntPtr value, out bool valueMustFree);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetNumValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetNumValue(HandleRef instance, ulong objectId, string valuePath, long newValue);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetStringValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetStringValue(HandleRef instance, ulong objectId, string valuePath, string newValue);

        /// <summary>
        /// IntPtr is passed untouched, so newValue must point to unmanaged or pinned memory holding
        /// newValueSize bytes, and it must stay valid until the call returns.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetBufferValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetBufferValue(HandleRef instance, ulong objectId, string valuePath, IntPtr newValue, uint newValueSize);
 
        /// <summary>
        /// The count is a uint, so a negative count cannot be expressed here.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetItemCount", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetItemCount(HandleRef instance, ulong objectId, string valuePath, uint newItemCount);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetFloatValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetFloatValue(HandleRef instance, ulong objectId, string valuePath, float newValue);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetCharValue", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetCharValue(HandleRef instance, ulong objectId, string valuePath, char newValue);

        /// <summary>
        /// documentOrPageSetId can be either kind of id, as the name suggests. imageIndex picks
        /// which image of the file is used, and targetPageIndex picks the page slot it is written
        /// to.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetPageIFromFile", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetPageIFromFile(HandleRef instance, ulong documentOrPageSetId, string imageFileName, string imageType, long targetPageIndex, long imageIndex);

        /// <summary>
        /// Like SetPageIFromFile but reading the image from memory; the same pinning rule as
        /// SetBufferValue applies to buffer.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetPageIFromBuffer", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetPageIFromBuffer(HandleRef instance, ulong documentOrPageSetId, IntPtr buffer, uint bufferSize, string imageType, long targetPageIndex);

        /// <summary>
        /// imageStartIndex and imageEndIndex select a range of images within one file.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetPagesFromFile", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetPagesFromFile(HandleRef instance, ulong documentOrPageSetId, string imageFileName, string imageType, long imageStartIndex, long imageEndIndex);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetPageCount", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetPageCount(HandleRef instance, ulong documentOrPageSetId, uint pageCount);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetPageCount", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetPageCount(HandleRef instance, ulong documentOrPageSetId, out uint pageCount);

        /// <summary>
        /// The target id comes before the source id in this call and in SetPageIFrom, AddPageFrom
        /// and AddPagesFrom; swapping them changes which object is modified.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetPagesFrom", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetPagesFrom(HandleRef instance, ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId);

        [DllImport("A2iAProduct", EntryPoint="CNA_SetPageIFrom", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetPageIFrom(HandleRef instance, ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId, long targetPageIndex);

        /// <summary>
        /// AddPageFrom and AddPagesFrom have identical signatures, so only the entry point name
        /// distinguishes them.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_AddPageFrom", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr AddPageFrom(HandleRef instance, ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId);

        [DllImport("A2iAProduct", EntryPoint="CNA_AddPagesFrom", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr AddPagesFrom(HandleRef instance, ulong targetDocumentOrPageSetId, ulong sourceDocumentOrPageSetId);

        /// <summary>
        /// Unlike the SetPage calls, this one and the two PageFromFile variants create a new page
        /// set and write its id out. ClosePages takes that id.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_PageFromBuffer", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr PageFromBuffer(HandleRef instance, IntPtr buffer, uint bufferSize, string imageType, out ulong pageSetId);

        [DllImport("A2iAProduct", EntryPoint="CNA_PageFromFile", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr PageFromFile(HandleRef instance, string imageFileName, string imageType, long imageIndex, out ulong pageSetId);

        [DllImport("A2iAProduct", EntryPoint="CNA_PagesFromFile", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr PagesFromFile(HandleRef instance, string imageFileName, string imageType, long imageStartIndex, long imageEndIndex, out ulong pageSetId);

        [DllImport("A2iAProduct", EntryPoint="CNA_ClosePages", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr ClosePages(HandleRef instance, ulong pageSetId);

        /// <summary>
        /// The directory is a per-instance setting passed as UTF-16; the getter below returns it
        /// through the usual pointer-plus-flag pair.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_SetRelativeImageSearchDir", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetRelativeImageSearchDir(HandleRef instance, string relativeImageSearchDir);

        [DllImport("A2iAProduct", EntryPoint="CNA_GetRelativeImageSearchDir", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetRelativeImageSearchDir(HandleRef instance, out IntPtr relativeImageSearchDir, out bool relativeImageSearchDirMustFree);

        /// <summary>
        /// errorCode is a long here, while getErrorCode returns an int, so a code read from an
        /// error handle is widened when passed in.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_GetErrorMessage", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr GetErrorMessage(HandleRef instance, long errorCode, out IntPtr errorMessage, out bool errorMessageMustFree);
        
        /// <summary>
        /// Takes its switch as a string named yesOrNo rather than a bool.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint = "CNA_EventLog", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr EventLog(HandleRef instance, string yesOrNo);

        /// <summary>
        /// Takes a document id, an output file name and an apiPath, and also returns text through
        /// sampleCode with its own free flag.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_DumpAPI", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr DumpAPI(HandleRef instance, ulong documentId, string outputFileName, string apiPath, out IntPtr sampleCode, out bool sampleCodeMustFree);

        /// <summary>
        /// Parameter suffixes match how each is passed. _i is by value, _io is ref, which the
        /// native side reads and may overwrite, and _o is out, write-only. Examples are num1_i,
        /// num2_io and num3_o.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_DummyForTest1", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr DummyForTest1(HandleRef instance, long num1_i, ref long num2_io, out long num3_o, ulong id1_i, ref ulong id2_io, out ulong id3_o, uint count1_i, ref uint count2_io, out uint count3_o, out IntPtr stringResult, out bool stringResultMustFree);

        /// <summary>
        /// Buffers passed by ref carry both pointer and size in and out. If the native side
        /// replaces the pointer, the matching MustFree flag is reported separately from the size.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_DummyForTest2", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr DummyForTest2(HandleRef instance, string str1_i, out IntPtr str2_o, out bool str2_oMustFree, out IntPtr str3_o, out bool str3_oMustFree, out IntPtr str4_o, out bool str4_oMustFree, out IntPtr str5_o, out bool str5_oMustFree, IntPtr buf1_i, uint buf1_iSize, ref IntPtr buf2_io, ref uint buf2_ioSize, out bool buf2_ioMustFree, ref IntPtr buf3_io, ref uint buf3_ioSize, out bool buf3_ioMustFree, ref IntPtr buf4_io, ref uint buf4_ioSize, out bool buf4_ioMustFree, out long errorCode, out IntPtr bufferResult, out uint bufferResultSize, out bool bufferResultMustFree);
 
        /// <summary>
        /// float1 and char1 are by ref, so the native side can change them. char1 is marshaled as
        /// UTF-16 under CharSet.Unicode.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA_DummyForTest3", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr DummyForTest3(HandleRef instance, ref float float1, ref char char1, out IntPtr strEncoded1, out bool strEncoded1MustFree, out IntPtr strA41, out bool strA41MustFree, ref IntPtr buffer, ref uint bufferSize, out bool bufferMustFree, ref long num);

        #endregion Natively imported functions

        #region Error handling helper functions

        /// <summary>
        /// With no EntryPoint, the exported symbol must be named exactly getErrorCode, matched
        /// case-sensitively. The same holds for every import below that omits EntryPoint.
        /// </summary>
        [DllImport("A2iAProduct", CallingConvention=CallingConvention.Cdecl)]
        public static extern int getErrorCode(IntPtr handleErr);

        /// <summary>
        /// Returns a raw pointer rather than a string, so the marshaler neither converts nor frees
        /// the description text.
        /// </summary>
        [DllImport("A2iAProduct", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr getErrorDescription(IntPtr handleErr);

        /// <summary>
        /// Takes the error handle itself, not the instance, and returns nothing.
        /// </summary>
        [DllImport("A2iAProduct", CallingConvention = CallingConvention.Cdecl)]
        public static extern void releaseError(IntPtr handleError);

        #endregion Error handling helper functions
        
        #region A2iAProductObject class helper functions
        
        /// <summary>
        /// The returned pointer is what callers wrap in a HandleRef for every instance parameter
        /// above.
        /// </summary>
        [DllImport("A2iAProduct", CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr new_A2iAProductObject();

        /// <summary>
        /// Takes the same HandleRef as every other call.
        /// </summary>
        [DllImport("A2iAProduct", CallingConvention=CallingConvention.Cdecl)]
        public static extern void delete_A2iAProductObject(HandleRef instance);

        /// <summary>
        /// Sets no CharSet, unlike the CNA_ imports, so libraryLocation is marshaled with the
        /// default ANSI conversion instead of UTF-16. It also returns an IntPtr like the other
        /// calls.
        /// </summary>
        [DllImport("A2iAProduct", CallingConvention=CallingConvention.Cdecl)]
        public static extern IntPtr SetEngineLibraryLocation(HandleRef instance, string libraryLocation);

        /// <summary>
        /// Takes the instance plus a pointer produced by any of the output string or buffer calls,
        /// bound to the export CNA__FreeOutputStringOrBuffer with a double underscore.
        /// </summary>
        [DllImport("A2iAProduct", EntryPoint="CNA__FreeOutputStringOrBuffer", CallingConvention=CallingConvention.Cdecl)]
        public static extern void FreeOutputStringOrBuffer(HandleRef instance, IntPtr stringOrBufferMemory);

        #endregion A2iAProductObject class helper functions
    }
}
