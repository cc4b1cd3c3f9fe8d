/*
 * Builds the XML result sections for one processed document and loads the text configuration that
 * shapes them. XMLStartNode writes a Request echo and a GeneralInformation block under the
 * caller's elements. IQUResultsParsing and IQAResultsParsing each append Test elements whose
 * Passed, Failed or NotTested value comes from status bits. Some of those bits count only when the
 * matching Engine_* or InternalError switch is on, and those switches, like the Micr threshold
 * that MicrCompare reads, are set by ReadConfigurationFile through ConfigFileDecide. Every XML
 * node is created from the shared XMLOutput document, and exceptions inside the method bodies are
 * logged through PrintThis with a numbered tag rather than thrown.
 */
using OrboInfra;
using System;
using OrboProxy;
using System.Xml;
using System.IO;
using OrboInfra.Results;
using OrboInfra.Types;
using System.Reflection;


namespace OrboMain
{
    public partial class VelsaZa
    {
        /// <summary>
        /// Adds a Request element to objRootElement, sets Response's Status attribute from rc and
        /// appends a GeneralInformation element to Response. Only BufRes[0] is read. Nodes are
        /// created by XMLOutput, so Response and objRootElement must belong to that same document,
        /// or AppendChild throws ArgumentException, which lands in the catch below.
        /// </summary>
        private void XMLStartNode(s_advres[] BufRes, int rc, XmlElement Response, XmlElement objRootElement, System.Collections.ArrayList RecognitionResult)
        {
            try
            {
                // Entries 8, 9 and 4 of RecognitionResult must be strings or null. Another type
                // makes the cast throw, and a list with fewer than nine entries throws here.
                // Either way nothing is appended.
                string iqaSetId = (string)RecognitionResult[8];
                string carIcrSetId = (string)RecognitionResult[9];
                string Mic = (string)RecognitionResult[4];
                string docType = "";
                String errmsg = "";

                // Request echoes the input identifiers: DocID from the first result's docname,
                // then CarIcrSetId, IqaSetId and MicrBuffer from RecognitionResult.
                XmlElement node = XMLOutput.CreateElement("Request");
                XmlElement docid = XMLOutput.CreateElement("DocID");
                XmlElement caricrsetid = XMLOutput.CreateElement("CarIcrSetId");
                XmlElement iquasetid = XMLOutput.CreateElement("IqaSetId");
                XmlElement micbuf = XMLOutput.CreateElement("MicrBuffer");

                XmlText docidText = XMLOutput.CreateTextNode(BufRes[0].docname);
                XmlText caricrsetidText = XMLOutput.CreateTextNode(carIcrSetId);
                XmlText iquasetidText = XMLOutput.CreateTextNode(iqaSetId);
                XmlText MicbufText = XMLOutput.CreateTextNode(Mic);

                node.AppendChild(docid);
                node.AppendChild(caricrsetid);
                node.AppendChild(iquasetid);
                node.AppendChild(micbuf);

                docid.AppendChild(docidText);
                caricrsetid.AppendChild(caricrsetidText);
                iquasetid.AppendChild(iquasetidText);
                micbuf.AppendChild(MicbufText);

                // Request is attached before Status and GeneralInformation are built. A later
                // exception, such as a null reserved text reaching Contains, leaves Request in the
                // output with no GeneralInformation.
                objRootElement.AppendChild(node);

                XmlAttribute status = XMLOutput.CreateAttribute("Status");

                if (rc == 0)
                {
                    // The attribute is attached first and given its value afterwards, which works
                    // because it is the same object. Any nonzero rc, negative ones included,
                    // reports Error.
                    Response.Attributes.Append(status);
                    status.Value = "Success";
                }
                else
                {
                    Response.Attributes.Append(status);
                    status.Value = "Error";
                }

                XmlElement GeneralInfo = XMLOutput.CreateElement("GeneralInformation");

                XmlElement Engine = XMLOutput.CreateElement("Engine");
                XmlElement Country = XMLOutput.CreateElement("Country");
                XmlElement Time = XMLOutput.CreateElement("ElapsedTimeInMsec");
                XmlElement ImageOrientationFeature = XMLOutput.CreateElement("ImageOrientationFeature");
                XmlElement ImageOrientation = XMLOutput.CreateElement("ImageOrientation");
                XmlElement ErrorCode = XMLOutput.CreateElement("ErrorCode");
                XmlElement ErrorMessage = XMLOutput.CreateElement("ErrorMessage");
                XmlElement DocType = XMLOutput.CreateElement("DocType");
                XmlElement PaperName = XMLOutput.CreateElement("Paper_Name");

                // Maps the first result's numeric document type to the DocType text. For example,
                // 3 gives Business, 11 gives Unknown Doctype, and a code with no case, such as 7,
                // gives Default.
                switch (BufRes[0].doctype)
                {

                    case 2:
                        docType = "Personal";
                        break;
                    case 3:
                        docType = "Business";
                        break;
                    case 14:
                        docType = "ATM Endorsement String";
                        break;
                    case 16:
                        docType = "Form";
                        break;
                    case 9:
                        docType = "Ignore";
                        break;
                    case 15:
                        docType = "Internal Reserved - shouldn't see this - Dana";
                        break;
                    case 90:
                        docType = "IQ Test";
                        break;
                    case 17:
                        docType = "IRD";
                        break;
                    case 13:
                        docType = "Travelers Check";
                        break;
                    case 11:
                        docType = "Unknown Doctype";
                        break;
                    case 4:
                        docType = "Cashin";
                        break;
                    case 5:
                        docType = "Cashout";
                        break;
                    case 6:
                        docType = "Deposit";
                        break;
                    case 1:
                        docType = "Stub";
                        break;
                    case 12:
                        docType = "Money Order";
                        break;
                    default:
                        docType = "Default";
                        break;


                }
                string docName = "";

                // The paper name is cut out of the reserved text. It starts 4 characters after
                // "Ppr", which skips the marker and one separator, and runs up to the next space
                // or the end of the text. For example "x Ppr:Std y" gives "Std". If "Ppr" is
                // absent, Paper_Name stays empty.
                string docNameString = BufRes[0].reserved;
                int docNamePPR;
                if (docNameString.Contains("Ppr"))
                {
                    docNamePPR = docNameString.IndexOf("Ppr");
                    docName = docNameString.Substring(docNamePPR + 4);
                    docNamePPR = docName.IndexOf(" ");
                    if (docNamePPR >= 0)
                        docName = docName.Remove(docNamePPR);
                }

                // Engine, Country and ImageOrientationFeature are fixed texts.
                // ImageOrientationFeature always reads Rotated, whatever the image state. Only the
                // elapsed time, ImageOrientation, ErrorCode, ErrorMessage, DocType and Paper_Name
                // vary with the result.
                XmlText EngineText = XMLOutput.CreateTextNode("Ixvivik");
                XmlText CountryText = XMLOutput.CreateTextNode("USA");
                XmlText TimeText = XMLOutput.CreateTextNode(BufRes[0].ptime.ToString());
                XmlText OrientationFeature = XMLOutput.CreateTextNode("Rotated");
                XmlText docTypeText = XMLOutput.CreateTextNode(docType);
                XmlText paperNameText = XMLOutput.CreateTextNode(docName);
                string imgOrientationText = "";
                // Bit 256 of the first result's flags marks the image as rotated. Flags 0x101 give
                // Rotated and flags 0x001 give Normal. The test runs only when rc is 0, so on
                // error ImageOrientation is written empty.
                uint OrientationMask = 256;

                if (rc == 0)
                {
                    if ((BufRes[0].flags & OrientationMask) == OrientationMask)
                    {
                        imgOrientationText = "Rotated";
                    }

                    else
                    {
                        imgOrientationText = "Normal";
                    }

                }

                XmlText imgOrientation = XMLOutput.CreateTextNode(imgOrientationText);
                XmlText codeText = XMLOutput.CreateTextNode(rc.ToString());

                // The message text is fetched for every rc, including 0, and is written as
                // ErrorMessage beside the numeric ErrorCode.
                Orbocar.orbocar_perror(rc, out errmsg, 2048);

                XmlText messageText = XMLOutput.CreateTextNode(errmsg);

                // The order of these calls sets the order of GeneralInformation's children in the
                // output.
                GeneralInfo.AppendChild(Engine);
                GeneralInfo.AppendChild(Country);
                GeneralInfo.AppendChild(Time);
                GeneralInfo.AppendChild(ImageOrientationFeature);
                GeneralInfo.AppendChild(ImageOrientation);
                GeneralInfo.AppendChild(ErrorCode);
                GeneralInfo.AppendChild(ErrorMessage);
                GeneralInfo.AppendChild(DocType);
                GeneralInfo.AppendChild(PaperName);

                Engine.AppendChild(EngineText);
                Country.AppendChild(CountryText);
                Time.AppendChild(TimeText);
                ImageOrientationFeature.AppendChild(OrientationFeature);
                ImageOrientation.AppendChild(imgOrientation);
                ErrorCode.AppendChild(codeText);
                ErrorMessage.AppendChild(messageText);
                DocType.AppendChild(docTypeText);
                PaperName.AppendChild(paperNameText);

                Response.AppendChild(GeneralInfo);
            }
            catch (Exception except)
            {
                // The exception is logged at level 0 and swallowed. The caller sees nothing beyond
                // the log and whatever nodes were appended before the failure.
                PrintThis(0, -1, "Exception Caught at 06.000 " + except.Message);
            }
        }

        /// <summary>
        /// Decides one usability result for the field at fieldIndex and appends it under
        /// UsabilityTests as a Test element whose Name attribute is name. Precedence runs as
        /// follows: an enabled failure bit blocks every pass bit. Pass bits come from the field's
        /// own flags or from the document-level aiqadoc flags. Field bit 2048 is applied last and
        /// fails the test whatever the switches say.
        /// </summary>
        private void IQUResultsParsing(s_aiqares_doc IQUAResults, int fieldIndex, String name, XmlElement UsabilityTests)
        {
            try
            {

                int mask = 0;
                string iqaResult = "NotTested";
                int status = (int)IQUAResults.fields_buf[fieldIndex].flags;


                // Each of the four failure bits (16, 32, 8, 1) counts only while its switch is on;
                // with the switch off that bit is ignored. Example: status 20, which is bits 16
                // and 4, gives Failed with Engine_Unknown on and Passed with it off.
                if (GlobalConfigFile.Engine_Unknown)
                {
                    mask = 0;
                    mask = 16;   // 0x0000000000000010

                    if ((status & mask) == mask)
                    {
                        iqaResult = "Failed";
                    }

                }
                if (GlobalConfigFile.InternalError)
                {
                    mask = 0;
                    mask = 32; //0x0000000000000020
                    if ((status & mask) == mask)
                    {
                        iqaResult = "Failed";
                    }

                }
                if (GlobalConfigFile.Engine_Suspect)
                {
                    mask = 0;
                    mask = 8;   // 0x0000000000000008
                    if ((status & mask) == mask)
                    {
                        iqaResult = "Failed";
                    }

                }
                if (GlobalConfigFile.Engine_NotInspected)
                {
                    mask = 0;
                    mask = 1;    // 0x0000000000000001
                    if ((status & mask) == mask)
                    {
                        iqaResult = "Failed";
                    }

                }

                // Pass bits are examined only if no enabled failure bit fired. Any one of field
                // bit 4, document bit 65536 or document bit 131072 is enough, so a field with no
                // pass bit of its own still passes when the document carries either bit.
                if (iqaResult.Equals("NotTested"))
                {
                    mask = 0;
                    mask = 4; //0x0000000000000004
                    if ((status & mask) == mask)
                    {
                        iqaResult = "Passed";
                    }
                    mask = 65536; // 0x0000000000010000
                    if ((IQUAResults.aiqadoc.flags & mask) == mask)
                    {
                        iqaResult = "Passed";
                    }
                    mask = 131072;  // 0x0000000000020000
                    if ((IQUAResults.aiqadoc.flags & mask) == mask)
                    {
                        iqaResult = "Passed";
                    }

                }
                // This check runs unconditionally after all the others, so it overrides Passed.
                // Status 2052, which is bits 2048 and 4, ends as Failed even with every switch
                // off.
                mask = 0;
                mask = 2048;   // 0x0000000000000800
                if ((status & mask) == mask)
                {
                    iqaResult = "Failed";
                }

                // The Test element is created and appended only at the end, so an exception in any
                // step above adds nothing to UsabilityTests.
                XmlElement Test = XMLOutput.CreateElement("Test");
                XmlText testResultText = XMLOutput.CreateTextNode(iqaResult);
                XmlAttribute Name = XMLOutput.CreateAttribute("Name");
                Name.Value = name;
                Test.Attributes.Append(Name);
                Test.AppendChild(testResultText);
                UsabilityTests.AppendChild(Test);
            }
            catch (Exception except)
            {
                PrintThis(0, -1, "Exception Caught at 07.000 " + except);
            }
        }


        /// <summary>
        /// Appends one Test element under QualityTests for each active detector of the field at
        /// fieldIndex. Each Test is named by getIQADetectorName and valued Passed, Failed or
        /// NotTested. The detector's own status goes through the same four switch-gated failure
        /// bits as IQUResultsParsing, but only bit 4 can pass it. The document-level pass bits and
        /// the bit-2048 override do not apply here.
        /// </summary>
        private void IQAResultsParsing(s_aiqares_doc IQUAResults, int fieldIndex, XmlElement QualityTests)
        {
            try
            {
                int mask = 0;
                int detectorCount;

                // num_active_detectors is taken as the count of entries to read from
                // detectors_buf, and zero appends nothing. If reading an entry throws partway
                // through, the Tests already appended for earlier detectors stay in QualityTests.
                for (detectorCount = 0; detectorCount < IQUAResults.fields_buf[fieldIndex].num_active_detectors; detectorCount++)
                {
                    // The result is reset for each detector so that one detector's outcome never
                    // carries into the next.
                    string iqaResult = "NotTested";
                    int status = (int)IQUAResults.fields_buf[fieldIndex].detectors_buf[detectorCount].status;

                    if (GlobalConfigFile.Engine_Unknown)
                    {

                        mask = 16;   // 0x0000000000000010
                        if ((status & mask) == mask)
                        {
                            iqaResult = "Failed";
                        }

                    }
                    if (GlobalConfigFile.InternalError)
                    {

                        mask = 32; //0x0000000000000020
                        if ((status & mask) == mask)
                        {
                            iqaResult = "Failed";
                        }

                    }
                    if (GlobalConfigFile.Engine_Suspect)
                    {

                        mask = 8;   // 0x0000000000000008
                        if ((status & mask) == mask)
                        {
                            iqaResult = "Failed";
                        }

                    }
                    if (GlobalConfigFile.Engine_NotInspected)
                    {

                        mask = 1;    // 0x0000000000000001
                        if ((status & mask) == mask)
                        {
                            iqaResult = "Failed";
                        }
                    }

                    // Example: status 4 with no enabled failure bit gives Passed, and status 0
                    // gives NotTested. Status 12, which is bits 8 and 4, gives Failed with
                    // Engine_Suspect on and Passed with it off.
                    if (iqaResult.Equals("NotTested"))
                    {

                        mask = 4; //0x0000000000000004
                        if ((status & mask) == mask)
                        {
                            iqaResult = "Passed";
                        }

                    }

                    // A detector type with no mapping yields an empty Name attribute rather than
                    // an error.
                    string detectName = getIQADetectorName(IQUAResults.fields_buf[fieldIndex].detectors_buf[detectorCount].detector_type);

                    XmlElement Test = XMLOutput.CreateElement("Test");
                    XmlText testResultText = XMLOutput.CreateTextNode(iqaResult);
                    XmlAttribute Name = XMLOutput.CreateAttribute("Name");
                    Name.Value = detectName;
                    Test.Attributes.Append(Name);
                    Test.AppendChild(testResultText);
                    QualityTests.AppendChild(Test);
                }
            }
            catch (Exception except)
            {
                PrintThis(0, -1, "Exception Caught at 08.000 " + except);
            }
        }

        /// <summary>
        /// Loads config.txt from beside the calling assembly into GlobalConfigFile, the thresh
        /// array and the override fields. Each line is matched by a case-insensitive key prefix,
        /// and its value is everything after the first colon. Keys absent from the file keep their
        /// earlier values, and a missing file only logs an error.
        /// </summary>
        private void ReadConfigurationFile()
        {//Reading configlocation file

            // LogFile is built from the Logfile value held before parsing and rebuilt afterwards
            // so that a LogFile line takes effect. This line and the path lookup sit outside the
            // try, so an exception here reaches the caller.
            LogFile = new FileInfo(GlobalConfigFile.Logfile);

            string configPath = new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath;

            string configLine = "";

            try
            {


                // The suffix test ignores case. A path ending in any other file name is not
                // stripped, and config.txt is appended to it as it stands.
                if (configPath.EndsWith("VelsaZa.dll", true, null))
                {

                    configPath = configPath.Substring(0, configPath.Length - "VelsaZa.dll".Length);
                }

                configPath += "config.txt";

                if (configPath.StartsWith("File", true, null))
                {
                    configPath = configPath.Remove(0, 8);
                }


                if (File.Exists(configPath))
                {
                    // A numeric value that fails Int32.Parse throws. That ends parsing at that
                    // line and skips the LogFile refresh below, but the settings read before it
                    // are kept. The reader is closed when the loop ends either way.
                    using (StreamReader configFile = new StreamReader(configPath))
                    while ((configLine = configFile.ReadLine()) != null)
                    {
                        // StackSize and SetCWD are tested by independent ifs. The else-if chain
                        // starts at Username, and PayerOverride, RearOverride and DateOverride
                        // after it are independent again. Within the chain the first matching
                        // prefix wins, so a new key whose text begins with an existing key, such
                        // as PortX after Port, must be tested before that key.
                        if (configLine.StartsWith("StackSize", true, null))
                        {


                            int indexOfTemp = 0;
                            // Without a colon IndexOf returns -1, so Substring(0) makes the whole
                            // line the value. Int32.Parse allows surrounding spaces, so StackSize:
                            // 512 parses as 512.
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.StackSize = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }
                        if (configLine.StartsWith("SetCWD", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.SetCWD = configLine.Substring(indexOfTemp + 1);

                            PrintThis(5, -1, "Original SetCWD = " + GlobalConfigFile.SetCWD);

                            // GetFullPath resolves a relative value against the process's current
                            // directory at the moment of parsing, and both the raw and the
                            // resolved form are logged at level 5.
                            GlobalConfigFile.SetCWD = System.IO.Path.GetFullPath(GlobalConfigFile.SetCWD);

                            PrintThis(5, -1, "New SetCWD = " + GlobalConfigFile.SetCWD);
                        }

                        if (configLine.StartsWith("Username", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.Username = configLine.Substring(indexOfTemp + 1);
                        }

                        else if (configLine.StartsWith("Password", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.Password = configLine.Substring(indexOfTemp + 1);
                        }

                        else if (configLine.StartsWith("Version", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.Version = configLine.Substring(indexOfTemp + 1);
                        }

                        else if (configLine.StartsWith("Port", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.Port = configLine.Substring(indexOfTemp + 1);
                        }

                        else if (configLine.StartsWith("Servername", true, null))
                        {
                            // Spaces are stripped and the value is split at the first semicolon.
                            // Servername: a ; b gives ServerName a and ServerName2 b, and a;b;c
                            // gives a and b;c. Without a semicolon ServerName2 keeps its earlier
                            // value.
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.ServerName = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.ServerName = GlobalConfigFile.ServerName.Replace(" ", "");

                            if (configLine.Substring(indexOfTemp + 1).Contains(";"))
                            {

                                GlobalConfigFile.ServerName = GlobalConfigFile.ServerName.Remove(GlobalConfigFile.ServerName.IndexOf(';'));
                                GlobalConfigFile.ServerName2 = configLine.Substring(indexOfTemp + 1);
                                GlobalConfigFile.ServerName2 = GlobalConfigFile.ServerName2.Replace(" ", "");
                                GlobalConfigFile.ServerName2 = GlobalConfigFile.ServerName2.Substring(GlobalConfigFile.ServerName2.IndexOf(";") + 1, GlobalConfigFile.ServerName2.Length - GlobalConfigFile.ServerName2.IndexOf(";") - 1);
                            }
                        }
                        else if (configLine.StartsWith("TraceLevel", true, null))
                        {
                            string temp = "";
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.TraceLevel = Int32.Parse(temp);
                        }
                        else if (configLine.StartsWith("LogFile", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.Logfile = configLine.Substring(indexOfTemp + 1);
                        }
                        else if (configLine.StartsWith("Intelligence", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            // Boolean keys go through ConfigFileDecide, so only the true forms it
                            // accepts turn a switch on. Any other text, a misspelled true
                            // included, turns the switch off rather than leaving its earlier
                            // value.
                            GlobalConfigFile.Intelligence = ConfigFileDecide(temp);
                        }
                        else if (configLine.StartsWith("Merchant", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.Merchant = ConfigFileDecide(temp);
                        }
                        else if (configLine.StartsWith("Personal", true, null))
                        {
                            // The threshold keys fill thresh by fixed slot: Personal 0, Business
                            // 1, Cashin 2, Cashout 3, Deposit 4, General 5, Micr 6, MoneyOrders 7,
                            // TravelersCheck 8 and PNV 9. Each also copies the same number into
                            // GlobalConfigFile. Slot 6 is the threshold that MicrCompare reads.
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[0] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.Personal = Int32.Parse(configLine.Substring(indexOfTemp + 1));

                        }
                        else if (configLine.StartsWith("Business", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[1] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.Business = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }

                        else if (configLine.StartsWith("Cashin", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[2] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.Cashin = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }

                        else if (configLine.StartsWith("Cashout", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[3] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.Cashout = Int32.Parse(configLine.Substring(indexOfTemp + 1));

                        }
                        else if (configLine.StartsWith("Deposit", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[4] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.Deposit = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }
                        else if (configLine.StartsWith("General", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[5] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.General = Int32.Parse(configLine.Substring(indexOfTemp + 1));

                        }
                        else if (configLine.StartsWith("Micr", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[6] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.Micr = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }

                        else if (configLine.StartsWith("MoneyOrders", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[7] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.MoneyOrders = Int32.Parse(configLine.Substring(indexOfTemp + 1));

                        }
                        else if (configLine.StartsWith("TravelersCheck", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[8] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.Travelerscheck = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }
                        else if (configLine.StartsWith("PNV", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            this.thresh[9] = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                            GlobalConfigFile.PNV = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }
                        else if (configLine.StartsWith("Engine_Unkown", true, null))
                        {
                            // Lines keyed Engine_Unkown set the Engine_Unknown switch that both
                            // result parsers consult for bit 16.
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.Engine_Unknown = ConfigFileDecide(temp);
                        }
                        else if (configLine.StartsWith("Engine_NotInspected", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.Engine_NotInspected = ConfigFileDecide(temp);

                        }
                        else if (configLine.StartsWith("Engine_Suspect", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.Engine_Suspect = ConfigFileDecide(temp);

                        }
                        else if (configLine.StartsWith("InternalError", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.InternalError = ConfigFileDecide(temp);
                        }

                        else if (configLine.StartsWith("IQUAProfiles", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.IQUAProfiles = configLine.Substring(indexOfTemp + 1);
                            // A trailing directory separator is guaranteed so that file names can be
                            // appended directly.
                            if (!GlobalConfigFile.IQUAProfiles.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                GlobalConfigFile.IQUAProfiles = GlobalConfigFile.IQUAProfiles + Path.DirectorySeparatorChar;
                            }
                        }


                        else if (configLine.StartsWith("XMLOutput", true, null))
                        {
                            // The parsed boolean goes to GlobalConfigFile.XMLOutput, which is
                            // separate from the XMLOutput document this class uses to create
                            // nodes.
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.XMLOutput = ConfigFileDecide(temp);
                        }

                        else if (configLine.StartsWith("XMLDirectory", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.XMLDirectory = configLine.Substring(indexOfTemp + 1);
                        }

                        else if (configLine.StartsWith("SleepOnShutdown", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.SleepOnShutdown = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }
                        else if (configLine.StartsWith("ManagedReco", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.ManagedReco = ConfigFileDecide(temp);
                        }

                        else if (configLine.StartsWith("Enable_Fraud", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.Enable_Fraud = ConfigFileDecide(temp);
                        }
                        else if (configLine.StartsWith("MinAmount", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.MinAmount = Int32.Parse(configLine.Substring(indexOfTemp + 1));
                        }
                        else if (configLine.StartsWith("useRoutingList", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.useRoutingList = ConfigFileDecide(temp);
                        }

                        else if (configLine.StartsWith("PopUp_Fraud_Warning_To_Screen", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.PopUp_Fraud_Warning_To_Screen = ConfigFileDecide(temp);
                        }

                        else if (configLine.StartsWith("User_Beginning_Fraud_Message", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            // Text values such as the fraud messages keep everything after the
                            // first colon, including a leading space and any later colons.
                            // User_End_Fraud_Message: a:b stores a:b preceded by a space.
                            GlobalConfigFile.User_Beginning_Fraud_Message = configLine.Substring(indexOfTemp + 1);
                        }

                        else if (configLine.StartsWith("User_End_Fraud_Message", true, null))
                        {
                            int indexOfTemp = 0;
                            indexOfTemp = configLine.IndexOf(":", 0);
                            GlobalConfigFile.User_End_Fraud_Message = configLine.Substring(indexOfTemp + 1);
                        }

                        else if (configLine.StartsWith("OrbotoolforVengine", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            GlobalConfigFile.OrbotoolforVengine = ConfigFileDecide(temp);
                        }

                        if (configLine.StartsWith("PayerOverride", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            // The key's presence alone turns PayorEnabled on, and the value
                            // decides only PayorEnabledOverRide.
                            PayorEnabled = true;
                            PayorEnabledOverRide = ConfigFileDecide(temp);
                        }

                        if (configLine.StartsWith("RearOverride", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            // RearOverride is set whenever the key appears, and the parsed number
                            // becomes RearValueOverride.
                            RearOverride = true;
                            RearValueOverride = Int32.Parse(temp);

                        }

                        if (configLine.StartsWith("DateOverride", true, null))
                        {
                            int indexOfTemp = 0;
                            string temp = "";
                            indexOfTemp = configLine.IndexOf(":", 0);
                            temp = configLine.Substring(indexOfTemp + 1);
                            // The first assignment is overwritten at once, so a DateOverride line
                            // whose value is not one of the accepted true forms leaves
                            // DateOverRide false.
                            DateOverRide = true;
                            DateOverRide = ConfigFileDecide(temp);

                        }
                    }


                    // This is logged only when the file existed and every line parsed, because a
                    // parse exception jumps straight to the catch.
                    PrintThis(2, -1, "Finished ConfigLocation and file parsing at " + configPath);
                }
                else
                {
                    // When the file is missing nothing is parsed, but LogFile is still rebuilt
                    // below from the unchanged Logfile.
                    PrintThis(2, -1, "Error: ConfigLocation = " + configPath);
                }

                LogFile = new FileInfo(GlobalConfigFile.Logfile);

                PrintThis(2, -1, "Very End of ReadingConfigFile ");

            }

            catch (Exception exp)
            {
                PrintThis(0, -1, "Exception Caught at 09.000 " + exp);
            }
        }


        /// <summary>
        /// Returns true only for true, True or TRUE, each optionally preceded by one space, which
        /// is the form a key: value line leaves after the colon. Anything else gives false,
        /// including tRue, true with a trailing space, two leading spaces, yes, 1 and null.
        /// </summary>
        bool ConfigFileDecide(string value)
        {
            bool result = false;
            try
            {

                if (value == "true" | value == "True" | value == "TRUE" | value == " true" | value == " True" | value == " TRUE")
                {
                    result = true;

                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                PrintThis(0, -1, "Exception Caught at 10.000 " + ex);
            }
            return result;

        }

        /// <summary>
        /// Maps a detector type code to the Test name that IQAResultsParsing writes, with separate
        /// front and rear names for spot, streak, brightness and darkness. Codes with no case
        /// return an empty string. Case labels must be distinct constants, so the two labels
        /// written as literal numbers cannot equal any e_IQAType member listed here without a
        /// compile error.
        /// </summary>
        string getIQADetectorName(int id)
        {
            string name = "";
            try
            {
                switch (id)
                {
                    case e_IQAType.BACKSIDE_EXCESSIVE_SPOT: name = "RearExcessiveSpot"; break;
                    case e_IQAType.BACKSIDE_LONG_STREAKS: name = "RearStreak"; break;
                    case e_IQAType.BACKSIDE_TOO_BRIGHT: name = "RearTooLight"; break;
                    case e_IQAType.BACKSIDE_TOO_DARK: name = "RearTooDark"; break;
                    case e_IQAType.CARBON_STRIP: name = "CarbonStrip"; break;
                    case e_IQAType.DOGS_EAR: name = "DogsEar"; break;
                    case e_IQAType.EXCESSIVE_SPOT: name = "FrontExcessiveSpot"; break;
                    case e_IQAType.FRAMING_ERROR: name = "FramingError"; break;
                    case e_IQAType.FRONT_REAR: name = "FrontRearMisMatch"; break;
                    case 0x400: name = "GenUnreadability"; break;
                    case e_IQAType.LONG_STREAKS: name = "FrontStreak"; break;
                    case e_IQAType.MAX_COMPRESSED_SIZE: name = "FrontAboveMaximumSize"; break;
                    case e_IQAType.MAX_SIZE: name = "MaxSize"; break;
                    case e_IQAType.MIN_COMPRESSED_SIZE: name = "FrontBelowMinimumSize"; break;
                    case e_IQAType.MIN_SIZE: name = "MinSize"; break;
                    case 0x1: name = "MissField"; break;
                    case e_IQAType.PIGGY_BACK: name = "PiggyBack"; break;
                    case e_IQAType.SKEW: name = "FrontExcessiveSkew"; break;
                    case e_IQAType.TOO_BRIGHT: name = "FrontTooLight"; break;
                    case e_IQAType.TOO_DARK: name = "FrontTooDark"; break;
                    case e_IQAType.TORN_EDGES: name = "TornEdges"; break;
                    case e_IQAType.UPSIDE_DOWN: name = "UpsideDown"; break;
                    default: break;
                }

            }
            catch (Exception ex)
            {
                PrintThis(0, -1, "Exception Caught at 11.000 " + ex);

            }
            return name;
        }


        /// <summary>
        /// The score starts at 100, and the check below keeps the returned value from falling below
        /// 0.
        /// </summary>
        private int OrboazImageIntegrity(s_advres BufRes, String MagnMicr, s_micrmap Micr_map, System.Collections.ArrayList MagnMicrAL)
        {
            int ReturnScore = 100;
            try
            {
                if (ReturnScore < 0)
                {
                    ReturnScore = 0;
                }
            }
            catch (Exception exp)
            {
                PrintThis(0, -1, "Exception Caught at 18.000 " + exp);

            }
            return ReturnScore;
        }


        /// <summary>
        /// Lowers ReturnScore for differences between the recognized MICR field and MagnMicr, then
        /// returns it. The recognized field is cut from ParsedLine using the field's begin and
        /// length. It is compared only when it is non-empty and its score is strictly above
        /// thresh[6]; otherwise ReturnScore comes back unchanged.
        /// </summary>
        private int MicrCompare(s_micrfield Field, int ReturnScore, string MagnMicr, String ParsedLine, int decrementValue)
        {
            try
            {

                if ((Field.length > 0) && (Field.score > thresh[6]))
                {
                    // If begin and length run past ParsedLine, Substring throws and the catch
                    // returns ReturnScore as it was passed in.
                    string ArrayMicrOrbo = ParsedLine.Substring(Field.begin, Field.length);
                    string ArrayMicrMagn = MagnMicr;
                    // Okay we need to scrutinize each array an character by character

                    for (int i = 0; i < ArrayMicrOrbo.Length && i < ArrayMicrMagn.Length; i++)
                    {
                        // Characters are compared position by position over the shorter length,
                        // and each mismatch costs decrementValue. Example: 12345 against 12845,
                        // with decrementValue 5 and ReturnScore 100, gives 95.
                        if (!object.Equals(ArrayMicrMagn[i], ArrayMicrOrbo[i]))
                        {
                            ReturnScore -= decrementValue;
                        }
                    }

                    // A length difference costs 4 times decrementValue once, however large the
                    // difference. 12345 against 1234 has no mismatch in the first four places and
                    // gives 100 - 20 = 80. Nothing here keeps the score from going below 0.
                    if (ArrayMicrOrbo.Length != ArrayMicrMagn.Length)
                    {
                        ReturnScore -= 4 * decrementValue;
                    }


                }

            }
            catch (Exception exp)
            {
                PrintThis(0, -1, "Exception Caught at 19.000 " + exp);

            }
            return ReturnScore;
        }
    }
}
