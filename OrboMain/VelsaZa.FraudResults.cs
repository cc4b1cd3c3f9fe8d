/*
 * Turns Ixvivik fraud engine answers into FraudResult XML documents and hands them to
 * FraudQueues.PutResult, keyed by document name, with a sync flag taken from the item's pending
 * entry. ConvertFraudResult handles each response in a batch. It echoes the request, adds the
 * score and every analyzer test not switched off by an Ignore flag, and finds the pending entry in
 * FraudTransitHash by TaskID. It then shows a warning box or queues the document, and drops the
 * TaskID from FraudTransitList and FraudTransitHash, each under its own lock.
 * GenerateBadFraudResult queues a "Failed" document of the same shape for items the engine refused
 * or never answered. GetBankID stores the engine's bank ID in GlobalBankID, or an empty string on
 * any error.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Windows.Forms;

using Altova.Types;
using OrboInfra;
using OrboProxy;
using orb = OrboAPI.orb;


namespace OrboMain
{
    /// <summary>
    /// Backed by int with implicit numbering: eUnknown is 0, the default value of any field of this
    /// type, and the other members follow as 1 to 4 in declaration order.
    /// </summary>
    public enum eEnvironment : int
    {
        eUnknown,
        eCentralized,
        eTeller,
        eBranch,
        eMerchant,
    }

    public partial class VelsaZa
    {
        // Function Name: ConvertFraudResult
        // Function Description: Converts the result from the Ixvivik Fraud Engine to the Orbo Bridge XML Format
        // Function Inputs: OrboAPIType
        // Function Outputs: None
        private void ConvertFraudResult(orb.OrboAPIType result)
        {
            // The count is read once into c before looping, and a batch of zero responses does
            // nothing. Each pass builds its own XmlDocument, so no node is shared between results.
            for (int i = 0, c = result.FraudCheckResponseCount; i < c; i++)
            {
                //Declare new XML Document:
                XmlDocument newXmlDocBridge = new XmlDocument();

                // Error, TotalScore and Suspect of this response are read below directly through
                // .Value, with no Has check like the analyzer scores get.
                orb.FraudCheckResponseType frdcresp = result.GetFraudCheckResponseAt(i);
                // Each response is matched to its pending entry by its own TaskID.
                string sTransit = frdcresp.TaskID.Value;
                // original Document name for backup purposes
                string sDocName = frdcresp.DocumentName.ToString();

                //Change Document name to original, all engines return document names with Tellername prefix
                if (sDocName.Contains(sTellerName))
                    sDocName = sDocName.Remove(0, sTellerName.Length);

                // The finished layout is FraudResult holding FraudRequest (DocumentID, Engine,
                // Version, Country, ErrorCode, ErrorMessage) and then FraudAnalysis (Score,
                // Status, isSuspect, Tests).
                XmlElement root = newXmlDocBridge.CreateElement("FraudResult", null);
                XmlElement dReq = newXmlDocBridge.CreateElement("FraudRequest");
                XmlElement e_DocumentID = newXmlDocBridge.CreateElement("DocumentID");
                XmlElement e_Engine = newXmlDocBridge.CreateElement("Engine");
                XmlElement e_Version = newXmlDocBridge.CreateElement("Version");
                XmlElement e_Country = newXmlDocBridge.CreateElement("Country");
                XmlElement e_ErrorCode = newXmlDocBridge.CreateElement("ErrorCode");
                XmlElement e_ErrorMessage = newXmlDocBridge.CreateElement("ErrorMessage");

                // DocumentID carries the name after the teller prefix is cut: with sTellerName
                // "T01", "T01CHK5" becomes "CHK5". Contains looks anywhere in the name, but Remove
                // always cuts from the front.
                XmlText t_DocumentID = newXmlDocBridge.CreateTextNode(sDocName);
                // Engine, Version and Country are fixed texts, the same ones
                // GenerateBadFraudResult writes, so good and failed results name the same engine.
                XmlText t_Engine = newXmlDocBridge.CreateTextNode("Ixvivik Serenor Fraud Engine");
                XmlText t_Version = newXmlDocBridge.CreateTextNode("8.01");
                XmlText t_Country = newXmlDocBridge.CreateTextNode("USA");
                // ErrorCode and ErrorMessage echo the engine's per-item error, while the Status
                // written below stays "Success".
                XmlText t_ErrorCode = newXmlDocBridge.CreateTextNode(frdcresp.Error.Value.Value.ToString());
                XmlText t_ErrorMessage = newXmlDocBridge.CreateTextNode(frdcresp.Error.Description.ToString());

                // The append order here fixes the element order inside FraudRequest. The text
                // nodes can be attached afterwards because they hang off these same element
                // objects.
                dReq.AppendChild(e_DocumentID);
                dReq.AppendChild(e_Engine);
                dReq.AppendChild(e_Version);
                dReq.AppendChild(e_Country);
                dReq.AppendChild(e_ErrorCode);
                dReq.AppendChild(e_ErrorMessage);

                e_DocumentID.AppendChild(t_DocumentID);
                e_Engine.AppendChild(t_Engine);
                e_Version.AppendChild(t_Version);
                e_Country.AppendChild(t_Country);
                e_ErrorCode.AppendChild(t_ErrorCode);
                e_ErrorMessage.AppendChild(t_ErrorMessage);

                root.AppendChild(dReq);

                XmlElement dAnal = newXmlDocBridge.CreateElement("FraudAnalysis");
                XmlElement dScore = newXmlDocBridge.CreateElement("Score");
                // Score is the engine's TotalScore written as text.
                XmlText t_Score = newXmlDocBridge.CreateTextNode(frdcresp.TotalScore.Value.ToString());

                dAnal.AppendChild(dScore);
                dScore.AppendChild(t_Score);
                // status only valid if Fraud Engine returned a valid Response
                XmlElement dStatus = newXmlDocBridge.CreateElement("Status");
                // Every response reaching this method gets "Success"; the "Failed" status comes
                // only from GenerateBadFraudResult.
                XmlText t_Status = newXmlDocBridge.CreateTextNode("Success");

                dAnal.AppendChild(dStatus);
                dStatus.AppendChild(t_Status);

                XmlElement dIsSusp = newXmlDocBridge.CreateElement("isSuspect");
                XmlText t_IsSusp = null;
                XmlElement dTests = newXmlDocBridge.CreateElement("Tests");
                // Counts tests judged suspect; only the AmountDiscrepancy branch adds to it.
                int iSuspCount = 0;

                // Each analyzer block below keeps one rule: its element joins Tests only when the
                // engine returned that analyzer and its Ignore flag is false. Tests can therefore
                // end up empty, and the order of the blocks fixes the order of the elements.
                if (frdcresp.AnalyzersScores.HasAmountDiscrepancy() && !IgnoreAmountDiscrepancy)
                {
                    XmlElement dAmtDiscp = newXmlDocBridge.CreateElement("AmountDiscrepancy");
                    XmlText t_AmtDiscp = newXmlDocBridge.CreateTextNode(frdcresp.AnalyzersScores.AmountDiscrepancy.Value.Value.ToString());

                    
                    // The comparison is on the value's text and is case-sensitive, so only the
                    // exact string "true" counts.
                    if (frdcresp.AnalyzersScores.AmountDiscrepancy.Value.Value.ToString().Equals("true"))
                    {
                        iSuspCount++;
                    }

                    dTests.AppendChild(dAmtDiscp);
                    dAmtDiscp.AppendChild(t_AmtDiscp);
                }

                if (frdcresp.AnalyzersScores.HasAmountOutOfRange() && !IgnoreAmtOutOfRange)
                {
                    XmlElement dAmtOutOfRan = newXmlDocBridge.CreateElement("AmountOutOfRange");
                    XmlText t_AmtOutOfRan = newXmlDocBridge.CreateTextNode(frdcresp.AnalyzersScores.AmountOutOfRange.Value.Value.ToString());

                    dTests.AppendChild(dAmtOutOfRan);
                    dAmtOutOfRan.AppendChild(t_AmtOutOfRan);
                }

                if (frdcresp.AnalyzersScores.HasCounterfeit() && !IgnoreCounterfeit)
                {
                    XmlElement dCount = newXmlDocBridge.CreateElement("Counterfeit");
                    XmlText t_Count = newXmlDocBridge.CreateTextNode(frdcresp.AnalyzersScores.Counterfeit.Value.Value.ToString());

                    dTests.AppendChild(dCount);
                    dCount.AppendChild(t_Count);
                }

                if (frdcresp.AnalyzersScores.HasDuplicate() && !IgnoreDuplicate)
                {
                    XmlElement dDup = newXmlDocBridge.CreateElement("Duplicate");
                    // Duplicate's text comes from Duplicate.Value.ToString(), one .Value level
                    // less than the analyzers around it.
                    XmlText t_Dup = newXmlDocBridge.CreateTextNode(frdcresp.AnalyzersScores.Duplicate.Value.ToString());

                    dTests.AppendChild(dDup);
                    dDup.AppendChild(t_Dup);
                }

                if (frdcresp.AnalyzersScores.HasForgery() && !IgnoreForgery)
                {
                    XmlElement dForg = newXmlDocBridge.CreateElement("Forgery");
                    XmlText t_Forg = newXmlDocBridge.CreateTextNode(frdcresp.AnalyzersScores.Forgery.Value.Value.ToString());

                    dTests.AppendChild(dForg);
                    dForg.AppendChild(t_Forg);
                }

                if (frdcresp.AnalyzersScores.HasMaxAmountThreshold() && !IgnoreMaxAmtThreshold)
                {
                    XmlElement dMaxAmt = newXmlDocBridge.CreateElement("MaxAmountThreshold");
                    XmlText t_MaxAmt = null;
                    // This flag is tested as a bool and spelled out as "True" or "False", the same
                    // spelling isSuspect uses.
                    if (frdcresp.AnalyzersScores.MaxAmountThreshold.Value)
                    {
                        t_MaxAmt = newXmlDocBridge.CreateTextNode("True");
                    }
                    else
                    {
                        t_MaxAmt = newXmlDocBridge.CreateTextNode("False");
                    }

                    dTests.AppendChild(dMaxAmt);
                    dMaxAmt.AppendChild(t_MaxAmt);
                }

                if (frdcresp.AnalyzersScores.HasPayeeMatching() && !IgnorePayeeMatching)
                {
                    XmlElement dPay = newXmlDocBridge.CreateElement("PayeeMatching");
                    XmlText t_Pay = newXmlDocBridge.CreateTextNode(frdcresp.AnalyzersScores.PayeeMatching.Value.Value.ToString());

                    dTests.AppendChild(dPay);
                    dPay.AppendChild(t_Pay);
                }

                if (frdcresp.AnalyzersScores.HasPreAuthorizedDraftDetection() && !IgnorePAD)
                {
                    XmlElement dPAD = newXmlDocBridge.CreateElement("PreAuthorizedDraftDetection");
                    XmlText t_PAD = null;
                    // Written the same way as MaxAmountThreshold: an explicit "True" or "False"
                    // from the bool.
                    if (frdcresp.AnalyzersScores.PreAuthorizedDraftDetection.Value)
                    {
                        t_PAD = newXmlDocBridge.CreateTextNode("True");
                    }
                    else
                    {
                        t_PAD = newXmlDocBridge.CreateTextNode("False");
                    }

                    dTests.AppendChild(dPAD);
                    dPAD.AppendChild(t_PAD);
                }

                if (frdcresp.AnalyzersScores.HasSerialOutOfRange() && !IgnoreSerialOutOfRange)
                {
                    XmlElement dSerOutRan = newXmlDocBridge.CreateElement("SerialOutOfRange");
                    XmlText t_SerOutRan = newXmlDocBridge.CreateTextNode(frdcresp.AnalyzersScores.SerialOutOfRange.Value.Value.ToString());

                    dTests.AppendChild(dSerOutRan);
                    dSerOutRan.AppendChild(t_SerOutRan);
                }

                // Suspect.Value.Value decides isSuspect. On true, the FraudType attribute takes
                // Suspect.ToString(), the object's own text rather than the bool, which is also
                // the text the warning box shows.
                if (frdcresp.Suspect.Value.Value)
                {
                    t_IsSusp = newXmlDocBridge.CreateTextNode("True");

                    //inform teller about fraud
                    XmlAttribute attrFraudType = newXmlDocBridge.CreateAttribute("FraudType");
                    attrFraudType.Value = frdcresp.Suspect.ToString();
                    dIsSusp.Attributes.Append(attrFraudType);
                }
                else
                {
                    t_IsSusp = newXmlDocBridge.CreateTextNode("False");
                }

                dAnal.AppendChild(dIsSusp);
                dIsSusp.AppendChild(t_IsSusp);
                dAnal.AppendChild(dTests);
                // dReq is already root's only child, and XmlNode.AppendChild first takes a node
                // out of its place in the tree. Appending it again leaves it alone in root, and
                // dAnal then follows it.
                root.AppendChild(dReq);
                root.AppendChild(dAnal);
                newXmlDocBridge.AppendChild(root);

                // put the result into the proper queue here.  //

                ArrayList AlTransitInfo = new ArrayList();
                // The read uses obj_FraudTransitHash, the same lock used when the entry is removed
                // at the end. The ArrayList created just above is replaced by the stored entry.
                lock (obj_FraudTransitHash)
                {
                    AlTransitInfo = (ArrayList)FraudTransitHash[sTransit];
                }

                // The transit entry is read by fixed index 4 as the sync flag passed to PutResult; a
                // missing key gives null here, so the cast throws before the item leaves the
                // pending list.
                Boolean isSync = (Boolean)AlTransitInfo[4];
                // With the popup on, a suspect result is shown in a box and not passed to
                // PutResult, and a non-suspect result gets neither a box nor a queued document.
                // With the popup off, every result is queued.
                if (GlobalConfigFile.PopUp_Fraud_Warning_To_Screen == true)
                {
                    if (frdcresp.Suspect.Value.Value)
                    {
                        System.String messageBoxText;
                        // Set message box text telleing warn operator of possible fraud
                        messageBoxText = "";
                        // With begin text "B" and end text "E", the box reads B, "Fraud Suspect
                        // Found", "Fraud Type = " plus the suspect text, then E, one per line.
                        messageBoxText = "Fraud Suspect Found " + "\n" + "Fraud Type = " + frdcresp.Suspect.ToString() + "\n";
                        messageBoxText = GlobalConfigFile.User_Beginning_Fraud_Message + "\n" + messageBoxText + GlobalConfigFile.User_End_Fraud_Message;
                        // MessageBox.Show is modal and returns only after OK is pressed. Until
                        // then this entry stays in both pending collections and the rest of the
                        // batch waits.
                        System.Windows.Forms.MessageBox.Show(messageBoxText, "Fraud Suspect Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    FraudQueues.PutResult(sDocName, newXmlDocBridge, isSync);
                }
                // The TaskID is dropped from both collections whether or not the result was
                // queued. Each removal takes its own lock object, one after the other.
                lock (obj_FraudTransitList)
                {
                    FraudTransitList.Remove(sTransit);
                }
                lock (obj_FraudTransitHash)
                {
                    FraudTransitHash.Remove(sTransit);
                }

            }

        }

        // Gets BankID from Engine
        private void GetBankID()
        {
            //Set up type to hold request/response
            orb.OrboAPIType orbAPIType = s_OrboProxySend.CreateRootType();

            //Set up bank info request
            orb.BankInfoRequestType bankReq = orbAPIType.NewBankInfoRequest();
            // The engine is given a one-minute deadline for the bank info request, carried as a
            // SchemaDuration.
            TimeSpan oneMinute = new TimeSpan(0, 1, 0);
            orb.DeadLine deadLine = bankReq.NewDeadLine();
            deadLine.Duration = new SchemaDuration(oneMinute);
            bankReq.DeadLine = deadLine;

            ////Add request to the type
            orbAPIType.AddBankInfoRequest(bankReq);

            //Ask Ixvivik
            orb.OrboAPIType orbApiRsp;
            // Submit's answer is read through BankInfoResponse.Error with no check that a response
            // came back.
            orbApiRsp = s_OrboProxySend.Submit(orbAPIType);
            // Only error 0 stores a real bank ID. Code 23 and every other code both leave
            // GlobalBankID empty, so the empty value alone does not tell them apart.
            if (orbApiRsp.BankInfoResponse.Error.Value.Value == 0)
            {
                GlobalBankID = orbApiRsp.BankInfoResponse.BankInfo.TheBankID.Value;
            }
            else
                if (orbApiRsp.BankInfoResponse.Error.Value.Value == 23)
                {  //No bank record defined in Ixvivik, default on return.
                    GlobalBankID = "";
                }
                else
                {
                    GlobalBankID = "";
                }

        }

        // Function Name: AlertTellerofFraudFailure
        // Function Description: Warns the teller that an item could not be checked, the way
        // ConvertFraudResult warns of a suspect: only while PopUp_Fraud_Warning_To_Screen is on.
        private void AlertTellerofFraudFailure()
        {
            // The box shows the begin text, "Fraud Check Failed" and the end text on separate
            // lines, with no item detail.
            if (GlobalConfigFile.PopUp_Fraud_Warning_To_Screen == true)
            {
                System.String messageBoxText = GlobalConfigFile.User_Beginning_Fraud_Message + "\n" + "Fraud Check Failed" + "\n" + GlobalConfigFile.User_End_Fraud_Message;
                System.Windows.Forms.MessageBox.Show(messageBoxText, "Fraud Check Failure Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        //Function Name: GenerateBadFraudResult
        // Function Description: Queues, for an item the fraud engine refused or never answered, a
        // FraudResult that carries the failure: the engine's error code and description, or -1.
        // Function Inputs: the item's request list (as queued by InternalFraudSend), the engine's Response or null
        private void GenerateBadFraudResult(ArrayList TransitInfo, orb.Response failure)
        {
            // The result carries no Score, isSuspect or Tests elements, only the request echo and
            // a Failed status.
            XmlDocument newXmlDocBridge = new XmlDocument();
            XmlElement root = newXmlDocBridge.CreateElement("FraudResult");
            XmlElement dReq = newXmlDocBridge.CreateElement("FraudRequest");
            XmlElement dAnal = newXmlDocBridge.CreateElement("FraudAnalysis");
            // The queued id carries the teller name in front of the caller's docId.
            string sDocName = ((string)TransitInfo[0]).Remove(0, ((string)TransitInfo[8]).Length);
            // Each row holds an element name and its text. With failure null, ErrorCode is "-1"
            // and the message is fixed; otherwise both come from the engine's error.
            string[,] requestFields =
            {
                { "DocumentID", sDocName },
                { "Engine", "Ixvivik Serenor Fraud Engine" },
                { "Version", "8.01" },
                { "Country", "USA" },
                { "ErrorCode", failure == null ? "-1" : failure.Error.Value.Value.ToString() },
                { "ErrorMessage", failure == null ? "No answer from the fraud engine" : failure.Error.Description.ToString() },
            };
            // GetLength(0) is the six rows, appended in row order so FraudRequest keeps
            // ConvertFraudResult's element order.
            for (int i = 0; i < requestFields.GetLength(0); i++)
            {
                XmlElement e_Field = newXmlDocBridge.CreateElement(requestFields[i, 0]);
                e_Field.AppendChild(newXmlDocBridge.CreateTextNode(requestFields[i, 1]));
                dReq.AppendChild(e_Field);
            }
            XmlElement dStatus = newXmlDocBridge.CreateElement("Status");
            dStatus.AppendChild(newXmlDocBridge.CreateTextNode("Failed"));
            dAnal.AppendChild(dStatus);
            root.AppendChild(dReq);
            root.AppendChild(dAnal);
            newXmlDocBridge.AppendChild(root);

            // The sync flag is read from index 4, as in ConvertFraudResult. This document is
            // queued whatever the popup setting, and this method does not remove the entry from
            // FraudTransitList or FraudTransitHash.
            FraudQueues.PutResult(sDocName, newXmlDocBridge, (Boolean)TransitInfo[4]);
        }
    }

}
