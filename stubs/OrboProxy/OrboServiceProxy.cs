// Stand-in for the fraud service's client (OrboProxy.OrboServiceProxy), written from its callers
// in VelsaZa: a small working replacement of the fraud service, which can't be had. This
// client serves in-process, and every proxy instance reaches the same service (static state). It
// keeps a batch id per batch name and a bank id per bank, and checks each item as it is submitted:
// Duplicate counts the earlier checks of the same MICR line, MaxAmountThreshold weighs the amount
// against the base profile's limit and AmountOutOfRange against the account's earlier amounts.
using System;
using System.Collections.Generic;
using Altova.Types;
using OrboAPI.orb;

namespace OrboProxy
{
    public class OrboServiceProxy
    {
        const long OK = 0;
        const long E_NO_MATCHING_RESULT = 19;
        const long E_NO_ACCOUNT = 1007;
        /// <summary>The total score from which an item is suspect.</summary>
        const long SUSPECT_SCORE = 50;

        static readonly object service = new object();
        static readonly Dictionary<string, long> batchIds = new Dictionary<string, long>();
        static readonly Dictionary<string, string> bankIds = new Dictionary<string, string>();
        static readonly Dictionary<string, FraudCheckResponseType> tasks = new Dictionary<string, FraudCheckResponseType>();
        static readonly Dictionary<string, int> micrLineChecks = new Dictionary<string, int>();
        static readonly Dictionary<string, double> accountHighestAmount = new Dictionary<string, double>();
        static long lastId;

        string bankName = "";

        /// <summary>Signs in to the service; 0 when accepted.</summary>
        public int SetCredentials(string applicationId, string bankName, string user, string password, string siteName)
        {
            this.bankName = bankName ?? "";
            return 0;
        }

        public OrboAPIType CreateRootType()
        {
            return new OrboAPIType();
        }

        /// <summary>Sends request to the service and returns its answer: a BatchInfoRequest gets a
        /// BatchCreateResponse, a BankInfoRequest a BankInfoResponse, a FraudCheckRequest a Response
        /// with its TaskID (or the reason it is refused), and a RetrieveResultsRequest one
        /// FraudCheckResponse per finished task it names (error 19 when it names none).</summary>
        public OrboAPIType Submit(OrboAPIType request)
        {
            OrboAPIType answer = new OrboAPIType();
            lock (service)
            {
                for (int i = 0; i < request.BatchInfoRequestCount; i++)
                {
                    string batchName = request.GetBatchInfoRequestAt(i).BatchCriteria.BatchName.Value;
                    if (!batchIds.ContainsKey(batchName))
                        batchIds[batchName] = ++lastId;
                    answer.BatchCreateResponse = new BatchCreateResponseType { Error = Error(OK, ""), BatchID = new SchemaLong(batchIds[batchName]) };
                }
                for (int i = 0; i < request.BankInfoRequestCount; i++)
                {
                    if (!bankIds.ContainsKey(bankName))
                        bankIds[bankName] = (bankIds.Count + 1).ToString();
                    answer.BankInfoResponse = new BankInfoResponseType { Error = Error(OK, ""), BankInfo = new BankInfoType { TheBankID = new SchemaString(bankIds[bankName]) } };
                }
                for (int i = 0; i < request.FraudCheckRequestCount; i++)
                    answer.Response = Check(request.GetFraudCheckRequestAt(i));
                for (int i = 0; i < request.RetrieveResultsRequestCount; i++)
                {
                    foreach (string taskId in request.GetRetrieveResultsRequestAt(i).TaskCriteria.TaskID.Value.Split(','))
                    {
                        if (tasks.ContainsKey(taskId))
                            answer.AddFraudCheckResponse(tasks[taskId]);
                    }
                    if (!answer.HasFraudCheckResponse())
                        answer.Response = new Response { Error = Error(E_NO_MATCHING_RESULT, "No result matches the task ids") };
                }
            }
            return answer;
        }

        /// <summary>Checks one item and keeps its result under a new task id; an item with no account
        /// number can't be checked and is refused.</summary>
        static Response Check(FraudCheckRequestType check)
        {
            OrboAPI.DocumentType document = check.Document;
            if (string.IsNullOrEmpty(document.MICRLine.Account.Value))
                return new Response { Error = Error(E_NO_ACCOUNT, "The item has no account number") };

            double amount = document.Amount.Value;
            string micrLine = document.MICRLineForDefinitions.Value;
            string account = check.AccountID.Value;
            int earlierChecks;
            micrLineChecks.TryGetValue(micrLine, out earlierChecks);
            micrLineChecks[micrLine] = earlierChecks + 1;
            double highestAmount;
            bool known = accountHighestAmount.TryGetValue(account, out highestAmount);
            accountHighestAmount[account] = Math.Max(amount, highestAmount);

            // A known account's range ends at its highest earlier amount; the score is how far
            // beyond it the amount goes, 100 at twice that amount.
            long outOfRange = known && amount > highestAmount ? (long)Math.Min(100, Math.Round(100 * (amount - highestAmount) / highestAmount)) : 0;
            bool overLimit = amount > ProfileLimit(check.CreateProfileUsingBase.Value);
            AnalyzersScoresType scores = new AnalyzersScoresType
            {
                Duplicate = new SchemaLong(earlierChecks),
                AmountOutOfRange = new ScoreType { Value = new SchemaLong(outOfRange) },
                MaxAmountThreshold = new SchemaBoolean(overLimit),
            };
            long totalScore = Math.Max(outOfRange, earlierChecks > 0 || overLimit ? 100 : 0);
            List<string> fraudTypes = new List<string>();
            if (earlierChecks > 0) fraudTypes.Add("Duplicate");
            if (overLimit) fraudTypes.Add("MaxAmountThreshold");
            if (outOfRange >= SUSPECT_SCORE) fraudTypes.Add("AmountOutOfRange");

            string taskId = (++lastId).ToString();
            tasks[taskId] = new FraudCheckResponseType
            {
                Error = Error(OK, ""),
                TaskID = new SchemaString(taskId),
                DocumentName = new SchemaString(document.DocumentName.Value),
                TotalScore = new SchemaLong(totalScore),
                Suspect = new SuspectType { Value = new SchemaBoolean(totalScore >= SUSPECT_SCORE), FraudType = new SchemaString(string.Join(",", fraudTypes)) },
                AnalyzersScores = scores,
            };
            return new Response { Error = Error(OK, ""), TaskID = new SchemaString(taskId) };
        }

        /// <summary>The largest amount the base profile accepts.</summary>
        static double ProfileLimit(string profile)
        {
            switch (profile)
            {
                case "PersonalDefaultProfile": return 5000;
                case "BusinessDefaultProfile": return 50000;
                default: return 10000;
            }
        }

        static ErrorType Error(long code, string description)
        {
            return new ErrorType { Value = new SchemaLong(code), Description = new SchemaString(description) };
        }
    }
}
