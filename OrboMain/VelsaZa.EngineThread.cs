/*
 * Runs the engine thread that keeps an Orbocar connection open while there is work. Each pass of
 * the outer loop reads the configuration and opens the connection. A failed open is retried, with
 * an api.xml-driven process cleanup and, when configured, a second server. The pass then
 * alternates between sending queued requests through ProcessItem and collecting results through
 * ProcessResult, paced by the engine watermark against its high and low marks. When the request
 * queue and TransitHash stay empty through a sleep, the connection and log are closed. Shared
 * state includes InProcess, EmergencyStop, OnlineOrboInst, the watermark fields and the working
 * directory, which is switched to SetCWD only while opening.
 */
#define IQUARECO
#define DEBUG
#define ORBO_NT
#undef ORBO_NT
#undef STANDALONE

using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation; 
using OrboInfra;
using System.Runtime.CompilerServices;

namespace OrboMain
{
    /// <summary>
    /// This is the class for Online Adapter to Call/Implement Online Communications with Ixvivik!!Orbocentric center
    /// </summary>
    public partial class VelsaZa
    {
        #region Processing Routines

        /// <summary>
        /// This routine processes the CAR processing for this adapter.
        /// </summary>
        private void OrboEngineMain()
        {
            // Outer loop: one pass opens the engine connection, runs the send/receive loop, then
            // closes. It ends on an emergency stop, or when both request and result queues and
            // TransitHash are empty; otherwise the connection is closed and the whole open
            // sequence runs again.
            while (true)
            {

                PrintThis(1, -1, "OrboEngineMain Thread ====================> BEGIN");

                //Creat a new instance of orbocar

                OnlineOrboInst = null;

                // A fresh Orbocar is built on every pass of the outer loop, so a pass that follows
                // the close at the bottom of the loop starts on a new instance. The field is
                // overwritten, so any code reading OnlineOrboInst from here on sees this instance.
                OnlineOrboInst = new Orbocar();


                // rc carries the last engine return code through the whole pass. 0 means success
                // and any other value means failure; -1 is put there when a call throws. After a
                // close, the cleanup code reads it to decide whether to close the log.
                int rc = 0;

                //This object is used for LOCKING
                object temp = new object();


                // Captured before any SetCWD change, so it names the directory this pass started
                // in. It is used later to look for api.xml and to restore the working directory
                // after each open.
                string OriginalWorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                #region Open or Re_try Loop

                lock (temp)
                {
                    try
                    {

                        //Read OrboCAR settings from config file
                        ReadConfigurationFile();


                        // The settings are read just above on every pass, so a changed
                        // configuration takes effect at the next reconnect. The password slot is a
                        // fixed string of asterisks, so the configured value is never written to
                        // the log.
                        string StatusMessage = String.Format("OrboCAR settings:{0} Servername = {1}{2} Port = {3}{4} Username = {5}{6} Password = {7}{8} Version = {9}  ServerName2 = {10}{11}", Environment.NewLine, GlobalConfigFile.ServerName, Environment.NewLine, GlobalConfigFile.Port, Environment.NewLine, GlobalConfigFile.Username, Environment.NewLine, "********", Environment.NewLine, GlobalConfigFile.Version, Environment.NewLine, GlobalConfigFile.ServerName2);
                        PrintThis(0, -1, StatusMessage);
                        PrintThis(0, -1, "InProcess = " + InProcess.ToString());
                        PrintThis(3, -1, "Original Working Directory = " + OriginalWorkingDirectory);

                        // The open sequence runs only while no connection is marked in process.
                        // When InProcess is already true on entry, opening and
                        // InitializeEverythingCAR are both skipped, and the pass goes straight to
                        // the main loop.
                        if (!InProcess)
                        {

                            #region local vars

                            string NewWorkingDirectory = "";

                            try
                            {
                                // An empty SetCWD leaves the working directory as it is. If SetCWD
                                // is null, reading Length throws; the catch below logs it, and the
                                // open still goes ahead in the current directory.
                                if (GlobalConfigFile.SetCWD.Length > 0)
                                {

                                    NewWorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                                    PrintThis(1, -1, NewWorkingDirectory);
                                    System.IO.Directory.SetCurrentDirectory(GlobalConfigFile.SetCWD);

                                    NewWorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                                    PrintThis(1, -1, NewWorkingDirectory);
                                }
                            }
                            catch (Exception e)
                            {
                                PrintThis(0, -1, "Exception  Caught Setting Current Working Directory: " + e.Message);
                            }
#endregion




                            #region Initial open

                            try
                            {

                                PrintThis(3, -1, "Attempting to start Orbocar_Open");
                                // orbocar_open returns 0 on success. If it throws, rc is set to -1
                                // below, so the open counts as failed and the retry loop runs.
                                rc = OnlineOrboInst.orbocar_open(GlobalConfigFile.ServerName,         GlobalConfigFile.Port,         GlobalConfigFile.Username,         GlobalConfigFile.Password,         GlobalConfigFile.Version);
                                PrintThis(4, -1, "Came out from Orbocar_Open with rc = " + rc);

                            }
                            catch (Exception e)
                            {

                                PrintThis(0, rc, "Orbocar_Open RC or Exception, 00.000 " + e);
                                rc = -1;

                            }

                            #endregion


                            #region Failed to open on first try, then we will retry, cgecking api.xml to kill offline engines

                            // Retry loop, run only when the first open failed. Each round
                            // reapplies SetCWD, looks for api.xml and may kill processes and touch
                            // the engine files. It then waits 4.5 seconds, closes the current
                            // handle, opens again and swaps the two server names. It repeats until
                            // an open returns 0 or EmergencyStop is set; there is no attempt
                            // limit.
                            if (rc != 0)
                            {
                                try
                                {

                                    //do the retry loop until the orbocar_open return code is good!
                                    do
                                    {
                                        //The OrboX, atleast OrboW and higher set the Current working directory, this must be done for the openning of a log 
                                        if (GlobalConfigFile.SetCWD.Length > 0)
                                        {

                                            NewWorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                                            PrintThis(1, -1, NewWorkingDirectory);
                                            System.IO.Directory.SetCurrentDirectory(GlobalConfigFile.SetCWD);

                                            NewWorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                                            PrintThis(1, -1, NewWorkingDirectory);
                                        }


                                        //Initialize the api.xml file path to null
                                        string ApiXMLActualFile = null;

                                        //Tell it we failed and why
                                        PrintThis(0, rc, "Orbocar_Open Failed: Inside Retry Loop");

                                        //Look for API.XML file here or on the actual directory of the windows service/console (Depending on "InConsole" setting) Database-indepdent Independant

                                        if (System.IO.File.Exists("api.xml"))
                                        {
                                            // A relative name, so it is looked up in the current
                                            // working directory, which at this point may already
                                            // be SetCWD.
                                            ApiXMLActualFile = "api.xml";
                                        }

                                        //See if it was there now
                                        if (System.IO.File.Exists(OriginalWorkingDirectory + "\\api.xml"))
                                        {
                                            // Checked second, so when both copies exist the one in
                                            // OriginalWorkingDirectory is used. When neither
                                            // exists, ApiXMLActualFile stays null and the round
                                            // goes straight to the sleep and reopen.
                                            ApiXMLActualFile = OriginalWorkingDirectory + "\\api.xml";
                                        }


                                        PrintThis(0, rc, "ApiXMLActualFile = " + ApiXMLActualFile);

                                        try
                                        {
                                            if (ApiXMLActualFile != null)
                                            {

                                                //Create a new stream to read the api.xml file, which tells us what DB this OrboCAR connects too.


                                                StreamReader sr_apixml = new StreamReader(ApiXMLActualFile);


                                                //set the final result too the StreamReader contents
                                                string Final_api_xml_string = sr_apixml.ReadToEnd();
                                                sr_apixml.Close();

                                                // A plain substring test on the exact text real_time
                                                // sv="1"; any other spacing or quoting does not
                                                // match. When the file exists but lacks that text,
                                                // the else branch below still logs the no-file
                                                // message.
                                                if (Final_api_xml_string.Contains("real_time sv=\"1\""))
                                                {
                                                    PrintThis(0, rc, "Found api.xml file so killing any current Teller engines still on causing API error");
                                                    // Process.GetProcesses takes a snapshot. If Kill
                                                    // throws for one process, the exception leaves this
                                                    // block for the catch at the end of the api.xml
                                                    // handling. Later processes and the engine file pass
                                                    // are then skipped for this round, but the retry
                                                    // itself goes on.
                                                    Process[] pa = Process.GetProcesses();
                                                    foreach (Process p in pa)
                                                    {
                                                        {
                                                            // The name is matched at its start, so only the
                                                            // engine's own processes (ntcar...) are killed.
                                                            if (p.ProcessName.StartsWith("ntcar"))
                                                            {
                                                                p.Kill();
                                                            }
                                                        }
                                                    }

                                                    // A second snapshot is taken after the first kills.
                                                    // Each process in it is killed at most once, since
                                                    // the A2iARCPg and p_ tests form an if/else pair.
                                                    pa = Process.GetProcesses();
                                                    foreach (Process p in pa)
                                                    {
                                                        {
                                                            // Names are matched at their start, as above, so a
                                                            // process with p_ elsewhere in its name is left alone.
                                                            if (p.ProcessName.StartsWith("A2iARCPg"))
                                                            {
                                                                p.Kill();
                                                            }
                                                            else if (p.ProcessName.StartsWith("p_"))
                                                            {
                                                                p.Kill();
                                                            }
                                                        }
                                                    }
                                                    //Find index wheretag starts
                                                    int StartOfPathIndex = Final_api_xml_string.IndexOf("<path sv=\"") + 10;

                                                    //Find index where first "  comes after the start of the tag
                                                    int EndOfPathIndex = Final_api_xml_string.IndexOf("\"", StartOfPathIndex);

                                                    //Parse the script out from inside the  <path> </path> tags
                                                    string DirectoryEngineBin = Final_api_xml_string.Substring(StartOfPathIndex, EndOfPathIndex - StartOfPathIndex);


                                                    // The path is the text between the quotes of the sv
                                                    // attribute: +10 skips the ten characters of <path
                                                    // sv=", and the end is the next double quote. For
                                                    // <path sv="D:\eng\bin"/> the result is D:\eng\bin.
                                                    // If the tag is missing, IndexOf gives -1 and the
                                                    // start becomes 9. If no quote follows the start,
                                                    // Substring throws and the catch below takes it.
                                                    PrintThis(0, -1, "DirectoryEngineBin Folder is = " + DirectoryEngineBin);

                                                    // Only files directly in DirectoryEngineBin are
                                                    // visited, not subfolders. Each one is opened for
                                                    // reading and released at once without anything
                                                    // being read. A file that cannot be opened is passed
                                                    // over silently by the bare catch, and the loop
                                                    // moves on to the next.
                                                    if (Directory.Exists(DirectoryEngineBin))
                                                    {
                                                        DirectoryInfo d1 = new DirectoryInfo(DirectoryEngineBin);
                                                        foreach (FileInfo f in d1.GetFiles())
                                                        {
                                                            try
                                                            {
                                                                using (FileStream aFile = f.OpenRead())
                                                                {

                                                                }
                                                            }
                                                            catch // Note the absence of "(Exception e)" from the catch command.
                                                            {
                                                            }
                                                        }
                                                    }

                                                    else
                                                    {
                                                        PrintThis(0, rc, "API.XML Path doesn't exist so cant start engine;  path = " + DirectoryEngineBin);

                                                    }
                                                }
                                                else
                                                {
                                                    PrintThis(0, rc, "No API.xml file found, Must be Centralized,  check selftest");

                                                }
                                            }
                                        }
                                        catch (Exception sr)
                                        {       //If it isnt there that means this telleroid is not distributed and not running on an engine(follower) server also, so keep going.

                                            // Reached from any failure while reading api.xml,
                                            // killing a process or parsing the path. Only the
                                            // message is logged, and the round still continues to
                                            // the sleep and reopen below.
                                            PrintThis(0, -1, "Exception Caught in Retry Loop most likely permission on Distributed Retry: Ex.message = " + sr.Message);
                                        }
                                        try
                                        {

                                            // The 4500 ms wait spaces the retries. The close
                                            // releases the handle left by the failed open on this
                                            // same instance before orbocar_open is called on it
                                            // again.
                                            System.Threading.Thread.Sleep(4500);
                                            PrintThis(3, 0, "attempting OrbocarClose to clearFD on retry loop");
                                            rc = OnlineOrboInst.orbocar_close(OnlineOrboInst.GetFd());
                                            PrintThis(3, 0, "Came out of Orbocar Close in REtry with RC = " + rc);
                                            PrintThis(3, -1, "Attempting to start Orbocar_Open inside Retry Loop engine = " + GlobalConfigFile.ServerName);
                                            // Uses the current ServerName, which the swap at the
                                            // end of the previous round may have changed.
                                            rc = OnlineOrboInst.orbocar_open(GlobalConfigFile.ServerName,                    GlobalConfigFile.Port,                                             GlobalConfigFile.Username,                                                     GlobalConfigFile.Password,                                               GlobalConfigFile.Version);
                                            PrintThis(4, -1, "Came out from Orbocar_Open with New RC = " + rc + " engine = " + GlobalConfigFile.ServerName);

                                        }
                                        catch (Exception e)
                                        {

                                            PrintThis(0, rc, "Orbocar_Open RC or Exception, 00.000 " + e);
                                            // The open did not succeed, whatever code rc still holds.
                                            rc = -1;

                                        }

                                        // Alternates between the two servers after every attempt,
                                        // including a successful one. With ServerName A and
                                        // ServerName2 B, the first open and the first retry both
                                        // use A; after the swap the next retry uses B, and the one
                                        // after that A again. If a retry succeeds, the swap still
                                        // runs, so the server just connected to is then held in
                                        // ServerName2. An empty ServerName2 leaves ServerName
                                        // fixed.
                                        if (GlobalConfigFile.ServerName2 != "")
                                        {
                                            string tempserver = GlobalConfigFile.ServerName;
                                            GlobalConfigFile.ServerName = GlobalConfigFile.ServerName2;
                                            GlobalConfigFile.ServerName2 = tempserver;
                                        }

                                        // Set on every round, including the one whose open just
                                        // succeeded. The success block after the loop clears it
                                        // again when rc is 0.
                                        FailedToConnect = true;

                                    }
                                    while ((rc != 0) && (!EmergencyStop));
                                }
                                catch (Exception e)
                                {

                                    // An exception that escapes the inner tries, such as
                                    // SetCurrentDirectory failing, ends the retry loop with rc
                                    // still non-zero, so the connection is not marked in process.
                                    PrintThis(0, -1, "Exception Caught on Retry Routing,  " + e.Message);

                                }
                            }
#endregion

                            #region Orbocar_Open Received OK

                            // Reached with rc 0 after either the first open or a successful retry.
                            // When EmergencyStop ended the retries instead, rc is non-zero and
                            // InProcess stays false.
                            if (rc == 0)
                            {
                                //Indicate this inside Configfile struct that Ixvivik is connected                                
                                PrintThis(4, -1, "InProcess is equal to --> " + InProcess.ToString());
                                InProcess = true;
                                FailedToConnect = false;
                                PrintThis(4, -1, "InProcess is equal to --> " + InProcess.ToString());
                            }

                            #endregion

                            #region Initialize orbo 

                            try
                            {

                                PrintThis(1, rc, "Orbocar Open");
                                PrintThis(1, -1, "Entering Initialization Phase");
                            }
                            catch (Exception e)
                            {
                                PrintThis(0, -1, "Exception caught at Try 00.001 " + e);

                            }

                            // Runs after every open sequence whatever rc holds, so it also runs
                            // when EmergencyStop ended the retries without a connection.
                            InitializeEverythingCAR();

#endregion

                        }

                    }
                    catch (Exception e)
                    {
                        // Any exception from reading the configuration or from the open sequence
                        // lands here. The pass then continues into the main loop with whatever
                        // InProcess and rc hold.
                        PrintThis(0, -1, "Exception Caught in ObjectLock open Sequence");
                    }
                }

                #endregion

                #region InProcess Loop

            //Go into a forever "wait a while till something comes through" loop, while Ixvivik connection is deemed in Process

                string tempworkingdir;

                // The working directory is put back to OriginalWorkingDirectory, so SetCWD is in
                // effect only while opening. The main loop and everything it calls run in the
                // original directory. A failure here is logged and ignored.
                try
                {
                    //The OrboX, atleast OrboW and higher set the Current working directory, this must be done for the openning of a log 
                    if (GlobalConfigFile.SetCWD.Length > 0)
                    {

                        tempworkingdir = System.IO.Directory.GetCurrentDirectory();
                        PrintThis(1, -1, "Resetting CWD back from " + tempworkingdir);
                        System.IO.Directory.SetCurrentDirectory(OriginalWorkingDirectory);

                        tempworkingdir = System.IO.Directory.GetCurrentDirectory();
                        PrintThis(1, -1, "Resetting CWD complete, back too " + tempworkingdir);
                    }

                }
                catch (Exception e)
                {
                    PrintThis(0, -1, "Couldn't Resett CWD due too...  " + e.Message);
                }

                try
                {
                    // An emergency stop set during the open sequence skips the main loop entirely.
                    if (EmergencyStop)
                    {
                        goto Cleanup;
                    }


                    while (true)
                    {

                        PrintThis(5, -1, "Entering Main Loop");

                        // Set on every loop pass. Within the loop only the sleep-and-close path
                        // below clears it, and that is what lets the loop break at the bottom.
                        InProcess = true;

                        #region Get DPM on Orbo,  to Set Current HWM and LWM to keep count

                        try
                        {
                            //Get DPM and HWM and LWM if Ixvivik DB connected OK loop
                            LogFile.Refresh();
                            // HWM and LWM are passed by reference and DPM is an out value, so all
                            // three are refreshed from the engine. A non-zero rc leaves the main
                            // loop through Cleanup. An exception is only logged, and the round
                            // continues with the previous marks.
                            rc = OnlineOrboInst.orbocar_get_dpm(OnlineOrboInst.GetFd(), out CurrentDPM, ref CurrentHWM, ref CurrentLWM);

                            PrintThis(5, rc, "Orbocar_get_dpm");

                            if (rc != 0)
                            {
                                goto Cleanup;
                            }
                        }
                        catch (Exception e)
                        {
                            PrintThis(0, -1, "Exception caught at Try 00.100 " + e);
                        }

                        #endregion

                        #region If Merchant,  Sets default HWM LWM and DPM for TESTING

                        try
                        {
                            // Merchant mode replaces what the engine just reported with fixed
                            // marks. Sending then stops once the watermark reaches 250, and
                            // receiving goes on until it drops to 0.
                            if (GlobalConfigFile.Merchant)
                            {
                                CurrentHWM = 250;
                                CurrentLWM = 0;
                                CurrentDPM = 50;
                            }
                        }
                        catch (Exception e)
                        {
                            PrintThis(0, -1, "Exception caught at Try 00.101 " + e);
                        }

                        #endregion

                        #region Process Items in outgoing IquaReco Queue until exiting criteria

                        //Now loop through each of them, putting each grouping of messages into the work area, until the work area has been filled
                        try
                        {
                            // Sends while the engine has room. After each item the watermark is
                            // read again, and sending stops when it reaches the high mark or the
                            // queue empties. The body runs once before the test, so one item is
                            // sent even if the watermark is already at or above HWM. With HWM 250
                            // and WM 240, items go out until a reading shows 250 or more.
                            if (IquaRecoQueues.HasRequests())
                            {   //Go into this loop while there is something inside the IQUAQueue, until WorkArea is full

                                do
                                {

                                    PrintThis(1, -1, "Entering do send loop");

                                    /*
                                    * This method uses the IQUARecomsg as a generic wrapper for whatever type of
                                    * request this might be.   The message type can be determined either in-line
                                    * or via reflection.    As of 3/26/08,  we are REQest_enum, told that there
                                    * is a request message, and knowing that the request will be a Circularrecomsg_t
                                    * simply find that, unwrap and send...
                                    * 
                                    * */
                                    rc = ProcessItem();

                                    // A ProcessItem result of 1 or more ends the main loop through
                                    // Cleanup; 0 and negative results let sending continue.
                                    if (rc >= 1) goto Cleanup;

                                    rc = OnlineOrboInst.orbocar_get_watermark(OnlineOrboInst.GetFd(), out CurrentWM);

                                    PrintThis(2, rc, "orbocar_get_wm");

                                    if (rc != 0)
                                    {
                                        goto Cleanup;
                                    }

                                    // The stop flag is checked after every item, so once it is set
                                    // the rest of a long queue is left unsent.
                                    if (EmergencyStop)
                                    {
                                        goto Cleanup;

                                    }

                                }
                                while (((CurrentWM < CurrentHWM) && IquaRecoQueues.HasRequests()));


                            }

                        }
                        catch (Exception e)
                        {
                            PrintThis(0, -1, "Exception caught at Try 00.110 " + e);
                        }

                        PrintThis(5, -1, "Current WM = " + CurrentWM + "; IQUAQUEUE Count = " + IquaRecoQueues.IncomingCount());

#endregion

                        #region Process Items in incoming Orbo response queue until exiting criteria

                        try
                        {
                            // Collects results while requests are in transit and the engine
                            // watermark is above the low mark. Like the send loop, it runs once
                            // before testing, so ProcessResult is called at least once even when
                            // WM is already at or below LWM. With LWM 0 it goes on until WM reads
                            // 0 or TransitHash is empty.
                            if (TransitHash.Count > 0)
                            {
                                do
                                {

                                    PrintThis(5, -1, "Entering do receive loop");

                                    PrintThis(5, -1, "Current WM = " + CurrentWM + " TransitQueue has " + TransitHash.Count + " Before First Process");

                                    ProcessResult();


                                    PrintThis(5, -1, "Current WM = " + CurrentWM + " TransitQueue has " + TransitHash.Count + " After First Process");

                                    rc = OnlineOrboInst.orbocar_get_watermark(OnlineOrboInst.GetFd(), out CurrentWM);

                                    PrintThis(6, rc, "orbocar_get_wm");
                                    PrintThis(6, -1, "Current WM = " + CurrentWM + " Current LWM = " + CurrentLWM + " Current HWM = " + CurrentHWM + " end of First area do-while loop");
                                    if (rc != 0)
                                    {
                                        goto Cleanup;
                                    }

                                    if (EmergencyStop)
                                    {
                                        goto Cleanup;
                                    }




                                }
                                while ((CurrentWM > CurrentLWM) && (TransitHash.Count > 0));

                            }
                        }
                        catch (Exception e)
                        {
                            PrintThis(0, -1, "Exception caught at Try 00.120 " + e);
                        }

                        #endregion

                        #region Get Watermark again to see if it changed since results

                        try
                        {

                            // This reading decides two things: whether the single extra receive
                            // below runs, and whether the main loop returns to the top without
                            // sleeping. A non-zero rc leaves through Cleanup; an exception leaves
                            // CurrentWM at its last value.
                            rc = OnlineOrboInst.orbocar_get_watermark(OnlineOrboInst.GetFd(), out CurrentWM);

                            PrintThis(5, rc, "orbocar_get_wm");
                            if (rc != 0)
                            {
                                goto Cleanup;
                            }

                        }
                        catch (Exception e)
                        {
                            PrintThis(0, -1, "Exception caught at Try 00.130 " + e);

                        }

#endregion 

                        #region Process Items in Ixvivik Incoming Work area that werent pu into Transit until exiting criteria

                        // Does one more receive whenever the engine still holds work, also work
                        // that is no longer in transit (ProcessResult drops what it does not know),
                        // so the watermark can fall. This is a single pass, not a loop.
                        try
                        {
                            /* Check and if needed Dispatch Items from the engine's work area */

                            if (CurrentWM != 0)
                            {



                                PrintThis(5, -1, "Entering do recieve loop");


                                PrintThis(5, -1, "Current WM = " + CurrentWM + " TransitQueue has " + TransitHash.Count + " Before Second Process");
                                ProcessResult();


                                PrintThis(6, -1, "Current WM = " + CurrentWM + " TransitQueue has " + TransitHash.Count + " After First Process");


                            }

                            if (EmergencyStop)
                            {
                                goto Cleanup;
                            }
                        }
                        catch (Exception e)
                        {
                            PrintThis(0, -1, "Exception caught at Try 00.140 " + e.Message);
                        }

                        #endregion

                        #region Finished Inside Main Loop

                        //Nothing left to send but the work area still holds items, so go round again for the results
                        if ((IquaRecoQueues.HasRequests() == false) && (CurrentWM > 0))
                        {
                            // Returns to the top of the main loop at once, skipping the sleep, the
                            // directory reset and the exit test. The next round sets InProcess
                            // again and re-reads DPM and the marks. With no requests and WM 3, the
                            // loop keeps cycling this way without sleeping until the watermark
                            // reads 0.
                            continue;
                        }

                    //Diplay information for the Finished Inside Main Loop
                        PrintThis(5, -1, "Finished Inside Main Loop");

                        if (EmergencyStop)
                        {
                            goto Cleanup;
                        }



                    #endregion 

                        #region Go to Sleep

                        // The sleep starts only when nothing waits to be sent and nothing is in
                        // transit. With bool operands, & gives the same result as && but always
                        // evaluates both sides. If either one holds work, this round skips the
                        // sleep and goes to the directory reset and exit test, where InProcess is
                        // still true.
                        if ((IquaRecoQueues.HasRequests() == false) & (TransitHash.Count == 0))
                        {

                            PrintThis(4, -1, "All Que's are at 0, about to go into sleep");

                            //Until OrboAdapter/CoreProcessor sends again, go to sleep to save CPU


                            try
                            {

                                // The log shows the delay divided by 1000, while Thread.Sleep
                                // takes milliseconds, so a SleepOnShutdown of 30000 is reported as
                                // 30 seconds. An exception from Sleep, such as one from a negative
                                // value, is caught and logged below.
                                string seconds = string.Format("***** going to sleep {0} seconds.", GlobalConfigFile.SleepOnShutdown / 1000);
                                PrintThis(5, -1, seconds);
                                System.Threading.Thread.Sleep((GlobalConfigFile.SleepOnShutdown));
                            }
                            catch (Exception e)
                            {
                                PrintThis(8, -1, "Exception caught at Try 00.141 " + e);
                            }
                            // Checked again after the sleep. EmergencyStop alone is also enough to
                            // close, even with work queued. If work arrived during the sleep and
                            // no stop is set, nothing is closed and the main loop continues.
                            if (((IquaRecoQueues.HasRequests() == false) & (TransitHash.Count == 0)) | EmergencyStop)
                            {

                                PrintThis(4, -1, "Came out of Sleep, all Que's still at 0, about to close");


                                // Clearing InProcess here is what lets the main loop end at its
                                // bottom test, unless the reopen below sets it again.
                                InProcess = false;

                                try
                                {
                                    // rc now holds the close result, which both the log handling
                                    // and the second close below test.
                                    rc = OnlineOrboInst.orbocar_close(OnlineOrboInst.GetFd());
                                    PrintThis(0, -1, "Orbocar Closed Successfully");
                                }
                                catch (Exception e)
                                {
                                    PrintThis(0, -1, "Exception caught at Try 00.220 " + e);
                                }


                                try
                                {

                                    InProcess = false;

                                    //To be OK,  it still means that we need to close (most likely because OrboCAR decided to exit)

                                    PrintThis(2, rc, "Orbocar_close");

                                    // On this first attempt the log is closed only when the close
                                    // returned 0.
                                    if ((OutputLogOpen) && (rc == 0))
                                    {
                                        PrintThis(1, -1, "Closing Log");

                                        m_logstream.Close();
                                        m_logstream = null;
                                        OutputLogOpen = false;
                                    }

                                }
                                catch (Exception e)
                                {
                                    PrintThis(0, -1, "Exception caught at 00.230 " + e);
                                }
                                try
                                {

                                    // The same test is read a third time, after the close. If it
                                    // still holds, the code closes once more when the first close
                                    // failed, then closes the log whatever rc is. If work appeared
                                    // during the close, the else branch reopens the connection.
                                    if (((IquaRecoQueues.HasRequests() == false) & (TransitHash.Count == 0)) | EmergencyStop)
                                    {

                                        if (rc != 0)
                                        {

                                            try
                                            {

                                                InProcess = false;
                                                rc = OnlineOrboInst.orbocar_close(OnlineOrboInst.GetFd());
                                                InProcess = false;
                                                PrintThis(0, -1, "Orbocar Closed Successfully");

                                            }
                                            catch (Exception e)
                                            {
                                                PrintThis(0, -1, "Exception caught at 00.241 " + e);
                                            }

                                        }
                                        if (OutputLogOpen)
                                        {

                                            try
                                            {

                                                PrintThis(1, -1, "Closing Log");
                                                m_logstream.Close();
                                                m_logstream = null;
                                                OutputLogOpen = false;

                                            }
                                            catch (Exception e)
                                            {

                                                PrintThis(0, -1, "Exception cuaght on 00.242 " + e);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        try
                                        {
                                            // InProcess was cleared just above on this path, so
                                            // this branch normally runs and reopens on the same
                                            // Orbocar instance, not a new one.
                                            if (!InProcess)
                                            {

                                                #region local vars

                                                string NewWorkingDirectory = "";

                                                try
                                                {
                                                    if (GlobalConfigFile.SetCWD.Length > 0)
                                                    {

                                                        NewWorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                                                        PrintThis(1, -1, NewWorkingDirectory);
                                                        System.IO.Directory.SetCurrentDirectory(GlobalConfigFile.SetCWD);

                                                        NewWorkingDirectory = System.IO.Directory.GetCurrentDirectory();
                                                        PrintThis(1, -1, NewWorkingDirectory);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    PrintThis(0, -1, "Exception  Caught Setting Current Working Directory: " + e.Message);
                                                }
                                                #endregion




                                                #region Initial open

                                                // A single open attempt. Unlike the start of the
                                                // pass, there is no retry loop, no 4.5 second wait,
                                                // no server swap and no FailedToConnect update.
                                                try
                                                {

                                                    PrintThis(3, -1, "Attempting to start Orbocar_Open");
                                                    rc = OnlineOrboInst.orbocar_open(GlobalConfigFile.ServerName, GlobalConfigFile.Port, GlobalConfigFile.Username, GlobalConfigFile.Password, GlobalConfigFile.Version);
                                                    PrintThis(4, -1, "Came out from Orbocar_Open");

                                                }
                                                catch (Exception e)
                                                {

                                                    PrintThis(0, rc, "Orbocar_Open RC or Exception, 00.000 " + e);
                                                    rc = -1;

                                                }

                                                #endregion

                                                #region Failed to open on first try, then we will retry, cgecking api.xml to kill offline engines

                                                try
                                                {
                                                    // On failure, one round of api.xml handling runs,
                                                    // with the same file search, process kills, path
                                                    // parsing and engine file pass as the retry loop.
                                                    // The code then moves on without opening again.
                                                    if (rc != 0)
                                                    {
                                                        #region Orbocar Failed to open,  API.xml check , Retry Loop 

                                                        //Overall Failed to open on the first try also,   this could mean orbog is still down or, that the current api.xml error the if statement is for is true at this moment

                                                        //Initialize the api.xml file path to null
                                                        string ApiXMLActualFile = null;

                                                        //Tell it we failed and why
                                                        PrintThis(0, rc, "Orbocar_Open Failed: Inside Retry Loop");

                                                        //Look for API.XML file here or on the actual directory of the windows service/console (Depending on "InConsole" setting) Database-indepdent Independant

                                                        if (System.IO.File.Exists("api.xml"))
                                                        {
                                                            ApiXMLActualFile = "api.xml";
                                                        }

                                                        //See if it was there now
                                                        if (System.IO.File.Exists(OriginalWorkingDirectory + "\\api.xml"))
                                                        {
                                                            ApiXMLActualFile = OriginalWorkingDirectory + "\\api.xml";
                                                        }




                                                        // With no api.xml in either place, nothing further
                                                        // happens on this failed reopen.
                                                        if (ApiXMLActualFile != null)
                                                        {

                                                            //Create a new stream to read the api.xml file, which tells us what DB this OrboCAR connects too.


                                                            StreamReader sr_apixml = new StreamReader(ApiXMLActualFile);


                                                            //set the final result too the StreamReader contents
                                                            string Final_api_xml_string = sr_apixml.ReadToEnd();
                                                            sr_apixml.Close();

                                                            if (Final_api_xml_string.Contains("real_time sv=\"1\""))
                                                            {

                                                                PrintThis(0, rc, "Found api.xml file so killing any current Teller engines still on causing API error");

                                                                // Same kill order as in the retry loop: every ntcar
                                                                // process first, then, from a fresh snapshot,
                                                                // A2iARCPg and p_ processes. An exception from Kill
                                                                // goes to the empty catch after this block and ends
                                                                // the handling for this reopen.
                                                                Process[] pa = Process.GetProcesses();
                                                                foreach (Process p in pa)
                                                                {
                                                                    {
                                                                        if (p.ProcessName.StartsWith("ntcar"))
                                                                        {
                                                                            p.Kill();
                                                                        }
                                                                    }
                                                                }

                                                                pa = Process.GetProcesses();
                                                                foreach (Process p in pa)
                                                                {
                                                                    {
                                                                        if (p.ProcessName.StartsWith("A2iARCPg"))
                                                                        {
                                                                            p.Kill();
                                                                        }
                                                                        else if (p.ProcessName.StartsWith("p_"))
                                                                        {
                                                                            p.Kill();
                                                                        }
                                                                    }
                                                                }

                                                                //Find index wheretag starts
                                                                int StartOfPathIndex = Final_api_xml_string.IndexOf("<path sv=\"") + 10;

                                                                //Find index where first "  comes after the start of the tag
                                                                int EndOfPathIndex = Final_api_xml_string.IndexOf("\"", StartOfPathIndex);

                                                                //Parse the script out from inside the  <path> </path> tags
                                                                string DirectoryEngineBin = Final_api_xml_string.Substring(StartOfPathIndex, EndOfPathIndex - StartOfPathIndex);

                                                                // If the parsed path exists, each top-level file is
                                                                // opened and released as in the retry loop. Unlike
                                                                // there, the parsed path is not logged first.
                                                                if (Directory.Exists(DirectoryEngineBin))
                                                                {
                                                                    DirectoryInfo d1 = new DirectoryInfo(DirectoryEngineBin);
                                                                    foreach (FileInfo f in d1.GetFiles())
                                                                    {
                                                                        try
                                                                        {
                                                                            using (FileStream aFile = f.OpenRead())
                                                                            {

                                                                            }
                                                                        }
                                                                        catch // Note the absence of "(Exception e)" from the catch command.
                                                                        {
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    PrintThis(0, rc, "API.XML Path doesn't exist so cant start engine;  path = " + DirectoryEngineBin);

                                                                }
                                                            }
                                                            else
                                                            {
                                                                PrintThis(0, rc, "No API.xml file found, Must be Centralized,  check selftest");

                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                }
                                                catch (Exception e)
                                                {

                                                }
                                                // The empty catch above drops any exception from the
                                                // api.xml handling without logging it. Only an rc of
                                                // 0 marks the connection in process again; otherwise
                                                // InProcess stays false and the main loop ends at
                                                // its bottom test.
                                                if (rc == 0)
                                                {
                                                    PrintThis(4, -1, "InProcess is equal to --> " + InProcess.ToString());
                                                    InProcess = true;
                                                    PrintThis(4, -1, "InProcess is equal to --> " + InProcess.ToString());
                                                }

                                                #region Initialize orbo 

                                                #region Initialize orbo 

                                                // InitializeEverythingCAR runs inside this try and
                                                // once more after it, whether or not the reopen
                                                // succeeded. An exception in the first call is
                                                // logged by message here. One in the second call
                                                // reaches the catch around the whole reopen.
                                                try
                                                {

                                                    PrintThis(1, rc, "Orbocar Open");
                                                    PrintThis(1, -1, "Entering Initialization Phase");



                                                    InitializeEverythingCAR();
                                                }
                                                catch (Exception e)
                                                {
                                                    PrintThis(0, -1, "Exception caught at Try 00.001 " + e.Message);

                                                }

                                                InitializeEverythingCAR();

                                                #endregion

                                                #endregion



                                                #endregion
                                            }

                                        }


                                        catch (Exception e)
                                        {

                                            PrintThis(0, -1, "Exception caught at 00.245 " + e.Message);
                                        }




                                    }

                                }
                                catch (Exception e)
                                {

                                    PrintThis(0, -1, "Exception cuaght on 00.240 " + e.Message);
                                }
                            }
                        }
                        #region SetCurrendWorkingDirectory

                        // Runs at the end of every main loop round that gets this far, so a
                        // directory changed for a reopen is restored before the next round.
                        try
                        {
                            //The OrboX, atleast OrboW and higher set the Current working directory, this must be done for the openning of a log 
                            if (GlobalConfigFile.SetCWD.Length > 0)
                            {

                                tempworkingdir = System.IO.Directory.GetCurrentDirectory();
                                PrintThis(1, -1, "Resetting CWD back from " + tempworkingdir);
                                System.IO.Directory.SetCurrentDirectory(OriginalWorkingDirectory);

                                tempworkingdir = System.IO.Directory.GetCurrentDirectory();
                                PrintThis(1, -1, "Resetting CWD complete, back too " + tempworkingdir);
                            }

                        }
                        catch (Exception e)
                        {
                            PrintThis(0, -1, "Couldn't Resett CWD due too...  " + e.Message);
                        }


                        #endregion

                        // InProcess is false here after an idle close that was not followed by a
                        // successful reopen. In that case the loop ends and control falls through
                        // to Cleanup.
                        if (!InProcess)
                        {
                            break;
                        }
                    #endregion

                    #endregion
                    }
                }
                #region Log outside Processing

                catch (Exception e)
                {

                    // Any exception escaping the main loop is logged by message only and then also
                    // leads to Cleanup.
                    PrintThis(0, -1, "Exception caught at 0.00 " + e.Message);

                }
                //Once outside of the while 2 loop, falls through-to-here, prepare to cleanup and close
            Cleanup:
                // Leaving the main loop ends this pass's connection, so the next pass or the next
                // engine thread opens its new instance.
                InProcess = false;

            #endregion

                #region Emergency Break -skip to the cleanup area

            //There-is-no-other way of escaping Ixvivik connection, and is the just in-case Gracefull exit, that is less so
                if (EmergencyStop == true)
                {
                    // On an emergency stop the connection is closed here even if the idle path
                    // already closed it. The log is closed only when this close returned 0.
                    InProcess = false;

                    try
                    {
                        rc = OnlineOrboInst.orbocar_close(OnlineOrboInst.GetFd());
                    }
                    catch (Exception e)
                    {
                        PrintThis(0, -1, "Exception caught at Try 00.300 " + e.Message);
                    }

                    try
                    {

                        InProcess = false;

                        //To be OK,  it still means that we need to close (most likely because OrboCAR decided to exit)

                        PrintThis(2, rc, "Orbocar_close");

                        if ((OutputLogOpen == true) && (rc == 0))
                        {
                            PrintThis(1, -1, "Closing Log");

                            m_logstream.Close();
                            m_logstream = null;
                            OutputLogOpen = false;
                        }

                    }
                    catch (Exception e)
                    {
                        PrintThis(0, -1, "Exception caught at Try 00.220 " + e.Message);
                    }
                }
            #endregion

                PrintThis(1, -1, "OrboEngineMain Thread ====================> END");

                #region Try to gracefully exit by waiting until Interprocess communicaitons with OrboCAR are able to close
                //Try to gracefully exit by waiting until Interprocess communicaitons with OrboCAR are able to close

                //Make sure the outgoing, incoming and queue of results that are waiting to be sent back are all empty before we close orbo
                // An emergency stop ends the thread whatever is left.
                if (EmergencyStop || ((IquaRecoQueues.HasRequests() == false) && (IquaRecoQueues.HasResults() == false) && (TransitHash.Count <= 0)))
                {
                    // Leaving the outer loop returns from the method and ends the engine thread.
                    // HasResults is checked here too, so results still waiting to be passed back
                    // keep the thread going for another pass.
                    break;
                }
                // Work is still queued, so the handle is closed and the outer loop starts a new
                // pass. That pass rereads the configuration, builds a new Orbocar and opens again.
                rc = OnlineOrboInst.orbocar_close(OnlineOrboInst.GetFd());

                #endregion

            }
        }
        #endregion


    }
}
