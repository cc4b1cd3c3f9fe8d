/*
 * Sets up a recognition engine session through OnlineOrboInst and moves items through it.
 * InitializeEverythingCAR must run first: it sets b7_2___XV__OR__Higher from the engine library's
 * file version, builds the default profile and stores it in ProfilesHash, reads engine and license
 * details, and can push APEX thresholds and branch/teller globals. ProcessItem takes one request
 * ArrayList from IquaRecoQueues, files it in TransitHash under its doc id, picks and adjusts a
 * profile, and sends the image with its MICR, retrying once with the default profile.
 * ProcessResult later drains the engine's results, matches each to its TransitHash entry, builds
 * RecognitionResult XML and queues it, while baditem queues an error document for items that could
 * not be sent.
 */
using System;
using System.IO;
using System.Timers;
using System.Collections;
using OrboInfra;
using OrboInfra.Types;
using OrboInfra.Structs;
using OrboInfra.Results;
using OrboProxy;


namespace OrboMain 
{
	public partial class VelsaZa
	{
		/// <summary>
		/// Order matters here: ProfilesHash must exist before the default profile is added, and
		/// engine_info and license_info must exist before orbocar_get_info2 fills them for the
		/// flag, product-type and IQA checks below.
		/// </summary>
		private void InitializeEverythingCAR()
		{
			this.ProfilesHash = new Hashtable();
			this.engine_info = new s_engine_info();
			this.license_info = new s_license_info();

			AiqaDocConfig DefaultProfile = new AiqaDocConfig();
			// rc is reused by every engine call; each value is only logged and never stops a later
			// step.
			int rc = 0;

			uint detector;
			s_ApexCfg ApexCfg = new s_ApexCfg();

			try
			{
				// The folder of the calling assembly (from its CodeBase) is searched first for
				// "\orbocapi.dll"; when that misses, the fallbacks below are used.
				string sPath = System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetCallingAssembly().CodeBase).LocalPath);
				if (System.IO.File.Exists(sPath + @"\orbocapi.dll"))
				{
					System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(sPath + @"\orbocapi.dll");
					if (fileVersionInfo.FileVersion.StartsWith("1.") || fileVersionInfo.FileVersion.StartsWith("7.2"))
					{
						b7_2___XV__OR__Higher = true;
					}
				}
				else
				{
					// A relative name is resolved against the process's current directory, both by
					// File.Exists and by GetFullPath.
					if (System.IO.File.Exists("orbocapi.dll"))
					{
						sPath = System.IO.Path.GetFullPath("orbocapi.dll");
					}
					else //Then lets seach the path
					{
						// If PATH is unset, Split throws on null and the empty catch below ends
						// the probe.
						string sPathVar = System.Environment.GetEnvironmentVariable("PATH");
						// The loop does not stop at the first hit, so the last PATH folder holding
						// the library wins. If none holds it, sPath keeps the assembly's folder and
						// the version read below throws, which the empty catch swallows, leaving
						// the flag false.
						foreach (string sDir in sPathVar.Split(';'))
						{
							string fullPath = System.IO.Path.Combine(sDir, "orbocapi.dll");
							if (System.IO.File.Exists(fullPath))
							{
								sPath = System.IO.Path.Combine(sDir, "orbocapi.dll");
							}
						}
					}
					System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(sPath);
					if (fileVersionInfo.FileVersion.StartsWith("1.") || fileVersionInfo.FileVersion.StartsWith("7.2"))
					{
						b7_2___XV__OR__Higher = true;
					}
				}
			}
			catch (System.Exception)
			{
			}

			{
				// filter and detector are reused by the no-IQA rebuild further down, so both stay
				// in scope for the whole block.
				s_aiqa_filter filter = new s_aiqa_filter();

				filter.iqa_threshold = 50;	/*	Recommended default = 50	*/
				filter.filter_mask = e_IQAFilter.AUTO_ON;

				detector = 80;

				try
				{
					// This fills DefaultProfile; its result code is only logged, so a failure
					// still lets the configuration and run-mode calls go ahead.
					rc = OnlineOrboInst.SetAiqadocByParameters(DefaultProfile,
						filter,
						e_IQAMode.IQA_MODE_ON,
						(e_IQADetectionMode)2,
						(e_IQAPerformanceMode)2,
						(e_IQAField)1019,
						(e_IQAField)1010,
						detector);

					PrintThis(2,rc,"Set Default Profile Auto");
					
				} 
				catch (System.Exception ex)
				{
					PrintThis(0,-1,"Exception Caught at 01.010 " + ex.Message);
				}

			
				{
					try
					{
						try
						{
							// Applies the profile just filled in; it needs the by-parameters call
							// above to have run first.
							rc = OnlineOrboInst.SetAiqadocConfiguration( DefaultProfile, 1 );
							PrintThis(2,rc,"Orbocar_SetAiqadocConfiguarion");
						}
						catch (System.Exception ex)
						{
							PrintThis(0,-1,"Exception Caught at 01.0201" + ex.Message);
						}
						try
						{
							rc = OnlineOrboInst.SetRunMode((RunMode)16);
							PrintThis(2,rc,"Orbocar_Set_Run_Mode");
						}
						catch (System.Exception ex)
						{
							PrintThis(0,-1,"Exception Caught at 01.021 " + ex.Message);
						}
						try
						{
							// On success this fills engine_info and license_info. If it throws,
							// both keep the values they were created with.
							rc = OnlineOrboInst.orbocar_get_info2(OnlineOrboInst.GetFd(),engine_info,license_info);
							PrintThis(2,rc,"Orbocar_get_info2");
						}
						catch (System.Exception ex)
						{
							PrintThis(0,-1,"Exception Caught at 01.022 " + ex.Message);
						}

						try
						{
							string sLicenseInfo = "Remaining Yearly Volume = " + license_info.ryv_k_items + " Used Current Volume = " + license_info.pyv_k_items;
							PrintThis(1,-1,sLicenseInfo);
							sLicenseInfo = "Engine Type = " + engine_info.engine_type + ", IQA is on " + engine_info.iqa_enabled;
							PrintThis(1,-1,sLicenseInfo);
						}
						catch (Exception ex)
						{
							PrintThis(0,-1,"Exception Caught at 01.023 " + ex.Message);
						}
                                                // Bit test on the license flags: flags 130 (128 + 2)
                                                // gives 130 & 128 = 128, so the branch runs; flags
                                                // 127 gives 0 and skips it.
                                                int lb_mask = 128;
                                                int lb_payor = (int)license_info.flags;
                                                PrintThis(5,-1,"LicenseFlags = " + lb_payor.ToString());
						if ((lb_payor & lb_mask) == lb_mask) //DMR
						{
							PrintThis(5,-1,"Detected DMR is enabled, for DefaultInternalProfile");
							this.PayorEnabled = true;
							// This mask lives on the current DefaultProfile object. If the no-IQA
							// branch below replaces DefaultProfile, the new object does not have
							// it.
							DefaultProfile.iqa_reco_disabled_mask = (e_IQAField)978;
						}

						
						// Product type 2 is the only case that touches the APEX configuration.
						if (engine_info.product_type == 2)
						{
							PrintThis(5,-1,"Detected APEX mode or RBOX was detected");
							try
							{
                                // The current configuration is read first so that only the thresh
                                // entries written below change. The result of this read is
                                // overwritten without being checked.
                                rc = OnlineOrboInst.orbocar_get_apex_configuration(OnlineOrboInst.GetFd(), ApexCfg);
								ApexCfg.thresh[0] = (uint)GlobalConfigFile.Personal;
								ApexCfg.thresh[1] = (uint)GlobalConfigFile.Business;
								ApexCfg.thresh[2] = (uint)GlobalConfigFile.Cashin;
								ApexCfg.thresh[3] = (uint)GlobalConfigFile.Cashout;
								ApexCfg.thresh[4] = (uint)GlobalConfigFile.Deposit;
								ApexCfg.thresh[5] = (uint)GlobalConfigFile.General;
								ApexCfg.thresh[6] = (uint)GlobalConfigFile.Micr;
								ApexCfg.thresh[7] = (uint)GlobalConfigFile.MoneyOrders;
								ApexCfg.thresh[8] = (uint)GlobalConfigFile.Travelerscheck;
								// Slots 0 to 8 come from GlobalConfigFile in the order listed;
								// slots 9 to 13 are fixed at 50.
								ApexCfg.thresh[9] = 50;
								ApexCfg.thresh[10] = 50;
								ApexCfg.thresh[11] = 50;
								ApexCfg.thresh[12] = 50;
								ApexCfg.thresh[13] = 50;
								
								rc = OnlineOrboInst.orbocar_set_apex_configuration(OnlineOrboInst.GetFd(), ApexCfg);
								// Only the set call's result decides which message is logged.
								if (rc == 0)
								{
									PrintThis(2,rc,"Set Apex Configuration called sucessfully");
								} 
								else
								{
									PrintThis(0,rc,"API Error Caught at Set Apex Configuration");
								}
							}
							catch (Exception) { PrintThis(0,-1,"Exception caught at Set_apex_Config"); }
						}
					}
					catch (System.Exception ex)
					{
						PrintThis(0,-1,"Exception Caught at 01.020 " + ex.Message);
					}
						
					// Without IQA the default profile is rebuilt, on a fresh AiqaDocConfig, with IQA
					// mode 0, and that is the stored default.
					if (engine_info.iqa_enabled != 1)
					{
						PrintThis(5,-1,"Detected no IQUA, for DefaultInternalProfile");
						DefaultProfile = new AiqaDocConfig();
						rc = OnlineOrboInst.SetAiqadocByParameters(
							DefaultProfile,
							filter,
							(e_IQAMode)0,
							(e_IQADetectionMode)2,
							(e_IQAPerformanceMode)2,
							(e_IQAField)9,
							(e_IQAField)1010,
							detector);
					}

					try
					{
						// The default is keyed by the int 0. ProcessItem first looks up the string
						// "0", and in a Hashtable these two are different keys. readprofileFiles
						// runs after this add.
						this.ProfilesHash.Add(0,DefaultProfile);
						rc = readprofileFiles();
						PrintThis(1,-1,"End of Initialization Phase, RC of profile reading = " + rc);
					}
					catch (System.Exception ex)
					{
						PrintThis(0,-1,"Exception Caught at 01.030 " + ex.Message);
					}


					{
						/*	Let's check to see if there is extra Branch/Teller information to pass in	*/

						if (GlobalConfigFile.ManagedReco)
						{
							// Builds <Globals><BranchName value="…"/><TellerName
							// value="…"/></Globals> from sBranchName and sTellerName.
							System.Xml.XmlDocument XmlGParam = new System.Xml.XmlDocument();
							//GlobalParams
							System.Xml.XmlElement rootNode = XmlGParam.CreateElement("Globals");
							//BranchInfo
							System.Xml.XmlElement Branch = XmlGParam.CreateElement("BranchName");
							System.Xml.XmlElement Teller = XmlGParam.CreateElement("TellerName");			
							//Branch No
							System.Xml.XmlAttribute xmlBranch = XmlGParam.CreateAttribute("value");
							xmlBranch.Value = sBranchName;
							Branch.Attributes.Append(xmlBranch);

							//Teller Name
							System.Xml.XmlAttribute xmlTeller = XmlGParam.CreateAttribute("value");
							xmlTeller.Value = sTellerName;
							Teller.Attributes.Append(xmlTeller);


							rootNode.AppendChild(Branch);
							rootNode.AppendChild(Teller);
							XmlGParam.AppendChild(rootNode);
							PrintThis(3,0,"Built the XML for Set_Session_Global_Param as = " + XmlGParam.OuterXml);

							rc = 0;

							try
							{
								
								// On an XmlDocument, InnerXml gives the markup of its children,
								// here the single Globals element.
								rc = OnlineOrboInst.orbocar_set_session_global_params(OnlineOrboInst.GetFd(), XmlGParam.InnerXml);
								PrintThis(2,rc, "Orbocar_Set_Session_Global_Params");
							}
							catch (System.Exception ex)
							{
								// Logs the inner exception in full when there is one, and the
								// outer message otherwise.
								PrintThis(0,-1, "Exception Caught at Setting Global Params _ " + (ex.InnerException != null ? ex.InnerException.ToString() : ex.Message));
								PrintThis(0, -1, "BranchName = " + sBranchName + ": Teller Name = " + sTellerName);
							}

						}
					}

				}
			}
		}

		/// <summary>
		/// Returns 1000 when no request or no doc id is available, -999 when the item failed after
		/// being taken, and 0 once the engine accepted it. A 0 result arrives later through
		/// ProcessResult. Request slots used: 0 doc id, 1 front image bytes, 4 MICR, 5 scanner
		/// name, 6 sorter name, 7 bank name, 8 profile name, 9 CarICRSetID, 11 sync flag, 12
		/// force-MICR flag, 13 reference.
		/// </summary>
		int ProcessItem()
		{
			PrintThis(3,-1, "Entering Item Send Routine");
			/*	Going to recevie an array list with the information, there is no need to play with all of the threads internal	*/

			AiqaDocConfig AiqaConfig = new AiqaDocConfig();
			string szDocId = "";
			string sMicr = "";
			string sScannerName = "";
			string sBankName = "";
			string sRefNum = "";
			string sScannerType = "";

			string sCarICRSet = "";

			Byte[] lbarryFront = null;

			string LocalProfile = "";

			ArrayList TransferArray = null;

			try
			{
				// The whole request is filed in TransitHash so that ProcessResult and baditem can
				// read its slots later.
				TransferArray = IquaRecoQueues.GetRequest();
				if (TransferArray != null)
				{
					if (TransferArray[0] != null)
					{
						// A doc id already present makes Add throw, and the 02.020 catch logs it.
						// A null slot 0 is not filed, and the next check then returns 1000.
						this.TransitHash.Add(TransferArray[0],TransferArray);
					}
				}
				else
				{
					PrintThis(1,-1,"GetRequest Failed");
					return 1000;
				}
				
				szDocId = (string)TransferArray[0];
			
				if (szDocId == null)
				{
					PrintThis(1,-1,"Missing DocID");	
					return 1000;
				}
				else
				{
					PrintThis(3,-1,"DocID = " + szDocId);
				}

				// A missing image is only logged. The later send reads its length, throws on null,
				// and the 02.050 catch then reports the item through baditem.
				lbarryFront = (Byte [])TransferArray[1];
				if (lbarryFront == null)
				{
					PrintThis(1,-1,"Missing Front Image Buffer");
				}
				else
				{
					PrintThis(3,-1,"Front Image buffer Loaded Successfully");
				}


				sMicr = (string)TransferArray[4];
				if(sMicr == null)
				{
					PrintThis(3,-1,"Missing MICR from item");
					// Missing text slots become "" so they can be concatenated and passed to the
					// engine.
					sMicr = "";
				} 
				else
				{
					PrintThis(3,-1,"Micr = " + sMicr);
				}

				
				
				sScannerName = (string)TransferArray[5];

				if (sScannerName == null)
				{
					PrintThis(3,-1,"Missing Scanner Name");
					sScannerName = "";
				}
				else
				{
					PrintThis(3,-1,"Scanner name = " + sScannerName);
				}

				sScannerType = (string)TransferArray[6];

				if (sScannerType == null)
				{
					PrintThis(3,-1,"Missing Sorter Name");
					sScannerType = "";
				}
				else
				{
					PrintThis(3,-1,"Sorter Name = " + sScannerType);
				}


				sBankName = (string)TransferArray[7];
				if (sBankName == null)
				{
					PrintThis(3,-1,"Missing Bank Name");
					sBankName = "";
				}
				else
				{
					PrintThis(3,-1,"Bank Name = " + sBankName);
				}

			}
			catch (System.Exception ex)
			{
				PrintThis(0,-1,"Exception caught at 02.020 " + ex.Message);
			}


			




			try
			{

				// Lookup order: the named profile, then the string key "0", then the int key 0.
				// For example, a name "CHK" with neither "CHK" nor "0" stored falls through to the
				// internal default.
				LocalProfile = (string)TransferArray[8];
				PrintThis(4,-1,"Profile Sent in is: " + LocalProfile);


				if ( LocalProfile != null)
				{
					if (this.ProfilesHash.Contains(LocalProfile))
					{
						AiqaConfig = (AiqaDocConfig) this.ProfilesHash[LocalProfile];
						PrintThis(3,-1,"IQUA Profile Loaded, IQUA Profile = " + LocalProfile);
					}
					else if (this.ProfilesHash.Contains(0.ToString()))
					{
						AiqaConfig = (AiqaDocConfig) this.ProfilesHash[0.ToString()];
						PrintThis(3,-1,"IQUA Profile Loaded, IQUA Profile = 0");
					}
					else 
					{
						AiqaConfig = (AiqaDocConfig) this.ProfilesHash[0];
						PrintThis(3,-1,"IQUA Profile Loaded, IQUA Profile DefaultInternal");
					}
					// A name that is present but mapped to null also falls back to the int-0
					// default.
					if (AiqaConfig == null)
					{
						AiqaConfig = (AiqaDocConfig) this.ProfilesHash[0];
						PrintThis(3,-1,"IQUA Profile Loaded, IQUA Profile = DefaultInternal1");
					}
				}
				else
				{
					if (this.ProfilesHash.Contains(0.ToString()))
					{
						AiqaConfig = (AiqaDocConfig) this.ProfilesHash[0.ToString()];
						PrintThis(3,-1, "IQUA Profile Loaded, IQUA Profile = 0");
					}
					else 
					{
						AiqaConfig = (AiqaDocConfig) this.ProfilesHash[0];
						PrintThis(3,-1, "IQUA Profile Loaded, IQUA Profile DefaultInternal1");
					}

				}
			}
			catch (System.Exception ex)
			{
				PrintThis(0,-1,"Exception caught at 02.030 " + ex.Message);
			}

			try
			{
				if (GlobalConfigFile.OrbotoolforVengine == true)
				{
					// sMicr is replaced by the parser's return value. This runs before the
					// CarICRSet suffix is added, so the parser sees the bare MICR.
					sMicr = OrbotoolforVengineParser(szDocId, sMicr);
				}
			}
			catch (System.Exception ex)
			{
				PrintThis(0,-1,"Exception caught at 02.040 " + ex.Message);
			}


			// This and the slot-12 read sit outside any try block, so a bad cast here leaves
			// ProcessItem with an exception.
			sCarICRSet = (String) TransferArray[9];
			if (sCarICRSet == null)
			{
				PrintThis(3,-1,"Missing CarICRSetID Value");
				sCarICRSet = "";
			}
			else
			{
				PrintThis(3,-1,"CarICRSetID Value = " + sCarICRSet);
				// Appends the set id after two dots, for example "T123" and "A7" give "T123..A7".
				sMicr = sMicr + ".." + sCarICRSet;
			}

			
			/* Equivalent Strade for a forced micr request	*/
			if ((bool) TransferArray[12])
			{
				int iPos = 0;
				PrintThis(6,-1,"Came into Forcing MICR request");
				// The forcing works on the object that Non_Reference_Copy returns, not on the
				// looked-up profile variable itself.
				AiqaConfig = AiqaConfig.Non_Reference_Copy();
				iPos = 0;
				// iPos ends as the count of used (non-zero) field slots; -1 means MICR is already
				// in the profile.
				foreach (s_aiqa_field_cnfg fieldConfig in AiqaConfig.fields_buf)
				{
					if (fieldConfig.field_type == e_IQAField.RAW_MICR)
					{
						iPos = -1;
						PrintThis(6,-1,"Found MICR in profile breaking out");
						break;
					}
					else
					{
						if (fieldConfig.field_type != (e_IQAField)0)
						{
							iPos++;
						}
					}
				}
				// The count is the first empty slot only when no used slot follows a gap, so
				// MICR goes into the first empty slot found; with none free (-1) it is not added.
				if (iPos >= 0)
				{
					iPos = Array.FindIndex(AiqaConfig.fields_buf, f => f.field_type == (e_IQAField)0);
				}
				
				if (iPos >= 0)
				{
					// RAW_MICR is both added to the field mask and cleared from the disabled mask,
					// and the chosen slot gets one detector with threshold 50.
					AiqaConfig.iqa_field_mask |= e_IQAField.RAW_MICR;
					AiqaConfig.iqa_reco_disabled_mask &= ~e_IQAField.RAW_MICR;

					AiqaConfig.fields_buf[iPos].field_type = e_IQAField.RAW_MICR;
					AiqaConfig.fields_buf[iPos].perf_mode = (e_IQAPerformanceMode)2;
					AiqaConfig.fields_buf[iPos].num_active_detectors = 1;
					AiqaConfig.fields_buf[iPos].detectors_buf[0].filter.iqa_threshold = 50;
					AiqaConfig.fields_buf[iPos].detectors_buf[0].proc_mode = e_IQAMode.IQA_MODE_ON;
					AiqaConfig.fields_buf[iPos].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_ON;
					AiqaConfig.fields_buf[iPos].detectors_buf[0].detector_type = 1024;

					PrintThis(8,-1,"Added MICR for Reco in ForceMicr Request");
				}						
			}

		
			// rc is only assigned on the non-numeric-reference path until the send below.
			int rc; //return code

			/*	Side bits 	*/
			if (TransferArray[13] != null)
			{
				// When slot 13 is null, sRefNum keeps its initial "".
				sRefNum = (string)TransferArray[13];
				if(sRefNum == null)
				{
					PrintThis(3,-1,"Missing Reference Value");
					sRefNum = "";
				} 
				else
				{
					PrintThis(3,-1,"Reference Value = " + sRefNum);
					double dblNum = 0;

					if (sRefNum.Contains("$"))
					{
						// Everything up to and including the first "$" is dropped: "$12.50" gives
						// "12.50", and "AB$x" gives "x".
						sRefNum = sRefNum.Remove(0,sRefNum.IndexOf("$")+1);
					}
					PrintThis(3, -1, "Final Reference Value = " + sRefNum);
					
					bool bIsNumber = double.TryParse(sRefNum, out dblNum);
					// A non-numeric reference rebuilds the chosen profile with IQA mode 0, on a
					// copy so the profile shared through ProfilesHash is not changed.
					if (!bIsNumber)
					{
						AiqaConfig = AiqaConfig.Non_Reference_Copy();
						s_aiqa_filter filter = new s_aiqa_filter();

						filter.iqa_threshold = 50;	/*	Recommended default = 50	*/
						filter.filter_mask = e_IQAFilter.AUTO_ON;

						uint detector = 80;

						rc = OnlineOrboInst.SetAiqadocByParameters(AiqaConfig,
							filter,
							(e_IQAMode)0,
							(e_IQADetectionMode)2,
							(e_IQAPerformanceMode)2,
							e_IQAField.QUALITY,
							(e_IQAField)1002,
							detector);
					}
					else
					{
                    if (sRefNum.Contains("."))
                    {
                    	// Numeric references lose their dots, so "12.50" is sent as "1250".
                    	sRefNum = sRefNum.Replace(".","");
                    }	
					}
				}
			}

			// With the override on, the date field's bit in the disabled mask is cleared only when
			// the profile has a GRAB_DATE field.
			if (this.DateOverRide)
			{
				for (int i = 0;i < AiqaConfig.fields_buf.Length;i++)
				{
					if (AiqaConfig.fields_buf[i].field_type == e_IQAField.GRAB_DATE)
					{
						AiqaConfig.iqa_reco_disabled_mask &= ~e_IQAField.GRAB_DATE; //enable date reco
						break;
					}
				}
			}

			// Only the first endorsement field gets RearValueOverride as its flags.
			for (int i = 0;i < AiqaConfig.fields_buf.Length;i++)
			{
				if (AiqaConfig.fields_buf[i].field_type == e_IQAField.GRAB_ENDORSEMENT)
				{
					AiqaConfig.fields_buf[i].flags = (uint)this.RearValueOverride;
					break;
				}
			}
			if (this.PayorEnabledOverRide)
			{
				// The AND keeps only the bits the disabled mask shares with 32; for example, a
				// mask of 33 becomes 32.
				AiqaConfig.iqa_reco_disabled_mask &= (e_IQAField)32;
			}

			// Sets bit 4096 and keeps every other flag already on the profile.
			AiqaConfig.flags = AiqaConfig.flags | 4096;

			try
			{
				PrintThis(8,-1,"AiqaConfig.FieldMask = " + AiqaConfig.iqa_field_mask + " ; Disabled = " + AiqaConfig.iqa_reco_disabled_mask + "; Flags = " + AiqaConfig.flags);
				PrintThis(8,-1,"Img ID = " + szDocId + " ImageLength = " + lbarryFront.GetLength(0));
                		AiqaConfig.iqa_reco_disabled_mask = 0;
				// The cage and session are 0, and the summary, details and the unnamed argument
				// are null on both send attempts.
				rc = OnlineOrboInst.orbocar_aiqa_send_with_micr(OnlineOrboInst.GetFd(),
					szDocId,
					lbarryFront,
					lbarryFront.Length,
					sMicr,
					sScannerType,
					sRefNum,
					0,      /* cage  */
					sScannerName,
					sBankName, 
					(AppType)1,/* app_ctype       */
					null,
					0,      /* session         */
					null,   /* sort_summary    */
					null,   /* sort_details    */
					AiqaConfig);

				// The single retry uses whatever object is stored under the int key 0, the default
				// from InitializeEverythingCAR, with the same image and strings.
				if (rc != 0)
				{
					PrintThis(0,rc,"ERROR: Orbocar_aiqa_send FAILED with RC = " + rc);
					AiqaConfig = (AiqaDocConfig) this.ProfilesHash[0];

					PrintThis(0,rc,"Loading IQUA Profile 0, default internal due to RC = " + rc);
					PrintThis(0,-1,"Resending item with DocID = " + szDocId + " with new aiqadocconfig of defaultinternal");
					rc = OnlineOrboInst.orbocar_aiqa_send_with_micr(OnlineOrboInst.GetFd(),
						szDocId,
						lbarryFront,
						lbarryFront.GetLength(0),
						sMicr,
						sScannerType,
						sRefNum,
						0,      /* cage  */
						sScannerName,
                                                sBankName, 
						(AppType)1,/* app_ctype       */
						null,
						0,      /* session         */
						null,   /* sort_summary    */
						null,   /* sort_details    */
						AiqaConfig);
					PrintThis(0,-1,"ERROR Orbocar_aiqa_send has been resent with new rc = " + rc);
					if (rc != 0)
					{
						PrintThis(0,-1, "ERROR-FAILURE Resending of item DocID = " + szDocId + " has failed twice, new RC = " + rc + "  Returning to App as fail");
						PrintThis(0,-1,"ERROR-FAILURE DocId = " + szDocId + "; ImageLegnth = " + lbarryFront.Length.ToString() + "; Micr = " + sMicr + "; ScannerName = " + sScannerType + "; ScannerType = " + sScannerName + "; BankName = " + sBankName);
						// baditem queues an error document under this doc id, so the caller still
						// gets a result, and the transit entry is dropped. Hashtable.Remove does
						// nothing for an absent key.
						baditem(szDocId,TransferArray,rc); //give back all information failed
						this.TransitHash.Remove(szDocId); //remove information if it failed
						
						if (TransitHash.Contains(szDocId))
						{
							TransitHash.Remove(szDocId);
						}

						PrintThis(0,-1,"ERROR-FAILURE Item with DocID = " + szDocId + " removed from TransitHash Table");

						// -999 keeps send failures apart from the 1000 returned when there was
						// nothing usable to send.
						return -999;
					}
				}


				PrintThis(2,rc, "Orbocar_Aiqa_send_with_micr");
				PrintThis(1,-1, "Exiting of Processing an item phase");
			}
			catch (System.Exception ex)
			{
				// Any exception in the send block, such as a null image, takes the same failure
				// path with -999 as the code passed to baditem.
				PrintThis(0,-1,"Exception caught at 02.050 " + ex.Message);
				baditem(szDocId,TransferArray,-999); //give back all information failed
				this.TransitHash.Remove(szDocId); //remove information if it failed

				if (TransitHash.Contains(szDocId))
				{
					TransitHash.Remove(szDocId);
				}

				PrintThis(0, -1, "ERROR-FAILURE: Exception Caught for Item with DocID = " + szDocId + " removed from TransitHash Table");

				return -999;
			}

			return 0;
		}

		/// <summary>
		/// Takes every item the engine has finished and builds its RecognitionResult: the request
		/// echo and general information (XMLStartNode), the fields read, and the quality and
		/// usability tests. The result is queued under the item's doc id with the request's sync
		/// flag (slot 11), and the item leaves TransitHash.
		/// </summary>
		void ProcessResult()
		{
			s_advres[] BufRes;
			s_aiqares_doc IQUAResults;
			// One receive runs before the loop and one at the end of each pass; the loop ends when
			// the engine returns no result buffer.
			int rc = OnlineOrboInst.orbocar_receive(OnlineOrboInst.GetFd(), out BufRes, out IQUAResults);

			while (BufRes != null)
			{
				// The first entry's docname identifies the item that all entries in BufRes belong
				// to.
				string szDocId = BufRes[0].docname;
				PrintThis(3,rc,"Result received for DocID = " + szDocId);
				try
				{
					// The Hashtable indexer returns null for an unknown key, so results without a
					// transit entry are dropped.
					ArrayList TransferArray = (ArrayList) this.TransitHash[szDocId];
					if (TransferArray == null)
					{
						PrintThis(1,-1,"DocID = " + szDocId + " is not in TransitHash, its result is dropped");
					}
					else
					{
						// XMLOutput is replaced for each item, and XMLFieldNode builds its
						// elements from it, so it must be set before any field node is made.
						XMLOutput = new System.Xml.XmlDocument();
						System.Xml.XmlElement Root = XMLOutput.CreateElement("RecognitionResult");
						System.Xml.XmlElement Response = XMLOutput.CreateElement("Response");
						XMLOutput.AppendChild(Root);
						// XMLStartNode fills Response before it is attached under Root.
						XMLStartNode(BufRes, rc, Response, Root, TransferArray);
						Root.AppendChild(Response);

						System.Xml.XmlElement Fields = XMLOutput.CreateElement("Fields");
						foreach (s_advres FieldRes in BufRes)
						{
							string name = null;
							// Only these four field types become Field elements; every other field
							// result is skipped.
							switch (FieldRes.field_type)
							{
								case e_IQAField.RAW_MICR: name = "ACR_Codeline1"; break;
								case e_IQAField.RAW_CAR: name = "Amount"; break;
								case e_IQAField.GRAB_DATE: name = "DATE"; break;
								case e_IQAField.RAW_PAYER: name = "PayorNameAndAddress"; break;
							}
							if (name == null)
								continue;
							System.Xml.XmlElement Field = XMLFieldNode("Field", name, FieldRes.value, FieldRes.score, FieldRes.accepted);
							// Sub-parts are nested as Param elements inside a Payor_Parsed child
							// of the field.
							if (FieldRes.parts.Length > 0)
							{
								System.Xml.XmlElement Parsed = XMLOutput.CreateElement("Payor_Parsed");
								foreach (s_fieldpart Part in FieldRes.parts)
									Parsed.AppendChild(XMLFieldNode("Param", Part.name, Part.value, Part.score, Part.accepted));
								Field.AppendChild(Parsed);
							}
							Fields.AppendChild(Field);
						}
						Response.AppendChild(Fields);

						System.Xml.XmlElement ImageAnalysis = XMLOutput.CreateElement("ImageAnalysis");
						System.Xml.XmlElement QualityTests = XMLOutput.CreateElement("QualityTests");
						System.Xml.XmlElement UsabilityTests = XMLOutput.CreateElement("UsabilityTests");
						// QUALITY entries go to QualityTests through IQAResultsParsing; the eight
						// listed usability types go to UsabilityTests under their test names.
						for (int i = 0; i < IQUAResults.fields_buf.Length; i++)
						{
							string test = null;
							switch (IQUAResults.fields_buf[i].field_type)
							{
								case e_IQAField.QUALITY: IQAResultsParsing(IQUAResults, i, QualityTests); break;
								case e_IQAField.RAW_MICR: test = "MICRLine"; break;
								case e_IQAField.RAW_CAR: test = "CourtesyAmount"; break;
								case e_IQAField.RAW_LAR: test = "LegalAmount"; break;
								case e_IQAField.RAW_PAYEE: test = "Payee"; break;
								case e_IQAField.RAW_PAYER: test = "PayorNameAndAddress"; break;
								case e_IQAField.RAW_SIGNATURE: test = "Signature"; break;
								case e_IQAField.GRAB_DATE: test = "Date"; break;
								case e_IQAField.GRAB_ENDORSEMENT: test = "Endorsement"; break;
							}
							if (test != null)
								IQUResultsParsing(IQUAResults, i, test, UsabilityTests);
						}
						// Each Enabled attribute is "true" only when children were added;
						// ImageAnalysis is "true" if either group has any.
						QualityTests.SetAttribute("Enabled", QualityTests.HasChildNodes ? "true" : "false");
						UsabilityTests.SetAttribute("Enabled", UsabilityTests.HasChildNodes ? "true" : "false");
						ImageAnalysis.SetAttribute("Enabled", (QualityTests.HasChildNodes || UsabilityTests.HasChildNodes) ? "true" : "false");
						ImageAnalysis.AppendChild(QualityTests);
						ImageAnalysis.AppendChild(UsabilityTests);
						Response.AppendChild(ImageAnalysis);

						// Slot 11 of the original request is passed on as the sync flag.
						IquaRecoQueues.PutResult(szDocId, XMLOutput, (bool)TransferArray[11]);
						PrintThis(2,-1,"Result queued for DocID = " + szDocId);
					}
				}
				catch (System.Exception ex)
				{
					PrintThis(0,-1,"Exception caught at 02.060 " + ex.Message);
				}
				// Removal also runs after an exception, so a result that failed to build does not
				// leave its entry behind.
				this.TransitHash.Remove(szDocId);

				rc = OnlineOrboInst.orbocar_receive(OnlineOrboInst.GetFd(), out BufRes, out IQUAResults);
			}
		}

		/// <summary>
		/// One Field (or Param) element of a result: its Name, Value, Confidence and Accepted.
		/// </summary>
		System.Xml.XmlElement XMLFieldNode(string element, string name, string value, int score, bool accepted)
		{
			// Nodes come from the current XMLOutput document so they can be appended into it. For
			// example, ("Field", "Amount", "12.50", 87, true) gives Name Amount, Value 12.50,
			// Confidence 87, Accepted True.
			System.Xml.XmlElement Node = XMLOutput.CreateElement(element);
			string[,] Children = { { "Name", name }, { "Value", value }, { "Confidence", score.ToString() }, { "Accepted", accepted.ToString() } };
			for (int i = 0; i < Children.GetLength(0); i++)
			{
				System.Xml.XmlElement Child = XMLOutput.CreateElement(Children[i,0]);
				Child.InnerText = Children[i,1];
				Node.AppendChild(Child);
			}
			return Node;
		}

		/// <summary>
		/// Queues an Error RecognitionResult for an item the engine refused: rc and the engine's
		/// text for it, with the request's sync flag (slot 11).
		/// </summary>
		void baditem(string szDocId, ArrayList TransferArray, int rc)
		{
			try
			{
				string errmsg = "";
				// Fills errmsg with the engine's text for rc; 2048 is passed as the third
				// argument.
				Orbocar.orbocar_perror(rc, out errmsg, 2048);
				System.Xml.XmlDocument xmlresults = new System.Xml.XmlDocument();
				// A fixed Error template carries rc in ErrorCode. DocID and ErrorMessage are set
				// afterwards through InnerText, which escapes any markup characters in them.
				xmlresults.LoadXml("<RecognitionResult><Request><DocID></DocID><CarIcrSetId></CarIcrSetId><IqaSetId></IqaSetId></Request><Response Status=\"Error\"><GeneralInformation><Engine>Ixvivik</Engine><Country>USA</Country><ElapsedTimeInMsec>0</ElapsedTimeInMsec><ImageOrientationFeature>Normal</ImageOrientationFeature><ImageOrientation>Normal</ImageOrientation><ErrorCode>" + rc + "</ErrorCode><ErrorMessage></ErrorMessage></GeneralInformation><Fields /><ImageAnalysis Enabled=\"false\"><QualityTests Enabled=\"false\" /><UsabilityTests Enabled=\"false\" /></ImageAnalysis></Response></RecognitionResult>");
				xmlresults.SelectSingleNode("//DocID").InnerText = szDocId;
				xmlresults.SelectSingleNode("//ErrorMessage").InnerText = errmsg;
				// Queued like a normal result. If this throws, for example on a null request or a
				// slot 11 that is not a bool, the error is only logged and nothing is queued.
				IquaRecoQueues.PutResult(szDocId, xmlresults, (bool)TransferArray[11]);
			}
			catch (System.Exception ex)
			{
				PrintThis(0,-1,"Exception caught at 02.070 " + ex.Message);
			}
		}
        }
}
