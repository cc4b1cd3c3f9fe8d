/*
 * Connects callers to a recognition engine and a fraud engine. Callers pass check images and XML
 * parameters, which are queued as requests on IquaRecoQueues or FraudQueues; results come back
 * either by document id or in whatever order they arrive. The synchronous methods queue a request
 * and then poll the matching queue with Thread.Sleep until a result appears. When FailedToConnect
 * is set, the recognition paths skip the engine and return a prebuilt error 10099 XML, or queue it
 * as the result. The constructor reads the configuration before the queues are built. OrboStartup
 * flushes state and runs RunningReco under RunningRecoLock, and OrboShutdown raises EmergencyStop
 * and closes the engine.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using OrboInfra;
using OrboInfra.Results;
using OrboAPI;
using OrboProxy;

using System.Xml.Serialization;

using System.Collections.Generic;

namespace OrboMain
{
    public partial class VelsaZa
    {
        /// <summary>
        /// Written only through the BgWorker property below.
        /// </summary>
        private BackgroundWorker m_Bw;


        object LockThreadHere = new object();
        private FileInfo LogFile;

        private object obj_PrintThis = new object();
        private bool b7_2___XV__OR__Higher;
        /// <summary>
        /// Created on first use in UpdatePortalRef; OrboShutdown closes it through its own file
        /// descriptor.
        /// </summary>
        private OrboInfra.Orbocar OnlineOrboInst;
        private int CurrentDPM;
        private int CurrentHWM;
        private int CurrentLWM;
        /// <summary>
        /// OrboHasItems counts a positive value here as work still in progress, even when both
        /// queues are empty.
        /// </summary>
        private int CurrentWM;
        /// <summary>
        /// OrboShutdown and OrboPrimer interrupt this thread when it is sleeping, waiting or
        /// suspended, so it wakes and sees the new state.
        /// </summary>
        private Thread OrboEngineThread;
        private Thread OrboFraudEngineThread;
        /// <summary>
        /// OrboShutdown interrupts this thread when it is in WaitSleepJoin.
        /// </summary>
        private Thread OrboFraudRecieveThread;
        /// <summary>
        /// OrboIsEngineAlive returns this flag, OrboPrimer starts a new RunningReco thread only
        /// while it is false, and OrboStartup resets it to false.
        /// </summary>
        private bool InProcess;
        private s_engine_info engine_info;
        private s_license_info license_info;
        /// <summary>
        /// ManagedReco chooses between the two paths in UpdatePortalRef and OrboSendSync.
        /// </summary>
        private s_config_file GlobalConfigFile = new s_config_file();
        /// <summary>
        /// Cleared with the queues by OrboStartup, OrboShutdown and OrboClear.
        /// </summary>
        private Hashtable TransitHash = new Hashtable();
        private Hashtable ProfilesHash;
        private int locationL;
        private int locationT;
        private int locationB;
        private int locationR;
        private int[] thresh = new int[136];
        private int RearValueOverride = 9;
        private StreamWriter m_logstream;
        private XmlDocument XMLOutput;
        private bool OutputLogOpen;
        /// <summary>
        /// Set on every pass of OrboShutdown and cleared again by OrboStartup.
        /// </summary>
        private bool EmergencyStop;
        private bool PayorEnabled;
        private bool PayorEnabledOverRide;
        private bool RearOverride;
        private bool DateOverRide;
        /// <summary>
        /// The teller and branch names start from the Windows session and machine.
        /// InternalFraudSend overwrites them with the values in SourceInformation, and
        /// UpdatePortalRef then writes the current values into each managed reference entry.
        /// </summary>
        private string sMachineName = Environment.MachineName;
        private string sTellerName = Environment.UserName;
        private string sBranchName = Environment.UserDomainName + "-" + Environment.MachineName;
        private string sLocalUserPassword = "";
        private string G6BankName = Environment.UserDomainName;
        private string G6BranchOrSiteName = System.Net.Dns.GetHostAddresses("localhost").ToString();
        private TimeSpan duration_default = new TimeSpan(0, 0, 15);
        private string CurrentBatchID = "0";
        private string CurrentBatchName = "";
        /// <summary>
        /// Makes calls to RunningReco from OrboSendAsyncFrontOnly and OrboStartup run one at a
        /// time.
        /// </summary>
        private object RunningRecoLock = new object();


        /// <summary>
        /// Recognition request and result queue. It shares this instance with FraudQueues, and both
        /// are built in the constructor.
        /// </summary>
        private OrboBridgeQueues IquaRecoQueues;

        /// <summary>
        /// Once true, the recognition send methods stop queueing work and answer with error 10099,
        /// and OrboRecvByDocID stops waiting.
        /// </summary>
        private bool FailedToConnect;
        private OrboBridgeQueues FraudQueues;

        private string[] OnUsRoutingList = new string[1000];
        private string OnUsRoutingString = "";
        private List<string> FraudTransitList = new List<string>();
        private Hashtable FraudTransitHash = new Hashtable();
        private string GlobalBankID = "";
        private object obj_FraudTransitList = new object();
        private object obj_FraudTransitHash = new object();
        private object obj_duration_default = new object();

        private bool Absolute;
        private bool IgnoreForgery;
        private bool IgnoreCounterfeit;
        private bool IgnoreAmountDiscrepancy;
        private bool IgnorePayeeMatching;
        private bool IgnorePAD;
        private bool IgnoreMaxAmtThreshold;
        private bool IgnoreAmtOutOfRange;
        private bool IgnoreSerialOutOfRange;
        private bool IgnoreDuplicate;
        private bool IgnoreMicrMatching;
        private bool IgnoreSerialNumberMatching;

        private OrboProxy.OrboServiceProxy s_OrboProxySend;
        private OrboProxy.OrboServiceProxy s_OrboProxyRecv;
        private bool debug_mode;

        /// <summary>
        /// Write-only; there is no getter.
        /// </summary>
        public BackgroundWorker BgWorker
        {
            set
            {
                this.m_Bw = value;
            }
        }


        /// <summary>
        /// The configuration is read first, so GlobalConfigFile is filled before either queue
        /// object exists. Both queues are given this instance.
        /// </summary>
        public VelsaZa()
        {
            ReadConfigurationFile();

            IquaRecoQueues = new OrboBridgeQueues(this);
            FraudQueues = new OrboBridgeQueues(this);
        }

        /// <summary>
        /// Returns -1 for null or empty input. Otherwise it writes the input to a temporary .ref
        /// file in the current working directory, hands the file to orbocar_updateref_DB and
        /// returns that call's code. The file is deleted only when the code is 0.
        /// </summary>
        public int UpdatePortalRef(string inputfile)
        {
            // The engine object is created lazily here, so this method works even if nothing else
            // has created it yet.
            if (OnlineOrboInst == null)
            {
                OnlineOrboInst = new OrboInfra.Orbocar();

            }
            PrintThis(0, -1, "Beginning of UpdatePortalRef");
            PrintThis(0, -1, ("Actual Inputfile = " + inputfile));
            int returnCode = 0;
            // This check runs after the input has already been logged, so a null value shows up in
            // the log as an empty name.
            if ((inputfile == null) || inputfile == "")
                return -1;
            PrintThis(0, -1, ("PastInputCheck"));
            // In managed mode the input is split into entries on ';', and each entry gets the
            // branch and teller suffix. Otherwise the text is passed through verbatim.
            if (GlobalConfigFile.ManagedReco)
            {
                PrintThis(0, -1, "IntoManagedReco");
                try
                {
                    int location = 0;
                    // Ends in a newline, so each entry written below takes two lines: the entry
                    // with its suffix, then a line holding only ';'.
                    string finalize = " Wt=0 BN=" + sBranchName + " TN=" + sTellerName + " FN=car" + "\n";
                    string entry = null;
                    // A GUID string is 36 characters; with its dashes removed it is 32 hex digits,
                    // and Remove(12) keeps the first 12, giving names like updateportalref + 12
                    // hex digits + .ref.
                    string myguid = System.Guid.NewGuid().ToString();
                    myguid = myguid.Replace("-", "");
                    myguid = myguid.Remove(12);

                    string Filename = "updateportalref" + myguid + ".ref";

                    PrintThis(0, -1, ("Filename = " + Filename));
                    // A relative name, so the file is created in the process's current directory.
                    System.IO.StreamWriter nstream = new System.IO.StreamWriter(Filename);
                    // Worked trace for "A;B": location 1, "A" is written and the input becomes
                    // "B". Since "B" has no ';', one is appended and continue jumps to the while
                    // test. The next pass writes "B" and leaves "", which ends the loop. Input
                    // ";;" writes two entries with empty names.
                    do
                    {
                        location = 0;
                        if (inputfile.Contains(";"))
                            location = inputfile.IndexOf(";");
                        else
                        {
                            // Without this append, a last entry with no ';' would never be
                            // written; continue goes straight to the while condition, which is
                            // still true.
                            inputfile += ";";
                            continue;
                        }
                        entry = inputfile.Substring(0, location);
                        nstream.WriteLine(entry + finalize + ";");
                        // Removes the entry and its ';' so the next pass starts at the following
                        // entry.
                        inputfile = inputfile.Remove(0, location + 1);
                    }
                    while (inputfile != "");

                    nstream.Flush();
                    nstream.Close();
                    PrintThis(0, -1, ("Made it this far Sam"));
                    PrintThis(0, -1, ("sending into orbocapi.dll the following file location:  " + Filename));

                    // The file name, not its contents, goes to the engine, so the file must be
                    // flushed and closed before this point.
                    returnCode = OnlineOrboInst.orbocar_updateref_DB(Filename);
                    // On a nonzero code the file is left on disk.
                    if (returnCode == 0)
                    { File.Delete(Filename); }
                    PrintThis(2, returnCode, ("Orbocar_UpdateRefDB came back with RC = " + returnCode));
                }
                catch (Exception e)
                {
                    // An exception is only logged here. returnCode keeps its last value, which is
                    // still 0 if the engine call was never reached.
                    PrintThis(0, -1, ("Exception Caught at Updating Reference file with ManagedMode on " + (e.InnerException ?? e).ToString()));
                    PrintThis(0, -1, "BranchName = " + sBranchName + ": Teller Name = " + sTellerName);
                }

            }
            else
            {


                // Same 12-hex-digit file naming as the managed branch.
                string myguid = System.Guid.NewGuid().ToString();
                myguid = myguid.Replace("-", "");
                myguid = myguid.Remove(12);
                string Filename = "updateportalref" + myguid + ".ref";
                PrintThis(0, -1, ("Inside NonManagedReco case, and  Filename = " + Filename));


                System.IO.StreamWriter nstream = new System.IO.StreamWriter(Filename);
                // Written with Write, not WriteLine, so the caller's text reaches the engine
                // unchanged.
                nstream.Write(inputfile);
                nstream.Flush();
                nstream.Close();
                returnCode = OnlineOrboInst.orbocar_updateref_DB(Filename);
                if (returnCode == 0)
                { File.Delete(Filename); }
                PrintThis(2, returnCode, ("Orbocar_UpdateRefDB came back with RC = " + returnCode));
            }

            return returnCode;
        }


        /// <summary>
        /// Synchronous Reco
        /// </summary>
        public string OrboSendSync(string docId, byte[] frontImage, byte[] rearImage, string xmlParam)
        {
            // Recognition request that blocks until its result arrives. On an exception it logs
            // and returns an empty string.
            string returnResult = "";
            try
            {
                // When the connection has failed, the error XML goes straight back to the caller.
                // Nothing is queued, so no result is left behind for OrboRecvAsync.
                if (FailedToConnect)
                {
                    string sendResultMessage = "";
                    sendResultMessage = "<RecognitionResult><Request><DocID>" + docId + "</DocID><CarIcrSetId></CarIcrSetId><IqaSetId></IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10099</ErrorCode><ErrorMessage>No Engine is NOT Available - Failed to Connect.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                    return sendResultMessage;
                }
                // Unmanaged mode sends under a new internal id and rewrites that id back to the
                // caller's docId in the result. Managed mode uses docId directly.
                if (GlobalConfigFile.ManagedReco == false)
                {
                    string myguid = System.Guid.NewGuid().ToString();
                    myguid = myguid.Replace("-", "");
                    // Remove(31) drops the last of the 32 hex digits, leaving a 31-character id.
                    myguid = myguid.Remove(31);
                    InternalRecoSend(myguid, frontImage, rearImage, xmlParam, null, true);
                    returnResult = OrboRecvByDocID(myguid);
                    // String.Replace changes every occurrence of the internal id in the result
                    // text, not only the one inside DocID.
                    returnResult = returnResult.Replace(myguid, docId);
                }
                else
                {

                    InternalRecoSend(docId, frontImage, rearImage, xmlParam, null, true);
                    returnResult = OrboRecvByDocID(docId);
                }
                return returnResult;
            }
            catch (Exception e)
            {
                PrintThis(0, -1, ("Exception Caugh on SendSync, = " + e.Message));
                return returnResult;
            }
        }

        /// <summary>
        /// Orboreceive Sync
        /// </summary>
        public string OrboRecvByDocID(string docID)
        {
            // Polls every 75 ms with no time limit. Only a result for docID or FailedToConnect
            // ends the wait.
            string returnString = "";
            try
            {
                if (!IquaRecoQueues.HasResult(docID))
                {
                    do { Thread.Sleep(75); }
                    while ((FailedToConnect == false) && (IquaRecoQueues.HasResult(docID) == false));
                }
            }
            catch (Exception ex)
            {
                PrintThis(0, -1, (ex.Message + " " + ex.StackTrace));
            }
            // After a connection failure, a result that already arrived is still returned (taken
            // below). Only a missing result turns into the 10099 error.
            if (FailedToConnect)
            {
                if (!IquaRecoQueues.HasResult(docID))
                {
                    returnString = "<RecognitionResult><Request><DocID>" + docID + "</DocID><CarIcrSetId></CarIcrSetId><IqaSetId></IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10099</ErrorCode><ErrorMessage>No Engine is not Available - Failed to Connect.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                    return returnString;
                }

            }
            // Removes and returns the result for docID. A null result becomes an empty string, so
            // the caller never gets null.
            returnString = IquaRecoQueues.GetResult(docID);

            if (returnString == null)
            {
                returnString = "";
            }
            return returnString;
        }


        /// <summary>
        ///   Asynchronous Reco
        /// </summary>
        public int OrboSendAsync(string docId, byte[] frontImage, byte[] rearImage, string xmlParam)
        {
            // When disconnected, the error XML is stored as this docId's result. A later
            // OrboRecvByDocID or OrboRecvAsync then finds it. The method returns 0 either way.
            if (FailedToConnect)
            {
                string sendResultMessage = "";
                sendResultMessage = "<RecognitionResult><Request><DocID>" + docId + "</DocID><CarIcrSetId></CarIcrSetId><IqaSetId></IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10099</ErrorCode><ErrorMessage>No Engine is Available - Failed to Connect.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                System.Xml.XmlDocument xmlresults = new System.Xml.XmlDocument();
                xmlresults.LoadXml(sendResultMessage);
                IquaRecoQueues.PutResult(docId, xmlresults, false);
                return 0;
            }
            InternalRecoSend(docId, frontImage, rearImage, xmlParam, null, false);
            return 0;//success
        }
        /// <summary>
        /// Reads the request details out of xmlParam, decides minimalPayee from the document type,
        /// and queues a 20-slot positional array on FraudQueues. A malformed xmlParam makes LoadXml
        /// throw out to the caller.
        /// </summary>
        private void InternalFraudSend(string docID, byte[] frontImage, byte[] rearImage, string xmlParam, bool isSync, string XMLDoc)
        {
            string Sbankname = "";
            string branchname = "";
            string tellername = "";
            string scannermodel = "";
            string Scannerlocation = "";
            string micr_t = "";
            string micr_a = "";
            string micr_r = "";
            string docType = "";
            string recoVersion = "";
            string amount = "";
            string micr_string = "";
            string micr_aux = "";

            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.LoadXml(xmlParam);
            // Only the direct children of the root element named SourceInformation, MicrBuffer and
            // ImageInformation are read; any other element is skipped. Names are matched
            // case-sensitively.
            foreach (XmlNode chield in XmlDoc.DocumentElement.ChildNodes)
            {
                string act_chield = chield.Name.ToString();
                switch (act_chield)
                {
                    case "SourceInformation":
                        if (chield.HasChildNodes == true)
                        {
                            foreach (XmlNode subchield in chield)
                            {
                                string act_source = subchield.Name.ToString();
                                switch (act_source)
                                {
                                    case "BankName":
                                        // An element with no children, as in <BankName/>, leaves
                                        // the value as "". When an element repeats, the last one
                                        // wins.
                                        if (subchield.HasChildNodes.Equals(true)) Sbankname = subchield.InnerText;
                                        break;
                                    case "BranchName":
                                        // Besides the local copy, the branch and teller names
                                        // overwrite the instance fields, which changes the suffix
                                        // that UpdatePortalRef writes later.
                                        if (subchield.HasChildNodes.Equals(true)) { branchname = subchield.InnerText; this.sBranchName = branchname; }
                                        break;
                                    case "TellerName":
                                        if (subchield.HasChildNodes.Equals(true)) { tellername = subchield.InnerText; this.sTellerName = tellername; }
                                        break;
                                    case "ScannerModel":
                                        if (subchield.HasChildNodes.Equals(true)) scannermodel = subchield.InnerText;
                                        break;
                                    case "Location":
                                        if (subchield.HasChildNodes.Equals(true)) Scannerlocation = subchield.InnerText;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        break;

                    case "MicrBuffer":
                        if (chield.HasChildNodes == true)
                        {
                            foreach (XmlNode subchield in chield)
                            {
                                string act_source = subchield.Name.ToString();
                                switch (act_source)
                                {
                                    case "TC":
                                        if (subchield.HasChildNodes.Equals(true)) micr_t = subchield.InnerText;
                                        break;
                                    case "AN":
                                        if (subchield.HasChildNodes.Equals(true)) micr_a = subchield.InnerText;
                                        break;
                                    case "RT":
                                        if (subchield.HasChildNodes.Equals(true)) micr_r = subchield.InnerText;
                                        break;
                                    case "AUX":
                                        if (subchield.HasChildNodes.Equals(true)) micr_aux = subchield.InnerText;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        break;
                    case "ImageInformation":
                        if (chield.HasChildNodes == true)
                        {
                            foreach (XmlNode subchield in chield)
                            {
                                string act_source = subchield.Name.ToString();
                                switch (act_source)
                                {
                                    case "DocumentType":
                                        if (subchield.HasChildNodes.Equals(true)) docType = subchield.InnerText;
                                        break;
                                    case "Amount":
                                        if (subchield.HasChildNodes.Equals(true)) amount = subchield.InnerText;
                                        break;
                                    case "RecoVersion":
                                        if (subchield.HasChildNodes.Equals(true)) recoVersion = subchield.InnerText;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            // True for the five listed types, and for any type containing "Check"
            // (case-sensitive). An empty or unknown type stays false.
            bool minimalPayee = false;
            switch (docType)
            {
                case "Personal":
                    minimalPayee = true;
                    break;
                case "Business":
                    minimalPayee = true;
                    break;
                case "PAD":
                    minimalPayee = true;
                    break;
                case "MoneyOrder":
                    minimalPayee = true;
                    break;
                case "CashierCheck":
                    minimalPayee = true;
                    break;
                default:
                    break;
            }
            if (docType.Contains("Check")) minimalPayee = true;
            // The queued id starts with the teller name, e.g. teller "T1" and docID "abc" become
            // "T1abc".
            docID = tellername + docID;
            // Routing, TC, AUX and account are joined with dots. For example, RT "111", TC "222",
            // no AUX and AN "333" give "111..333" with "222" in between, i.e. "111.222..333".
            micr_string = micr_r + "." + micr_t + "." + micr_aux + "." + micr_a;
            // The slot order is the contract with the fraud queue: 0 id, 1-2 images, 3 raw XML, 4
            // sync flag, 5 minimalPayee, 6-10 source details, 11 joined MICR, 12-15 the separate
            // MICR parts, 16-18 image details, 19 XMLDoc.
            ArrayList dataArray = new ArrayList();
            dataArray.Insert(0, docID);
            dataArray.Insert(1, frontImage);
            dataArray.Insert(2, rearImage);
            dataArray.Insert(3, xmlParam);
            dataArray.Insert(4, isSync);
            dataArray.Insert(5, minimalPayee);
            dataArray.Insert(6, Sbankname);
            dataArray.Insert(7, branchname);
            dataArray.Insert(8, tellername);
            dataArray.Insert(9, scannermodel);
            dataArray.Insert(10, Scannerlocation);
            dataArray.Insert(11, micr_string);
            dataArray.Insert(12, micr_r);
            dataArray.Insert(13, micr_a);
            dataArray.Insert(14, micr_t);
            dataArray.Insert(15, micr_aux);
            dataArray.Insert(16, docType);
            dataArray.Insert(17, recoVersion);
            dataArray.Insert(18, amount);
            dataArray.Insert(19, XMLDoc);
            FraudQueues.PutRequest(dataArray);
        }


        /// <summary>
        /// Fraud request with no extra document in slot 19, which is null.
        /// </summary>
        private void InternalFraudSend_non_Car(string docID, byte[] frontImage, byte[] rearImage, string xmlParam, bool isSync)
        {
            InternalFraudSend(docID, frontImage, rearImage, xmlParam, isSync, null);
        }


        /// <summary>
        /// Polls every second until a result for docID exists. This loop never checks
        /// FailedToConnect. A null result comes back as "".
        /// </summary>
        private string OrboFraudRecvByDocID(string docID)
        {
            try
            {
                if (FraudQueues.HasResult(docID) == false)
                    do
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    while (FraudQueues.HasResult(docID) == false);
            }
            catch (Exception e)
            {
                PrintThis(0, -1, "Error in OrboFraudRecvByDocID: " + e.Message + " " + e.StackTrace);
            }
            string returnString = FraudQueues.GetResult(docID);
            if (returnString == null)
            { returnString = ""; }
            return returnString;
        }


        /// <summary>
        /// Queues a front-image-only recognition request and then runs RunningReco on the caller's
        /// thread. Both the normal path and the disconnected path return 0.
        /// </summary>
        public int OrboSendAsyncFrontOnly(string docId, byte[] frontImage, string micr, string sorter, string bankname, string scanner, string reference, string CarIcrSetID, string IqaSetId, int sign)
        {
            ArrayList dataArray = new ArrayList();
            if (OutputLogOpen)
                PrintThis(2, -1, "Starting RecognizeAsyncFrontOnly Portion");
            if (OutputLogOpen)
                PrintThis(2, -1, "Starting RecognizeRequest submissions");

            // The queue reads these 14 slots by position. The docId fills slots 0, 2 and 3, the
            // front image slot 1, MICR 4, scanner 5, sorter 6, bank name 7, IQA set 8, CAR/ICR set
            // 9, sign 10, the sync flag 11 (false: the result goes to OrboRecvAsync), the
            // force-MICR flag 12 and the reference 13, where ProcessItem reads them.
            dataArray.Clear();
            dataArray.Insert(0, docId);
            dataArray.Insert(1, frontImage);
            dataArray.Insert(2, docId);
            dataArray.Insert(3, docId);
            dataArray.Insert(4, micr);
            dataArray.Insert(5, scanner);
            dataArray.Insert(6, sorter);
            dataArray.Insert(7, bankname);
            dataArray.Insert(8, IqaSetId);
            dataArray.Insert(9, CarIcrSetID);
            dataArray.Insert(10, sign);
            dataArray.Insert(11, false);
            dataArray.Insert(12, false);
            dataArray.Insert(13, reference);
            if (OutputLogOpen)
                PrintThis(2, -1, "Starting IncomingQue adding");

            // The array is already built, but when disconnected it is never queued; the 10099
            // error goes in as this docId's result instead.
            if (FailedToConnect)
            {
                string sendResultMessage = "";
                sendResultMessage = "<RecognitionResult><Request><DocID>" + docId + "</DocID><CarIcrSetId></CarIcrSetId><IqaSetId></IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10099</ErrorCode><ErrorMessage>No Engine is NOT Available - Failed to Connect.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                System.Xml.XmlDocument xmlresults = new System.Xml.XmlDocument();
                xmlresults.LoadXml(sendResultMessage);
                IquaRecoQueues.PutResult(docId, xmlresults, false);
                return 0;
            }

            IquaRecoQueues.PutRequest(dataArray);
            if (OutputLogOpen)
                PrintThis(2, -1, "Finished IncomingQue adding");


            // Holding RunningRecoLock keeps this call from overlapping the RunningReco call in
            // OrboStartup.
            lock (RunningRecoLock)
            {
                RunningReco();
            }

            return 0;
        }


        /// <summary>
        /// Same request as OrboSendAsyncFrontOnly, with the image read from a file path and the
        /// sign fixed at 0. The reco loop is started on a new thread instead of being called under
        /// RunningRecoLock.
        /// </summary>
        public void OrboSendAsyncFrontOnlyFromFile(string docId, string s_frontImage, string micr, string sorter, string bankname, string scanner, string reference, string CarIcrSetID, string IqaSetId)
        {
            int sign = 0;
            Thread runningThread = new Thread(new ThreadStart(RunningReco));
            ArrayList dataArray = new ArrayList();
            FileInfo fi = new FileInfo(s_frontImage);
            // The whole file is read with one Read call into a buffer sized from its length. A
            // missing file throws from OpenRead to the caller.
            FileStream fs = fi.OpenRead();
            byte[] frontImage = new byte[fi.Length];
            fs.Read(frontImage, 0, (int)fi.Length);
            fs.Close();

            if (OutputLogOpen)
                PrintThis(2, -1, "Starting RecognizeAsyncFrontOnly Portion");
            if (OutputLogOpen)
                PrintThis(2, -1, "Starting RecognizeRequest submissions");

            dataArray.Clear();
            dataArray.Insert(0, docId);
            dataArray.Insert(1, frontImage);
            dataArray.Insert(2, docId);
            dataArray.Insert(3, docId);
            dataArray.Insert(4, micr);
            dataArray.Insert(5, scanner);
            dataArray.Insert(6, sorter);
            dataArray.Insert(7, bankname);
            dataArray.Insert(8, IqaSetId);
            dataArray.Insert(9, CarIcrSetID);
            dataArray.Insert(10, sign);
            dataArray.Insert(11, false);
            dataArray.Insert(12, false);
            dataArray.Insert(13, reference);
            if (OutputLogOpen)
                PrintThis(2, -1, "Starting IncomingQue adding");

            if (FailedToConnect)
            {
                string sendResultMessage = "";
                sendResultMessage = "<RecognitionResult><Request><DocID>" + docId + "</DocID><CarIcrSetId></CarIcrSetId><IqaSetId></IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10099</ErrorCode><ErrorMessage>No Engine is NOT Available - Failed to Connect.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                System.Xml.XmlDocument xmlresults = new System.Xml.XmlDocument();
                xmlresults.LoadXml(sendResultMessage);
                IquaRecoQueues.PutResult(docId, xmlresults, false);
                return;
            }

            IquaRecoQueues.PutRequest(dataArray);
            if (OutputLogOpen)
                PrintThis(2, -1, "About to Start OrboEngineThread, Inprocess = " + InProcess.ToString());

            if (OutputLogOpen)
                PrintThis(2, -1, "About to Start RunningThread, Inprocess = " + InProcess.ToString());
            // runningThread was created at the top of this call and is still Unstarted here, so
            // this test passes and the thread starts every time this line is reached.
            if (runningThread.ThreadState.Equals(System.Threading.ThreadState.Running) == false)
                runningThread.Start();
            return;
        }



        /// <summary>
        /// Returns the next available recognition result, whatever its document. After about 1.3 s
        /// with no results it returns error 10055 (nothing queued) or 10056 (requests still
        /// pending).
        /// </summary>
        public string OrboRecvAsync()
        {
            bool success = false;
            bool foundResult = true;
            string returnString = "";
            do
            {
                // Reset on each pass of the outer loop, so every retry gets its own wait period.
                int internalCounter = 0;
                try
                {
                    if (IquaRecoQueues.HasResults() == false)
                    {
                        do
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(75);
                                internalCounter++;

                            }
                            catch (Exception ex) { PrintThis(0, -1, (ex.Message + " " + ex.StackTrace)); }

                            // The counter passes 16 after 17 sleeps, about 17 × 75 = 1275 ms.
                            // success then means the wait timed out, not that a result was found.
                            if (internalCounter > 16)
                            {
                                if (!IquaRecoQueues.HasResults())
                                {
                                    success = true;
                                    break;
                                }
                            }
                        }
                        while (IquaRecoQueues.HasResults() == false);
                    }
                }
                catch (Exception e)
                {
                    PrintThis(0, -1, (e.Message + " " + e.StackTrace));
                }

                // While disconnected, a result that already arrived is returned first (taken
                // below). Otherwise the caller gets the 10099 error with DocID 0.
                if (FailedToConnect)
                {
                    if (!IquaRecoQueues.HasResults())
                    {
                        returnString = "<RecognitionResult><Request><DocID>" + "0" + "</DocID><CarIcrSetId></CarIcrSetId><IqaSetId></IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10099</ErrorCode><ErrorMessage>No Engine is NOT Available - Failed to Connect.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                        return returnString;
                    }

                }
                // The two codes tell the caller whether work is still queued: 10056 means requests
                // are pending but nothing has finished yet.
                if (success == true)
                {
                    if ((IquaRecoQueues.HasRequests() == false) && (IquaRecoQueues.HasResults() == false))
                    {
                        returnString = "<RecognitionResult><Request><DocID>" + "0" + "</DocID><CarIcrSetId>" + "999" + "</CarIcrSetId><IqaSetId>" + "999" + "</IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10055</ErrorCode><ErrorMessage>No response results are available.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                    }
                    else if ((IquaRecoQueues.HasResults() == false) && (IquaRecoQueues.HasRequests() == true))
                    {
                        returnString = "<RecognitionResult><Request><DocID>" + "0" + "</DocID><CarIcrSetId>" + "999" + "</CarIcrSetId><IqaSetId>" + "999" + "</IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>10056</ErrorCode><ErrorMessage>No response results are available.</ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>";
                    }
                }
                else
                {
                    // GetResult(null) takes whichever result is available. A null return sends the
                    // loop back to wait again.
                    returnString = IquaRecoQueues.GetResult(null);
                }

                if (returnString == null)
                {
                    foundResult = false;
                    PrintThis(0, -1, "Couldn't find valid result in hashtable");
                }
                else
                {
                    foundResult = true;
                }
            }
            while (foundResult == false);
            return returnString;
        }


        /// <summary>
        /// Reports only the InProcess flag; the engine itself is not checked.
        /// </summary>
        public bool OrboIsEngineAlive()
        {
            return InProcess;
        }


        /// <summary>
        /// True while the engine reports a positive CurrentWM, or either recognition queue is not
        /// empty.
        /// </summary>
        public bool OrboHasItems()
        {
            bool returnValue = false;

            if (CurrentWM > 0)
                returnValue = true;
            else if (IquaRecoQueues.HasResults())
                returnValue = true;
            else if (IquaRecoQueues.HasRequests())
                returnValue = true;
            else
                returnValue = false;

            return returnValue;
        }
        public string OrboFraudSendSync(string docId, byte[] frontImage, byte[] rearImage, string xmlParam)
        {
            // The fraud runner is started before the request is queued.
            RunningFraud();

            // The wait uses the caller's docId: InternalFraudSend queues the request with the teller
            // name in front of it, and ConvertFraudResult removes it from the result's name.
            InternalFraudSend_non_Car(docId, frontImage, rearImage, xmlParam, true);

            // Blocks with no timeout until the fraud result for this docId arrives.
            return OrboFraudRecvByDocID(docId);
        }

        /// <summary>
        /// Queues the request under a new 31-character id that is never returned. The result can
        /// only be taken through OrboFraudRecvAsync, in arrival order.
        /// </summary>
        public void OrboFraudSendAsync(string docId, byte[] frontImage, byte[] rearImage, string xmlParam)
        {
            RunningFraud();
            string myguid = System.Guid.NewGuid().ToString();
            myguid = myguid.Replace("-", "");
            myguid = myguid.Remove(31);
            InternalFraudSend_non_Car(myguid, frontImage, rearImage, xmlParam, false);
        }

        /// <summary>
        /// Polls every 500 ms with no time limit and no FailedToConnect check, then takes any fraud
        /// result. A null result restarts the wait.
        /// </summary>
        public string OrboFraudRecvAsync()
        {
            bool foundResult = true;
            string returnString = "";
            do
            {
                try
                {
                    if (FraudQueues.HasResults() == false)
                    {
                        do
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(500);
                            }
                            catch (Exception e)
                            {
                                PrintThis(0, -1, (e.Message + " " + e.StackTrace));
                            }
                        }
                        while (FraudQueues.HasResults() == false);
                    }
                }
                catch (Exception e)
                {
                    PrintThis(0, -1, (e.Message + " " + e.StackTrace));
                }
                returnString = FraudQueues.GetResult(null);
                if (returnString == null)
                {
                    foundResult = false;
                    PrintThis(0, -1, "Couldn't find valid Fraud result in hashtable");
                }
                else
                {
                    foundResult = true;
                }
            }
            while (foundResult == false);
            return returnString;
        }




        public void OrboShutdown()
        {
            // The cleanup runs four times, with a one-second sleep each time, so shutdown takes at
            // least about four seconds. Work that lands in the queues during one pass is flushed
            // on the next.
            int internalCounter = 0;
            do
            {
                this.EmergencyStop = true;
                IquaRecoQueues.FlushResults();
                IquaRecoQueues.FlushRequests();
                this.TransitHash.Clear();
                internalCounter++;
                // Only an engine thread that is sleeping, waiting or suspended is interrupted. A
                // running one is left to see EmergencyStop by itself.
                if ((OrboEngineThread != null) && (OrboEngineThread.IsAlive))
                {
                    if ((OrboEngineThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin)
                         || (OrboEngineThread.ThreadState == System.Threading.ThreadState.Suspended))
                    {
                        OrboEngineThread.Interrupt();
                    }
                }
                System.Threading.Thread.Sleep(1000);
                try
                {
                    // Runs on each pass. A failure is logged only while the output log is open,
                    // and a null OnlineOrboInst ends up in this same catch.
                    OnlineOrboInst.orbocar_close(OnlineOrboInst.GetFd());
                }
                catch (Exception e)
                {
                    if (this.OutputLogOpen)
                        PrintThis(0, -1, ("Orbocar Close failed in Shutdown routine + " + e));
                }
            } while (internalCounter < 4);
            // The fraud sender sees EmergencyStop within its 500 ms poll; the receiver may sleep
            // SleepOnShutdown between drains, so it is woken to see it.
            if ((OrboFraudRecieveThread != null) && (OrboFraudRecieveThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
            {
                OrboFraudRecieveThread.Interrupt();
            }

        }

        /// <summary>
        /// Wakes a blocked engine thread and starts RunningReco on a new thread, but only while
        /// InProcess is false.
        /// </summary>
        public void OrboPrimer()
        {
            Thread runningThread = new Thread(new ThreadStart(this.RunningReco));
            PrintThis(2, -1, "About to Start OrboEngineThread, Inprocess = " + InProcess.ToString());
            if ((OrboEngineThread != null) && (OrboEngineThread.IsAlive))
            {
                if ((OrboEngineThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin)
                     || (OrboEngineThread.ThreadState == System.Threading.ThreadState.Suspended))
                {
                    OrboEngineThread.Interrupt();
                }
            }
            PrintThis(2, -1, "About to Start RunningThread, Inprocess = " + InProcess.ToString());
            if (!InProcess)
            {
                // The thread was just created, so IsAlive is false and this test passes whenever
                // InProcess is false.
                if (!runningThread.IsAlive)
                    runningThread.Start();
            }
        }
        /// <summary>
        /// Resets the queues and flags before any work runs, waits 250 ms, clears leftover engine
        /// processes in distributed mode, and then runs RunningReco on the caller's thread under
        /// RunningRecoLock.
        /// </summary>
        public void OrboStartup(eEnvironment env)
        {
            IquaRecoQueues.FlushRequests();
            IquaRecoQueues.FlushResults();
            this.TransitHash.Clear();
            EmergencyStop = false;
            InProcess = false;
            System.Threading.Thread.Sleep(250);
            // In distributed mode, engine-related processes left on this machine are killed before
            // starting: those whose names begin with "ntcar", "A2iARCPg" or "p_".
            if (IsOrboDistributed(env))
            {
                Process[] processes = Process.GetProcesses();

                foreach (Process process in processes)
                {
                    if (process.ProcessName.StartsWith("ntcar"))
                    {
                        process.Kill();
                    }
                }
                // The process list is taken again after the first round of kills, so the second
                // round works from a fresh snapshot.
                processes = Process.GetProcesses();
                foreach (Process process in processes)
                {

                    if (process.ProcessName.StartsWith("A2iARCPg"))
                    {
                        process.Kill();
                    }
                    else if (process.ProcessName.StartsWith("p_"))
                    {
                        process.Kill();
                    }
                }
            }
            lock (RunningRecoLock)
            {
                RunningReco();
            }

        }

        /// <summary>
        /// Flushes requests and results twice, about three seconds in all. The second flush removes
        /// items that arrived during the sleeps.
        /// </summary>
        public void OrboClear()
        {
            System.Threading.Thread.Sleep(1000);
            IquaRecoQueues.FlushRequests();
            System.Threading.Thread.Sleep(1000);
            IquaRecoQueues.FlushResults();
            this.TransitHash.Clear();
            System.Threading.Thread.Sleep(1000);
            IquaRecoQueues.FlushRequests();
            IquaRecoQueues.FlushResults();
            this.TransitHash.Clear();
        }
    }
}
