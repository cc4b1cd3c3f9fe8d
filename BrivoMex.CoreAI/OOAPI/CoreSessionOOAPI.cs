/*
 * Defines the constants and enums that describe a session request's lifecycle, the ways a result
 * is picked, the string output options and the wait times. Each RequestState value is a base code
 * plus RequestFlag bits, so a bitwise AND against a flag shows whether a state is finished, failed
 * or returned. Timeout and WaitTime express their durations as multiples of t_1Sec.
 */
namespace BrivoMex.CoreAI.OOAPI {
public enum RequestState : long {
 NoRequest = 0x0,
 WaitingProcessor = 0x02,
 Processing = 0x04,
 /// <summary>
 /// Each RequestFlag constant is its own bit and no base code uses those bits, so the additions
 /// here act as bitwise OR. For example, Processed is 0x08 + 0x10 = 0x18.
 /// </summary>
 Processed = 0x08 + RequestFlag.Finished,
 ProcessedWithError = RequestFlag.EngineError + Processed,
 TimeoutProcessTime = 0x020 + RequestFlag.Finished,
 TimeoutResponseTime = 0x040 + RequestFlag.Finished,
 ProcessedReturned = RequestFlag.Returned + Processed,
 /// <summary>
 /// This adds up to 0x01 + 0x80 + 0x18 = 0x99, so the value carries all three flag bits.
 /// </summary>
 ProcessedWithErrorReturned = RequestFlag.EngineError + ProcessedReturned,
 TimeoutProcessTimeReturned = RequestFlag.Returned + TimeoutProcessTime,
 TimeoutResponseTimeReturned = RequestFlag.Returned + TimeoutResponseTime,
} // public enum RequestState : long {
public static class RequestStates {
 /// <summary>
 /// Any has the same value, 0, as RequestState.NoRequest.
 /// </summary>
 public const long Any = 0;
} // public static class RequestStates {
public enum ResultMode : long {
 FIFOLegacy = 0x00,
 FIFOTimeout = 0x01,
 AnyTimeout = 0x02,
 SpecificTimeout = 0x04,
} // public enum ResultMode : long {
public static class RequestFlag {
 public const long EngineError = 0x01;
 public const long Finished = 0x010;
 public const long Returned = 0x080;
} // public static class RequestFlag {
public static class ThreadOption {
 public const long CheckTimeoutInGetResult = 0;
 public const long CheckTimeoutInBackground = 10;
} // public static class ThreadOption {
public static class StringOutput {
 public const string Default = "";
 public const string EscapeC = "EscapeC";
 public const string EscapeXML = "EscapeXML";
 public const uint NoMaxLength = 0;
 public const string BufferRaw = "BufferRaw";
 public const string BufferCP1252ToUTF8 = "BufferCP1252ToUTF8";
 public const string BufferUTF8ToCP1252 = "BufferUTF8ToCP1252";
 public const string BufferCheckNotBinary = "BufferCheckNotBinary";
 public const string BufferCheckUTF8 = "BufferCheckUTF8";
 public const string BufferCheckCP1252 = "BufferCheckCP1252";
} // public static class StringOutput {
public static class WaitTime {
 public const long GetResultDefault = Timeout.t_5Sec;
 /// <summary>
 /// This works out to 1000 * 60 * 60 * 24 + 1000 = 86,401,000, which is 86,401 times t_1Sec.
 /// </summary>
 public const long GetSpecificResultDefault = ((Timeout.t_1Sec * 60) * 60) * 24 + Timeout.t_1Sec;
} // public static class WaitTime {
public static class Timeout {
 public const long Default = 0;
 public const long t_100Ms = 100;
 public const long t_1Sec = 1000;
 /// <summary>
 /// These are derived from t_1Sec, so changing t_1Sec rescales each of them.
 /// </summary>
 public const long t_2Sec = Timeout.t_1Sec * 2;
 public const long t_3Sec = Timeout.t_1Sec * 3;
 public const long t_4Sec = Timeout.t_1Sec * 4;
 public const long t_5Sec = Timeout.t_1Sec * 5;
} // public static class Timeout {
} // namespace BrivoMex.CoreAI.OOAPI {
