using Vision.CheckImaging.Interface.MICR;

namespace Vision.CheckImaging.Interface
{
    /// <summary>
    /// Read-only split of a MICR line into its fields. Fields are computed once, in the
    /// constructor.
    /// </summary>
    public class MICRInfo
    {
        private string _micrLine;
        private string _checkNum, _routingNum, _accountNum, _auxOnUs, _onUs;

        /// <summary>
        /// The serial number of the check.
        /// </summary>
        public string CheckNumber
        {
            get
            {
                return _checkNum;
            }
        }
        /// <summary>
        /// The routing number of the check.
        /// </summary>
        public string RoutingNumber
        {
            get
            {
                return _routingNum;
            }
        }
        /// <summary>
        /// The account number of the check.
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return _accountNum;
            }
        }
        /// <summary>
        /// This should typically be the external processing code (EPC)
        /// </summary>
        public string AusOnUs
        {
            get
            {
                return _auxOnUs;
            }
        }
        /// <summary>
        /// This should typically be the check number.
        /// </summary>
        public string OnUs
        {
            get
            {
                return _onUs;
            }
        }

        /// <summary>
        /// MICRMap throws InvalidOperationException for a null or blank line. Parse errors inside
        /// MICRMap are swallowed and leave the affected fields empty.
        /// </summary>
        public MICRInfo(string micrLine)
        {
            _micrLine = micrLine;
            MICRMap map = new MICRMap(_micrLine);
            this._checkNum = map.SerialNumber;
            this._routingNum = map.RoutingTransit;
            this._accountNum = map.AccountNumber;
            this._auxOnUs = map.AuxOnUs;
            this._onUs = map.OnUs;
        }
    }
}
