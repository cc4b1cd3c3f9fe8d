using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Threading;

namespace OrboMain
{
    public partial class VelsaZa
    {
        /// <summary>
        /// Internal submit for IQUA reco. Not meant for public.
        /// </summary>
        /// <param name="docId">String of document id.</param>
        /// <param name="frontImage">byte buffer of front image.</param>
        /// <param name="rearImage">byte buffer of rear image.</param>
        /// <param name="xmlParam">xml configuration</param>
        /// <param name="CarIcrSetID">Set id for car</param>
        /// <param name="isSync">flag for synchronous invocation</param>
        private void InternalRecoSend(string docId, byte[] frontImage, byte[] rearImage, string xmlParam, string CarIcrSetID, bool isSync)
        {
            ArrayList RecognizeRequest = new ArrayList();

            PrintThis(5, -1, "Starting Internal Receive Message");
            PrintThis(9,
                -1,
                "InternalRecoSend: DocId = " + docId + " FrontImage buf length = " + frontImage.Length.ToString());

            //ADDED FOR XML PARSE
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs or external entities named in the caller's XML are never
            // fetched while loading.
            doc.XmlResolver = null;

            // Bare ampersands are not legal XML, so every '&' is escaped before parsing. This also
            // applies to ampersands that already start an entity, so "&lt;" reaches the parser as
            // "&amp;lt;" and is read back as literal text.
            xmlParam = xmlParam.Replace("&", "&amp;");
            doc.LoadXml(xmlParam);

            PrintThis(5, -1, "Starting ForEach XML outputting");
            // The request is a positional list that the engine reads by index: 0 is the document
            // id, 1 and 2 are the image buffers as inserted here, and ParseRecoXmlInput appends
            // slots 3 to 13. That method inserts at fixed indexes, so exactly these three entries
            // must be in place first.
            RecognizeRequest.Insert(0, docId);  
            RecognizeRequest.Insert(1, frontImage); 
            RecognizeRequest.Insert(2, rearImage);  
            ParseRecoXmlInput(ref RecognizeRequest, doc, isSync);

            // Queue the request before checking the engine thread. A thread that is woken or
            // started below will then find work waiting.
            IquaRecoQueues.PutRequest(RecognizeRequest);
            PrintThis(2, -1,"Finished putting into IncomingQue");

            // Serialises the check-and-start of the engine thread across callers, so that two
            // concurrent sends cannot each create one.
            lock (RunningRecoLock)
            {
                RunningReco();
            }
            
        }

        /// <summary>
        /// Parses the required xml nodes for reco invocation.
        /// </summary>
        /// <param name="RecognizeRequest">Arraylist containing all input parameters.</param>
        /// <param name="xmlparam">xml configuration</param>
        /// <param name="isSync">flag to indicate if sync invocation.</param>
        private void ParseRecoXmlInput(ref ArrayList RecognizeRequest, XmlDocument xmlparam, 
            bool isSync)
        {
            // Six slots in a fixed order, filled only when a MicrBuffer node is present: AUX, RT,
            // AN, TC, the magnetic MICR line, then the dotted MICR string. If no MicrBuffer node
            // appears, the list stays empty.
            ArrayList BufMicrInfo = new ArrayList();
            string strMagnMicr = null;
            string strTc = null;
            string strAn = null;
            string strRt = null;
            string strAux = null;
            string strMicr = null;
            string scannerName = null;
            string scannerType = null;
            string bankname = null;
            string profile = null;
            string carProfile = null;
            string dollarAmt = null;
            bool readMicrOnly = false;

            //Let's parse it.
            try
            {
                // Only direct children of the root are examined, and unknown element names are
                // ignored. If a name repeats, the last occurrence wins. RecoProfile and
                // CarIcrSetId both write carProfile, so whichever comes later in the document is
                // the one used.
                foreach (XmlNode node in xmlparam.DocumentElement.ChildNodes)
                {
                    string local_node = node.Name.ToString();
                    switch (local_node)
                    {
                        case "Reference":
                            if (node.HasChildNodes.Equals(true))
                            {
                                dollarAmt = node.InnerText;
                            }
                            bool isDouble = false;
                            double local_double = 0.0;
                            // When the Reference text parses as a number, it is rewritten with two
                            // decimals, which ProcessItem turns into cents; for example, "12.5"
                            // becomes "12.50" and then "1250". Text that does not parse is kept as
                            // it is, and dollarAmt stays null if the node is absent or empty.
                            isDouble = Double.TryParse(dollarAmt, out local_double);
                            if (isDouble)   dollarAmt = local_double.ToString("0.00");
                            break;

                        case "RecoProfile":
                            if (node.HasChildNodes.Equals(true))
                            {
                                carProfile = node.InnerText;
                            }
                            break;

                        case "IqaSetId":
                            PrintThis(8, -1,
                                        "Found IQUAPROFILE in sending XML");
                            if (node.HasChildNodes.Equals(true))
                            {
                                PrintThis(8, -1,
                                       "Found IQUA Profile ID = " + node.InnerText);
                                profile = node.InnerText;
                            }
                            break;

                        case "CarIcrSetId":
                            PrintThis(8, -1,
                                       "Found CARProfile in sending XML");
                            if (node.HasChildNodes.Equals(true))
                            {
                                PrintThis(8, -1,
                                       "Found CAR Profile ID = " + node.InnerText);
                                carProfile = node.InnerText;
                            }
                            break;

                        case "ReadMicr":
                            PrintThis(8, -1,
                                "Wants to read forced MICR");
                            if (node.HasChildNodes.Equals(true))
                            {
                                // This is a substring test on the raw inner XML, so any content
                                // containing "True" sets the flag. A lowercase "true" does not.
                                if (node.InnerXml.Contains("True"))
                                {
                                    readMicrOnly = true;
                                }
                            }
                            break;

                        case "MicrBuffer":
                            if (node.HasChildNodes.Equals(true))
                            {
                                foreach (XmlNode forcedMicrQuery in node)
                                {
                                    string local_forcedMicrquery = forcedMicrQuery.Name.ToString();
                                    switch (local_forcedMicrquery)
                                    {
                                        case "TC":
                                            if (forcedMicrQuery.HasChildNodes.Equals(true))
                                            {
                                                strTc = forcedMicrQuery.InnerText;
                                            }
                                            break;
                                        case "AN":
                                            if (forcedMicrQuery.HasChildNodes.Equals(true))
                                            {
                                                strAn = forcedMicrQuery.InnerText;
                                            }
                                            break;
                                        case "RT":
                                            if (forcedMicrQuery.HasChildNodes.Equals(true))
                                            {
                                                strRt = forcedMicrQuery.InnerText;
                                            }
                                            break;
                                        case "AUX":
                                            if (forcedMicrQuery.HasChildNodes.Equals(true))
                                            {
                                                strAux = forcedMicrQuery.InnerText;
                                            }
                                            break;
                                        case "MagnMicr":
                                            if (forcedMicrQuery.HasChildNodes.Equals(true))
                                            {
                                                strMagnMicr = forcedMicrQuery.InnerText;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            // Dotted form in RT.TC.AUX.AN order. A missing piece concatenates as
                            // empty, so RT "123", TC "45", no AUX and AN "678" give "123.45..678".
                            strMicr = strRt + "." + strTc + "."
                                + strAux + "." + strAn;
                            // A supplied MagnMicr takes precedence. Otherwise the line is built
                            // from the fields in AUX, RT, AN, TC order with their delimiters: AUX
                            // "9", RT "123", AN "456" and TC "7" give "X9XT123T456U7".
                            if (strMagnMicr == null)
                            {
                                strMagnMicr = "";
                                if (!String.IsNullOrEmpty(strAux))
                                {
                                    strMagnMicr += "X" + strAux + "X";
                                }

                                if (!String.IsNullOrEmpty(strRt))
                                {
                                    strMagnMicr += "T" + strRt + "T";
                                }

                                if (!String.IsNullOrEmpty(strAn))
                                {
                                    strMagnMicr += strAn + "U";
                                }

                                if (!String.IsNullOrEmpty(strTc))
                                {
                                    strMagnMicr += strTc;
                                }
                            }
                            //Clean up the micr line. Also, get the iqua micr format.
                            strMagnMicr = strMagnMicr.Replace('?', ' ');

                            // Downstream code reads this list by position, so the insertion order
                            // is part of the request format.
                            BufMicrInfo.Insert(0, strAux);
                            BufMicrInfo.Insert(1, strRt);
                            BufMicrInfo.Insert(2, strAn);
                            BufMicrInfo.Insert(3, strTc);
                            BufMicrInfo.Insert(4, strMagnMicr);
                            BufMicrInfo.Insert(5, strMicr);
                            break;

                        case "Sourceinformation":
                            if (node.HasChildNodes.Equals(true))
                            {
                                XmlNode capturingDeviceInfo = null;
                                // The node is cloned deeply, and the children are walked on the
                                // copy instead of on the loaded document.
                                capturingDeviceInfo = node.CloneNode(true);
                                foreach (XmlNode capturingDeviceInfoQuery in capturingDeviceInfo)
                                {
                                    string local_captDevInfo = capturingDeviceInfoQuery.Name.ToString();
                                    switch (local_captDevInfo)
                                    {
                                        case "ScannerType":
                                            if (capturingDeviceInfoQuery.HasChildNodes.Equals(true))
                                            {
                                                scannerType = capturingDeviceInfoQuery.InnerText;
                                            }
                                            break;
                                        case "ScannerName":
                                            if (capturingDeviceInfoQuery.HasChildNodes.Equals(true))
                                            {
                                                scannerName = capturingDeviceInfoQuery.InnerText;
                                            }
                                            break;
                                        case "BankName":
                                            if (capturingDeviceInfoQuery.HasChildNodes.Equals(true))
                                            {
                                                bankname = capturingDeviceInfoQuery.InnerText;
                                            }
                                            break;
                                        case "BranchName":
                                            if (capturingDeviceInfoQuery.HasChildNodes.Equals(true))
                                            {
                                                string strBranchName = capturingDeviceInfoQuery.InnerText;
                                            }
                                            break;
                                        case "TellerName":
                                            if (capturingDeviceInfoQuery.HasChildNodes.Equals(true))
                                            {
                                                //Not used currently
                                                string strTellerName = capturingDeviceInfoQuery.InnerText;
                                            }
                                            break;
                                        case "MachineName":
                                            if (capturingDeviceInfoQuery.HasChildNodes.Equals(true))
                                            {
                                                //Not used currently
                                                string strTellerName = capturingDeviceInfoQuery.InnerText;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
            finally { }

            // Slots 3 to 13 follow the three entries placed by the caller. Insert at an index
            // requires the list to already hold that many items, so these calls must stay in
            // ascending order.
            RecognizeRequest.Insert(3, xmlparam);
            RecognizeRequest.Insert(4, strMicr);
            RecognizeRequest.Insert(5, scannerType);
            RecognizeRequest.Insert(6, scannerName);
            RecognizeRequest.Insert(7, bankname);
            RecognizeRequest.Insert(8, profile);
            RecognizeRequest.Insert(9, carProfile);
            RecognizeRequest.Insert(10, BufMicrInfo);
            if (isSync)
            {
                RecognizeRequest.Insert(11, true);
            }
            else
            {
                RecognizeRequest.Insert(11, false);
            }
            RecognizeRequest.Insert(12, readMicrOnly);
            RecognizeRequest.Insert(13,dollarAmt);
        }

        /// <summary>
        /// QAs for orboDistibution check for routing.
        /// </summary>
        /// <param name="env">A enumeration for customer environment</param>
        /// <returns>returns true if branch, false if otherwise.</returns>
        private bool IsOrboDistributed(eEnvironment env)
        {
            // True for the branch, teller and merchant environments, and false for every other
            // value.
            if (env == eEnvironment.eBranch || env == eEnvironment.eTeller || env == eEnvironment.eMerchant)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Invokes the fraud loop that processes the fraud requests.
        /// </summary>
        private void OrboFraudEngineMain()
        {
            // The sender owns s_OrboProxySend. The receive loop also calls CreateRootType on this
            // proxy, so it has to be assigned before the receive thread runs.
            s_OrboProxySend = new OrboProxy.OrboServiceProxy();
            OrboAPI.orb.OrboAPIType task1 = null;
            OrboAPI.orb.OrboAPIType doc = s_OrboProxySend.CreateRootType();
            OrboAPI.OrboAPIDoc orboAPIDoc = new OrboAPI.OrboAPIDoc();

            //Set authentication
            int hResult = s_OrboProxySend.SetCredentials("APP_ID_PLACEHOLDER", G6BankName, "service_user", "PASSWORD_PLACEHOLDER", G6BranchOrSiteName);
            // A batch id, the on-us routing list and the bank id are prepared once before any
            // request is consumed. The batch id is refreshed later whenever a submit fails or
            // returns a batch-related error.
            GetValidBatchId(s_OrboProxySend);
            PrepareOnUsRoutingList();
            GetBankID();
            ArrayList input = new ArrayList();
            int consume_wait_interval = 500;
            int sleep_counter = 0;
            bool infiniteLoop = true;

            while (infiniteLoop)
            {
                //Check if there is anything in the queue. If nothing is in queue
                //then wait.
                while (!FraudQueues.HasRequests() && !EmergencyStop)
                {
                    Thread.Sleep(consume_wait_interval);
                    sleep_counter += consume_wait_interval;
                    if (sleep_counter > GlobalConfigFile.SleepOnShutdown)
                    {
                        consume_wait_interval = 1000;
                    }
                }

                consume_wait_interval = 500;

                // EmergencyStop is checked after waiting, so a stop request ends the thread
                // without taking another item off the queue.
                if (EmergencyStop)
                {
                    return;                 //Let's say got emergency Stop.
                }

                input = FraudQueues.GetRequest();

                //First, check if has on-us or not.
                if (ShouldSendToFraud(input))
                {
                    ParseFraudXmlInput(input, out doc);                    
                    if (debug_mode)
                    {
                        string XmlS = orboAPIDoc.SaveToString(doc);
                        PrintThis(10, -1, XmlS);
                    }
                    // A null task means the submit itself failed. The batch id is renewed and one
                    // retry follows. If the retry also returns null, the teller is alerted, the item
                    // comes back as a failed result and no further attempt is made.
                    task1 = SubmitTask(input, doc);
                    if (task1 == null)
                    {
                        GetValidBatchId(s_OrboProxySend);
                        task1 = SubmitTask(input, doc);
                        if (task1 == null)
                        {
                            AlertTellerofFraudFailure();
                            GenerateBadFraudResult(input, null);
                        }
                    }
                    // A stop requested during the submit is honoured before the response is
                    // inspected.
                    if (EmergencyStop)
                    {
                        return;                 //Let's say got emergency Stop.
                    }
                    if (task1 != null)
                    {
                        long error = task1.Response.Error.Value.Value;
                        switch (error)
                        {
                            // These error codes are handled by renewing the batch id and
                            // resubmitting the same document once. The result of that resubmit is
                            // not checked again.
                            case 9:
                            case 14:
                            case 18:
                            case 20:
                            case 21:
                            case 22:
                                GetValidBatchId(s_OrboProxySend);
                                task1 = SubmitTask(input, doc);             //Resend the XML again.
                                break;
                            // For error 10, the deadline is widened by 5 seconds only while the
                            // input is re-parsed, then restored. duration_default is shared with
                            // the receive loop, which widens it the same way under the same lock,
                            // so the restore keeps later requests at the normal deadline.
                            case 10:
                                lock (obj_duration_default)
                                {
                                    //Update Alert Duration to past 5 seconds
                                    duration_default = duration_default.Add(new TimeSpan(0, 0, 0, 5));
                                    ParseFraudXmlInput(input, out doc);               //Re-parse the input parameters.
                                    task1 = SubmitTask(input, doc);             //Resend the XML again.
                                    duration_default = duration_default.Subtract(new TimeSpan(0, 0, 0, 5));
                                }
                                break;
                            // These codes are not retried. The teller is alerted and the item
                            // comes back as a failed result carrying the code.
                            case 1007:
                            case 1008:
                            case 1009:
                            case 1035:
                            case 1050:
                            case 1061:
                            case 1065:
                            case 1068:
                            case 1069:
                            case 1071:
                            case 1073:
                            case 1088:
                            case 1089:
                            case 3003:
                            case 3011:
                            case 3016:
                            case 3017:
                                AlertTellerofFraudFailure();
                                GenerateBadFraudResult(input, task1.Response);
                                break;
                        }
                    }
                    // Wakes the receive thread if it is sleeping or waiting so that it polls for
                    // the new task promptly, and starts a new one if it has ended.
                    if (OrboFraudRecieveThread.IsAlive)
                    {
                        if ((OrboFraudRecieveThread.ThreadState.Equals(ThreadState.WaitSleepJoin))
                            || (OrboFraudRecieveThread.ThreadState.Equals(ThreadState.Suspended)))
                        {
                            OrboFraudRecieveThread.Interrupt();
                        }
                    }
                    else
                    {
                        OrboFraudRecieveThread = new Thread(new ThreadStart(this.OrboFraudRecieveLoop));
                        OrboFraudRecieveThread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Loop for receiving of fraud responses.
        /// </summary>
        private void OrboFraudRecieveLoop()
        {
            s_OrboProxyRecv = new OrboProxy.OrboServiceProxy();
            OrboAPI.orb.OrboAPIType task2 = null;
            int alert_counter = 0;
            int index = 0;

            //Need to get credential before sending. Very Important.
            int hResult = s_OrboProxyRecv.SetCredentials("APP_ID_PLACEHOLDER", G6BankName, "service_user", "PASSWORD_PLACEHOLDER", G6BranchOrSiteName);

            while (!EmergencyStop)
            {
                bool firstLockerturn = true;
                while (FraudTransitList.Count > 0)
                {
                    int requestCount = FraudTransitList.Count;
                    string taskIdStr = "";
                    // Sized for the list at this moment, but replaced by the snapshot taken below.
                    string[] requestIds = new string[2 * requestCount];

                    // If exactly one task is in transit, the first pass waits 1 s to give the
                    // engine time to produce a result. Two or more tasks wait 350 ms on every
                    // pass. The sender interrupts these waits too when it submits a task; the
                    // interrupt only ends the wait.
                    if ((FraudTransitList.Count == 1) && (firstLockerturn != false))
                    {
                        try
                        {
                            Thread.Sleep(1000);
                        }
                        catch (ThreadInterruptedException)
                        {
                        }
                        firstLockerturn = false;
                    }
                    else if (FraudTransitList.Count >= 2)
                    {
                        try
                        {
                            Thread.Sleep(350);
                        }
                        catch (ThreadInterruptedException)
                        {
                        }
                    }

                    // A snapshot is taken so that the comma list is built from a fixed set, even
                    // if the sender adds tasks meanwhile.
                    requestIds = FraudTransitList.ToArray();

                    // Joins the non-empty task ids with commas so that one retrieve request covers
                    // them all; ids "A" and "B" give "A,B".
                    for (index = 0; index < requestIds.Length; index++)
                    {
                        if ((requestIds[index].Length > 0) && (index == (requestIds.Length - 1)))
                        {
                            taskIdStr += requestIds[index];
                        }
                        else if (requestIds[index].Length > 0)
                        {
                            taskIdStr += requestIds[index] + ",";
                        }
                    }

                    OrboAPI.orb.OrboAPIType doc = s_OrboProxySend.CreateRootType();
                    OrboAPI.orb.RetrieveResultsRequestType request_retrieve = doc.NewRetrieveResultsRequest();
                    OrboAPI.orb.DeadLine request_retrieve_deadline = request_retrieve.NewDeadLine();
                    // The retrieve deadline uses the current shared duration_default, which the
                    // sender may be widening by 5 s at the same time.
                    request_retrieve_deadline.Duration = new Altova.Types.SchemaDuration(duration_default);
                    request_retrieve.DeadLine = request_retrieve_deadline;
                    OrboAPI.orb.SearchCriteria request_retrieve_criteria = request_retrieve.NewTaskCriteria();
                    request_retrieve_criteria.TaskID = request_retrieve_criteria.NewTaskID();
                    request_retrieve_criteria.TaskID = new OrboAPI.orb.Criterion(taskIdStr);

                    request_retrieve.TaskCriteria = request_retrieve_criteria;

                    doc.AddRetrieveResultsRequest(request_retrieve);

                    task2 = s_OrboProxyRecv.Submit(doc);

                    if (task2 != null)
                    {
                        //First set the alert counter based on the duration.
                        if (task2.HasResponse())
                        {
                            // One extra poll for every 300 ms of the deadline: 15 s gives 50.
                            int alert_counter_set = (int)duration_default.TotalMilliseconds / 300;

                            // Error 19 means no matching result yet. The poll budget is counted
                            // afresh for each retrieve request; a resubmit that returns nothing,
                            // or an answer without a Response, ends the polling.
                            alert_counter = 0;
                            while ((task2 != null) && task2.HasResponse() && (task2.Response.Error.Value.Value == 19) && (alert_counter < alert_counter_set))
                            {
                                //no matching search result, resend ofac request.
                                try
                                {
                                    Thread.Sleep(350);                                          //Sleep for msec to allow Orbo to be finished.
                                }
                                catch (ThreadInterruptedException)
                                {
                                }
                                task2 = s_OrboProxyRecv.Submit(doc);
                                ++alert_counter;                                     //Keep track.
                            }
                        }
                        if ((task2 != null) && task2.HasFraudCheckResponse())
                        {
                            if (task2.FraudCheckResponse.Error.Value.Value != 0)
                            {
                                //Check for errors.
                                long error = task2.FraudCheckResponse.Error.Value.Value;
                                switch (error)
                                {
                                    case 9:
                                    case 14:
                                    case 18:
                                    case 20:
                                    case 21:
                                    case 22:
                                        // Resends the same retrieve request once for these error
                                        // codes; only a new response of code 0 is converted below.
                                        task2 = s_OrboProxyRecv.Submit(doc);                                    //Resend ofac request
                                        break;
                                    // Error 10 removes the task from both the transit list and the
                                    // hash before re-parsing it with a deadline widened by 5
                                    // seconds and resubmitting it, as the sender does; the new task
                                    // enters transit in its place.
                                    case 10:
                                        //Some seconds are made up here
                                        FraudTransitList.Remove(task2.FraudCheckResponse.TaskID.Value);

                                        ArrayList request_parameters = (ArrayList)FraudTransitHash[task2.FraudCheckResponse.TaskID.Value];
                                        FraudTransitHash.Remove(task2.FraudCheckResponse.TaskID.Value);
                                       
                                        lock (obj_duration_default)
                                        {
                                            duration_default = duration_default.Add(new TimeSpan(0, 0, 0, 5));
                                            ParseFraudXmlInput(request_parameters, out doc);             //Re-parse the input parameters.
                                            SubmitTask(request_parameters, doc);                         //Resend the XML again.
                                            duration_default = duration_default.Subtract(new TimeSpan(0, 0, 0, 5));
                                        }
                                        break;
                                    // Code 1103 is converted as a result, like a success. The
                                    // batch id is renewed only when the sender has nothing queued,
                                    // so a batch in use is not replaced.
                                    case 1103:
                                        ConvertFraudResult(task2);
                                        if (!FraudQueues.HasRequests())
                                            GetValidBatchId(s_OrboProxyRecv);
                                        break;
                                }
                            }
                            if ((task2 != null) && task2.HasFraudCheckResponse() && (task2.FraudCheckResponse.Error.Value.Value == 0))
                            {
                                ConvertFraudResult(task2);
                                if (!FraudQueues.HasRequests())
                                    GetValidBatchId(s_OrboProxyRecv);
                            }
                        }
                    }
                }

                //Done.
                try
                {
                    // Idle sleep between drains. The sender interrupts this sleep when it submits
                    // a task, and the empty catch absorbs the resulting ThreadInterruptedException
                    // so the loop continues.
                    Thread.Sleep(GlobalConfigFile.SleepOnShutdown);
                }
                catch (System.Exception)
                {
                }
            }
        }
        
        /// <summary>
        /// Running Method for Reco Invocation.
        /// </summary>
        private void RunningReco()
        {
            // An engine thread that is alive but sleeping or suspended is interrupted so that it
            // picks up the request just queued.
            if ((OrboEngineThread != null) && (OrboEngineThread.IsAlive))
            {
                if ((OrboEngineThread.ThreadState.Equals(ThreadState.WaitSleepJoin))
                    || (OrboEngineThread.ThreadState.Equals(ThreadState.Suspended)))
                {
                    OrboEngineThread.Interrupt();       //Wake it from Free Cycle runs.
                }
            }

            //Mutual exclusive lock.
            lock (LockThreadHere)
            {
                // A new thread is created only when none exists or the previous one has ended. The
                // lock stops concurrent callers from starting two.
                if ((OrboEngineThread == null) || (!OrboEngineThread.IsAlive))
                {
                    // The engine thread is given the configured stack size, unlike the fraud
                    // threads, which use the default.
                    OrboEngineThread = new Thread(new ThreadStart(this.OrboEngineMain),
                            GlobalConfigFile.StackSize);

                    //Start only if thread is not running.
                    if (!OrboEngineThread.ThreadState.Equals(ThreadState.Running))
                    {
                        OrboEngineThread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Running Method that assures that fraud threads are always run.
        /// </summary>
        private void RunningFraud()
        {
            // Each fraud thread is recreated only if it is missing or has ended, so calling this
            // method repeatedly leaves at most one sender and one receiver alive.
            if ((OrboFraudEngineThread == null) || (!OrboFraudEngineThread.IsAlive))
            {
                OrboFraudEngineThread = new Thread(new ThreadStart(this.OrboFraudEngineMain));

                //Start only if thread is not running.
                if (!OrboFraudEngineThread.ThreadState.Equals(ThreadState.Running))
                {
                    OrboFraudEngineThread.Start();
                }
            }
            if ((OrboFraudRecieveThread == null) || (!OrboFraudRecieveThread.IsAlive))
            {
                OrboFraudRecieveThread = new Thread(new ThreadStart(this.OrboFraudRecieveLoop));

                //Start only if thread is not running.
                if (!OrboFraudRecieveThread.ThreadState.Equals(ThreadState.Running))
                {
                    OrboFraudRecieveThread.Start();
                }
            }
        }

    }
}
