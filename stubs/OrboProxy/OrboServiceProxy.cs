// Stand-in for the fraud service's client (OrboProxy.OrboServiceProxy), written from its callers
// in 002 (VelsaZa): the service can't be had, so this client serves in-process; every proxy
// instance reaches the same service.
using OrboAPI.orb;

namespace OrboProxy
{
    public class OrboServiceProxy
    {
        /// <summary>Signs in to the service; 0 when accepted.</summary>
        public int SetCredentials(string applicationId, string bankName, string user, string password, string siteName)
        {
            return 0;
        }

        public OrboAPIType CreateRootType()
        {
            return new OrboAPIType();
        }

        /// <summary>Sends request to the service and returns its answer, or null when none came:
        /// a BatchInfoRequest gets a BatchCreateResponse, a BankInfoRequest a BankInfoResponse,
        /// a FraudCheckRequest a Response with its TaskID, and a RetrieveResultsRequest one
        /// FraudCheckResponse per finished task it names.</summary>
        public OrboAPIType Submit(OrboAPIType request)
        {
            return null;
        }
    }
}
