// Stand-in for the fraud service's object model (OrboAPI, OrboAPI.orb), written from its uses in
// VelsaZa: one OrboAPIType carries requests to the service and its answers back, each part
// made with NewX() and added with AddX() or set, and read with XCount / GetXAt(i) / HasX().
// It is an in-memory model only: nothing here is written as XML.
using System;
using System.Collections.Generic;
using Altova.Types;

namespace OrboAPI
{
    public class OrboAPIDoc
    {
        public string SaveToString(orb.OrboAPIType node)
        {
            throw new NotSupportedException("The stand-in object model has no XML form.");
        }
    }

    public class DocumentType
    {
        public SchemaDouble Amount;
        public SchemaString CaptureName;
        public SchemaString DocumentName;
        public SchemaString MICRLineForDefinitions;
        public SchemaString Serial;
        public orb.MICRField MICRLine;
        readonly List<orb.MediaComponentRef> mediaRefs = new List<orb.MediaComponentRef>();

        public orb.MICRField NewMICRLine() { return new orb.MICRField(); }
        public void AddMediaRef(orb.MediaComponentRef mediaRef) { mediaRefs.Add(mediaRef); }
    }

    public class ImageInfoType
    {
        public HardwareSourceType HardwareSource;
        public HardwareSourceType NewHardwareSource() { return new HardwareSourceType(); }
    }

    public class HardwareSourceType
    {
        public SchemaString SorterName;
    }
}

namespace OrboAPI.orb
{
    /// <summary>The root: a request (or several) on the way in, the answers on the way out.</summary>
    public class OrboAPIType
    {
        public Version Version;
        public BatchID BatchID;
        public AccountID AccountID;
        public Response Response;
        public BankInfoResponseType BankInfoResponse;
        public BatchCreateResponseType BatchCreateResponse;
        public BatchInfoResponseType BatchInfoResponse;
        readonly List<MediaComponent> mediaComponents = new List<MediaComponent>();
        readonly List<BankInfoRequestType> bankInfoRequests = new List<BankInfoRequestType>();
        readonly List<BatchInfoRequestType> batchInfoRequests = new List<BatchInfoRequestType>();
        readonly List<FraudCheckRequestType> fraudCheckRequests = new List<FraudCheckRequestType>();
        readonly List<RetrieveResultsRequestType> retrieveResultsRequests = new List<RetrieveResultsRequestType>();
        readonly List<FraudCheckResponseType> fraudCheckResponses = new List<FraudCheckResponseType>();

        public AccountID NewAccountID() { return new AccountID(); }

        public MediaComponent NewMediaComponent() { return new MediaComponent(); }
        public void AddMediaComponent(MediaComponent item) { mediaComponents.Add(item); }
        public int MediaComponentCount { get { return mediaComponents.Count; } }
        public MediaComponent GetMediaComponentAt(int index) { return mediaComponents[index]; }

        public BankInfoRequestType NewBankInfoRequest() { return new BankInfoRequestType(); }
        public void AddBankInfoRequest(BankInfoRequestType item) { bankInfoRequests.Add(item); }
        public int BankInfoRequestCount { get { return bankInfoRequests.Count; } }
        public BankInfoRequestType GetBankInfoRequestAt(int index) { return bankInfoRequests[index]; }

        public BatchInfoRequestType NewBatchInfoRequest() { return new BatchInfoRequestType(); }
        public void AddBatchInfoRequest(BatchInfoRequestType item) { batchInfoRequests.Add(item); }
        public int BatchInfoRequestCount { get { return batchInfoRequests.Count; } }
        public BatchInfoRequestType GetBatchInfoRequestAt(int index) { return batchInfoRequests[index]; }

        public FraudCheckRequestType NewFraudCheckRequest() { return new FraudCheckRequestType(); }
        public void AddFraudCheckRequest(FraudCheckRequestType item) { fraudCheckRequests.Add(item); }
        public int FraudCheckRequestCount { get { return fraudCheckRequests.Count; } }
        public FraudCheckRequestType GetFraudCheckRequestAt(int index) { return fraudCheckRequests[index]; }

        public RetrieveResultsRequestType NewRetrieveResultsRequest() { return new RetrieveResultsRequestType(); }
        public void AddRetrieveResultsRequest(RetrieveResultsRequestType item) { retrieveResultsRequests.Add(item); }
        public int RetrieveResultsRequestCount { get { return retrieveResultsRequests.Count; } }
        public RetrieveResultsRequestType GetRetrieveResultsRequestAt(int index) { return retrieveResultsRequests[index]; }

        public bool HasResponse() { return Response != null; }

        public void AddFraudCheckResponse(FraudCheckResponseType item) { fraudCheckResponses.Add(item); }
        public int FraudCheckResponseCount { get { return fraudCheckResponses.Count; } }
        public FraudCheckResponseType GetFraudCheckResponseAt(int index) { return fraudCheckResponses[index]; }
        public bool HasFraudCheckResponse() { return fraudCheckResponses.Count > 0; }
        /// <summary>The first FraudCheckResponse, or null.</summary>
        public FraudCheckResponseType FraudCheckResponse { get { return fraudCheckResponses.Count > 0 ? fraudCheckResponses[0] : null; } }
    }

    public class Version
    {
        public string Value;
        public Version(string value) { Value = value; }
        public override string ToString() { return Value; }
    }

    public class BatchID
    {
        public string Value;
        public BatchID(string value) { Value = value; }
        public override string ToString() { return Value; }
    }

    public class AccountID
    {
        public string Value;
        public override string ToString() { return Value; }
    }

    public class Criterion
    {
        public string Value;
        public Criterion(string value) { Value = value; }
        public override string ToString() { return Value; }
    }

    public class NameType
    {
        public string Value;
        public NameType(string value) { Value = value; }
        public override string ToString() { return Value; }
    }

    public class MIMETypeType
    {
        public enum EnumValues { image }
        public EnumValues Value;
        public MIMETypeType(EnumValues value) { Value = value; }
        public override string ToString() { return Value.ToString(); }
    }

    public class MIMESubTypeType
    {
        public enum EnumValues { tiff }
        public EnumValues Value;
        public MIMESubTypeType(EnumValues value) { Value = value; }
        public override string ToString() { return Value.ToString(); }
    }

    public class DeadLine
    {
        public SchemaDuration Duration;
    }

    public class SearchCriteria
    {
        /// <summary>Task ids, comma-separated.</summary>
        public Criterion TaskID;
        public Criterion BatchName;
        public Criterion NewTaskID() { return new Criterion(""); }
    }

    public class SenderInfo
    {
        public SchemaString Bank;
        public SchemaString Branch;
        public SchemaString Teller;
    }

    public class MediaComponentRef
    {
    }

    public class MediaComponent
    {
        public OrboAPI.ImageInfoType ImageInfo;
        public SchemaBase64Binary Data;
        public NameType Name;
        public MIMETypeType MIMEType;
        public MIMESubTypeType MIMESubType;
        public OrboAPI.ImageInfoType NewImageInfo() { return new OrboAPI.ImageInfoType(); }
    }

    public class MICRField
    {
        public SchemaString Account;
        public SchemaString Amount;
        public SchemaString AuxilaryOnUs;
        public SchemaString Routing;
    }

    public class BankInfoRequestType
    {
        public DeadLine DeadLine;
        public DeadLine NewDeadLine() { return new DeadLine(); }
    }

    public class BatchInfoRequestType
    {
        public DeadLine DeadLine;
        public SearchCriteria BatchCriteria;
        public DeadLine NewDeadLine() { return new DeadLine(); }
        public SearchCriteria NewBatchCriteria() { return new SearchCriteria(); }
    }

    public class RetrieveResultsRequestType
    {
        public DeadLine DeadLine;
        public SearchCriteria TaskCriteria;
        public DeadLine NewDeadLine() { return new DeadLine(); }
        public SearchCriteria NewTaskCriteria() { return new SearchCriteria(); }
    }

    public class FraudCheckRequestType
    {
        public DeadLine DeadLine;
        public SenderInfo SenderInfo;
        public AccountID CreateProfileUsingBase;
        public AccountID AccountID;
        public OrboAPI.DocumentType Document;
        public DeadLine NewDeadLine() { return new DeadLine(); }
        public SenderInfo NewSenderInfo() { return new SenderInfo(); }
        public AccountID NewCreateProfileUsingBase() { return new AccountID(); }
        public AccountID NewAccountID() { return new AccountID(); }
        public OrboAPI.DocumentType NewDocument() { return new OrboAPI.DocumentType(); }
    }

    public class ErrorType
    {
        /// <summary>0: no error.</summary>
        public SchemaLong Value;
        public SchemaString Description;
    }

    /// <summary>An answer: its error and, for a submitted check, the task id.</summary>
    public class Response
    {
        public ErrorType Error;
        public SchemaString TaskID;
    }

    public class FraudCheckResponseType : Response
    {
        public SchemaString DocumentName;
        public SchemaLong TotalScore;
        public SuspectType Suspect;
        public AnalyzersScoresType AnalyzersScores;
    }

    /// <summary>Whether the item is suspect; its text is the fraud type.</summary>
    public class SuspectType
    {
        public SchemaBoolean Value;
        public SchemaString FraudType;
        public override string ToString() { return FraudType == null ? "" : FraudType.Value; }
    }

    /// <summary>The analyzers' findings; a null member was not reported.</summary>
    public class AnalyzersScoresType
    {
        public ScoreType AmountDiscrepancy;
        public ScoreType AmountOutOfRange;
        public ScoreType Counterfeit;
        public SchemaLong Duplicate;
        public ScoreType Forgery;
        public SchemaBoolean MaxAmountThreshold;
        public ScoreType PayeeMatching;
        public SchemaBoolean PreAuthorizedDraftDetection;
        public ScoreType SerialOutOfRange;

        public bool HasAmountDiscrepancy() { return AmountDiscrepancy != null; }
        public bool HasAmountOutOfRange() { return AmountOutOfRange != null; }
        public bool HasCounterfeit() { return Counterfeit != null; }
        public bool HasDuplicate() { return Duplicate != null; }
        public bool HasForgery() { return Forgery != null; }
        public bool HasMaxAmountThreshold() { return MaxAmountThreshold != null; }
        public bool HasPayeeMatching() { return PayeeMatching != null; }
        public bool HasPreAuthorizedDraftDetection() { return PreAuthorizedDraftDetection != null; }
        public bool HasSerialOutOfRange() { return SerialOutOfRange != null; }
    }

    /// <summary>One analyzer's score, 0 to 100.</summary>
    public class ScoreType
    {
        public SchemaLong Value;
    }

    public class BankInfoResponseType : Response
    {
        public BankInfoType BankInfo;
    }

    public class BankInfoType
    {
        public SchemaString TheBankID;
    }

    public class BatchCreateResponseType : Response
    {
        public SchemaLong BatchID;
    }

    public class BatchInfoResponseType : Response
    {
        public BatchInfoType BatchInfo;
    }

    public class BatchInfoType
    {
        /// <summary>"Open" while items can be added.</summary>
        public SchemaString BatchStatus;
        public SchemaString BatchName;
        public SchemaString BatchID;
    }
}
