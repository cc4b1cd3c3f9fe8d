/*
 * Reads one XML quality profile file into an OrboInfra.Results.AiqaDocConfig and stores it in
 * ProfilesHash under the file name without its .xml suffix. Each child of the root element is
 * handled by its name. Quality builds one field slot holding a list of image detectors, and
 * UsabilityFields adds one slot per named field. Min_Dollar_Amount changes the minimum amount
 * applied to later Quality detectors, and Options turns on document-wide flags. Quality and the
 * usability fields share one running slot index, so the order of elements in the file decides
 * which slot each field lands in. Any exception during parsing leaves the profile unstored and the
 * method returns -999.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;

using Altova.Types;

using OrboInfra;
using OrboInfra.Types;

using System.Data.SqlClient;
using System.Data.Common;



namespace OrboMain
{
	public partial class VelsaZa
	{
		#region Private methods

		/// <summary>
		/// Returns 0 when the profile was parsed and stored, or -999 when anything threw. In that
		/// case the caught message goes to PrintThis and nothing is added to ProfilesHash. A
		/// profile whose derived name matches an earlier one replaces it, so calling this again for
		/// an edited file refreshes the stored settings.
		/// </summary>
		private int readXMLprofileFiles(System.IO.FileInfo file)			// read profile xml files and load them into the profile hash table 
		{
			// Stays -999 unless the final store into ProfilesHash is reached. The catch block does
			// not change it, so a caller sees -999 for a missing file, malformed XML or any number
			// that fails to parse.
			int err = -999;
			try
			{
				// Built fresh on each call and filled in place by the loop below. Other code only
				// sees it once it is added to ProfilesHash at the end, so a parse that throws
				// leaves no half-filled profile in the table.
				OrboInfra.Results.AiqaDocConfig iqastruc = new OrboInfra.Results.AiqaDocConfig();
				XmlDocument profileDoc = new XmlDocument();

				// The reader is disposed as soon as Load returns or throws, so the file handle is
				// released before any values are parsed.
				using (XmlTextReader reader = new XmlTextReader(file.FullName))
				{
					// With no resolver set, loading does not fetch external DTDs or entities that
					// the file might reference.
					reader.XmlResolver = null;
					profileDoc.Load(reader);
				}
				// Starts as the application-wide minimum amount and may be replaced by a
				// Min_Dollar_Amount element; each Quality detector reads it at the moment that
				// detector is parsed. Example: with a global value of 250 and no Min_Dollar_Amount
				// element, every Quality detector gets min_amount_threshold 250 plus USE_MIN_AMT,
				// while a value of 0 or less adds neither.
				int minTer = GlobalConfigFile.MinAmount;
				// Scratch strings holding raw element text just before it is parsed; they carry no
				// meaning from one element to the next.
				string minAmount = "";
				string threshold = "";
				// Document-level mode; every detector configured below also gets MODE_ASYNC as its
				// own proc_mode.
				iqastruc.iqa_mode = e_IQAMode.MODE_ASYNC;
				// Recognition starts disabled for every field. Only the car and micr usability
				// entries clear their own bit again; the other fields are added to iqa_field_mask
				// with recognition still disabled.
				iqastruc.iqa_reco_disabled_mask = e_IQAField.RAW_CAR | e_IQAField.RAW_LAR | e_IQAField.RAW_MICR | e_IQAField.RAW_PAYEE | e_IQAField.RAW_PAYER | e_IQAField.RAW_SIGNATURE | e_IQAField.QUALITY | e_IQAField.GRAB_DATE | e_IQAField.GRAB_ENDORSEMENT; //turn off all recognition and sets flag to AKG 

				// ii is the next free slot in fields_buf. Each usability field and each Quality
				// element takes the slot at the current ii and advances it.
				int ii = 0;

				//read in XML qaProfile 
				foreach (XmlNode node in profileDoc.DocumentElement.ChildNodes)
				{
					// Root children are matched by exact, case-sensitive name. Comments and text
					// nodes have names such as #comment or #text and fall through to the default
					// case, as does any unknown element.
					string qap = node.Name.ToString();
					// Detector index inside the current Quality slot. It restarts at zero for each
					// Quality element, so two Quality elements produce two separate slots rather
					// than one longer list.
					int j = 0;
					switch (qap)
					{
						case ("Quality"):
							j = 0; //index for the detector type strucutre array
							// Marks Quality as active at document level. Unlike car and micr it
							// does not touch iqa_reco_disabled_mask, so QUALITY stays in the
							// disabled-recognition set from the start.
							iqastruc.iqa_field_mask |= e_IQAField.QUALITY;
							// The slot at the current ii is claimed even when the Quality element
							// is empty. In that case num_active_detectors is written as 0 and ii
							// still advances.
							iqastruc.fields_buf[ii].field_type = e_IQAField.QUALITY;
							iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;

							// With no children, no detectors are read and the slot ends up with
							// zero active detectors.
							if (node.HasChildNodes.Equals(true))
							{
								foreach (XmlNode optionNode in node.ChildNodes)
								{
									// Comments and other non-element nodes carry no detector.
									if (optionNode.NodeType != XmlNodeType.Element)
										continue;
									// The detector is chosen by the value of the first attribute,
									// whatever the element or attribute is called, not by the
									// element name. An element with no attributes makes this line
									// throw, which aborts the whole profile.
									string qf = optionNode.Attributes[0].Value;
									// Each recognised name writes detectors_buf[j] and then
									// advances j; an unrecognised name reaches the default case
									// without advancing, so it uses no slot. Example: children
									// skew, an unknown name, then too_dark give skew at index 0,
									// too_dark at index 1 and num_active_detectors 2.
									switch (qf)
									{
										// Reads one metric threshold plus the overall
										// iqa_threshold. Here the minimum-amount step sits inside
										// the child check, so an empty element gets no minimum
										// amount. In the other detector cases that step runs even
										// when the element is empty.
										case ("backside_excessive_spot"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.BACKSIDE_EXCESSIVE_SPOT;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												// metric_threshold_num tells how many entries of
												// metric_thresholds are meaningful; in each case it
												// matches the highest metric_thresholdN element that
												// case reads.
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												// Child elements may appear in any order; a repeated
												// name overwrites the earlier value, so the last one
												// in the file wins.
												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														// int.Parse throws on empty or non-numeric text,
														// which sends control to the catch block and rejects
														// the whole profile.
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														// Int16.Parse accepts only -32768 to 32767; a value
														// such as 40000 throws OverflowException and the
														// profile is not stored.
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
												}
												// The second attribute selects automatic handling.
												// Only the exact string True sets AUTO_ON; any other
												// value, including true in lower case, sets
												// AUTO_OFF. A missing second attribute makes the
												// comparison throw and rejects the profile.
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
												// minTer is read at this point, so a
												// Min_Dollar_Amount element only affects detectors
												// that come after it in the file.
												if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
												}
											}
											// j advances once per recognised name, and the value
											// reached after the last child becomes
											// num_active_detectors.
											j++;
											break;
										// Two metric thresholds and two parameters. param1 and
										// param2 fill parameters[0] and parameters[1], which keep
										// their initial values when those elements are absent.
										case ("backside_long_streaks"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.BACKSIDE_LONG_STREAKS;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												// metric_threshold1 and metric_threshold2 fill
												// metric_thresholds[0] and [1].
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 2;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("param1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].parameters[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("param2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].parameters[1] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											// For this and the following detector cases the
											// minimum amount is applied after the child check.
											// Even an element with no children gets
											// min_amount_threshold and USE_MIN_AMT when minTer is
											// above zero.
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// One metric threshold and the iqa_threshold, with the
										// auto setting taken from the second attribute.
										case ("backside_too_bright"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.BACKSIDE_TOO_BRIGHT;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// One metric threshold; metric_thresholds[0] is the only
										// array entry written.
										case ("backside_too_dark"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.BACKSIDE_TOO_DARK;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// One metric threshold plus a single parameter. param1
										// goes to parameters[0], and a param2 element, if present,
										// is not read here.
										case ("carbon_strip"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.CARBON_STRIP;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("param1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].parameters[0] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Reads up to eight thresholds, metric_threshold1 through
										// metric_threshold8, into metric_thresholds[0] to [7].
										case ("dogs_ear"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.DOGS_EAR;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												// Fixed at 8 even when fewer threshold elements are
												// supplied, so the missing entries keep the values
												// of the freshly built struct.
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 8;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold3"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[2] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold4"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[3] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold5"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[4] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold6"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[5] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold7"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[6] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold8"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[7] = Int16.Parse(threshold);
													}

												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Front-side counterpart of backside_excessive_spot with
										// the same single threshold, but here the minimum amount
										// is applied even when the element is empty.
										case ("excessive_spot"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.EXCESSIVE_SPOT;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Four metric thresholds, read from metric_threshold1 to
										// metric_threshold4.
										case ("framing_error"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.FRAMING_ERROR;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 4;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold3"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[2] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold4"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[3] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Reads only iqa_threshold. metric_threshold_num is not
										// set and the second attribute is not consulted, so this
										// detector is always AUTO_OFF.
										case ("front_rear"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.FRONT_REAR;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												// Enabling this detector also sets MISC_LINE_INFO
												// for the whole document, the same flag the
												// BackSideImage option sets. Flags are only ever
												// OR-ed, so BackSideImage left disabled does not
												// clear it.
												iqastruc.flags |= OrboInfra.Types.e_IQAFlags.MISC_LINE_INFO;
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Front-side counterpart of backside_long_streaks, reading
										// the same two thresholds and two parameters.
										case ("long_streaks"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.LONG_STREAKS;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 2;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("param1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].parameters[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("param2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].parameters[1] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Uses the scalar metric_threshold1 field with int.Parse
										// rather than the Int16 metric_thresholds array, so values
										// beyond 32767 are accepted. iqa_threshold is not read and
										// the second attribute is ignored.
										case ("max_compressed_size"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.MAX_COMPRESSED_SIZE;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // set proc_mode to async
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold1 = int.Parse(threshold);
													}
												}
												// Always AUTO_ON for this detector, whatever the
												// element's attributes say.
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Two metric thresholds and iqa_threshold, with the auto
										// setting from the second attribute.
										case ("max_size"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.MAX_SIZE;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 2;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Like max_compressed_size, it uses the scalar
										// metric_threshold1 parsed as int and is always AUTO_ON.
										case ("min_compressed_size"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.MIN_COMPRESSED_SIZE;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold1 = int.Parse(threshold);
													}
												}
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Same two-threshold pattern as max_size.
										case ("min_size"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.MIN_SIZE;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 2;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Like front_rear, only iqa_threshold is read and the
										// detector is always AUTO_OFF, but no document-level flag
										// is set.
										case ("piggy_back"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.PIGGY_BACK;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Two metric thresholds plus iqa_threshold; the auto
										// setting comes from the second attribute.
										case ("skew"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.SKEW;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 2;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// One metric threshold. The same detector type is also
										// placed at index 1 of the car and lar usability fields.
										case ("too_bright"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.TOO_BRIGHT;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// One metric threshold. The same detector type is also
										// placed at index 2 of the car and lar usability fields.
										case ("too_dark"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.TOO_DARK;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 1;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Eight metric thresholds read the same way as dogs_ear,
										// with metric_threshold_num fixed at 8.
										case ("torn_edges"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.TORN_EDGES;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_threshold_num = 8;

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold1"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[0] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold2"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[1] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold3"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[2] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold4"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[3] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold5"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[4] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold6"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[5] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold7"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[6] = Int16.Parse(threshold);
													}
													if (child.Name.Equals("metric_threshold8"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.metric_thresholds[7] = Int16.Parse(threshold);
													}

												}
												if (optionNode.Attributes[1].Value.Equals("True"))
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_ON;
												}
												else
												{
													iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												}
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Like piggy_back, it reads only iqa_threshold and is
										// always AUTO_OFF.
										case ("upside_down"):
											if (optionNode.HasChildNodes.Equals(true))
											{
												iqastruc.fields_buf[ii].detectors_buf[j].detector_type = e_IQAType.UPSIDE_DOWN;
												iqastruc.fields_buf[ii].detectors_buf[j].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting

												foreach (XmlNode child in optionNode.ChildNodes)
												{
													if (child.Name.Equals("iqa_threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[j].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
											}
											if (minTer > 0)              //turned out that the min amount needs to be set for each detector so it doesn't do it is not 'set'
											{
												iqastruc.fields_buf[ii].detectors_buf[j].filter.min_amount_threshold = minTer;
												iqastruc.fields_buf[ii].detectors_buf[j].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
											}
											j++;
											break;
										// Unknown detector names are skipped without using a slot.
										default:
											break;
									}
								}
							}

							// Written after all children have been read, so it equals the number
							// of recognised detector names in this Quality element, including
							// empty ones.
							iqastruc.fields_buf[ii].num_active_detectors = j; // counts the quality detectors that are on
							// Moves to the next free slot for whatever Quality or usability field
							// follows. Example: Quality followed by UsabilityFields with car and
							// micr puts Quality in slot 0, car in 1 and micr in 2. Listing
							// UsabilityFields first gives car 0, micr 1, Quality 2.
							ii++;
							break;
						// Changes minTer for every Quality detector parsed after this element.
						// Detectors already parsed keep the earlier value, and usability fields
						// never use minTer.
						case ("Min_Dollar_Amount"):
							// With no attributes the element is ignored and minTer keeps its
							// current value.
							if (node.Attributes.Count > 0)
							{
								// Takes the first attribute, whatever its name. A value of 0 or
								// less overrides the global minimum and turns the minimum amount
								// off for later detectors, since they only apply it when minTer is
								// above zero. Non-numeric text throws and rejects the profile.
								minTer = int.Parse(node.Attributes[0].Value);
							}
							break;
						// Each child element names one field through its first attribute. Each
						// recognised field takes the slot at ii and advances it, and a repeated
						// name takes an additional slot.
						case ("UsabilityFields"):

							if (node.HasChildNodes.Equals(true))
							{
								foreach (XmlNode subNode in node.ChildNodes)
								{
									// Comments and other non-element nodes carry no field.
									if (subNode.NodeType != XmlNodeType.Element)
										continue;
									// The first attribute value picks the field; an element
									// without attributes throws and rejects the profile.
									string optionName = subNode.Attributes[0].Value;
									switch (optionName)
									{
										// A field with three detectors at indexes 0 to 2.
										case ("car"):
											//turn field on  
											iqastruc.iqa_field_mask |= e_IQAField.RAW_CAR;
											// Clears this field's bit from the
											// recognition-disabled mask set at the start, leaving
											// recognition enabled for it.
											iqastruc.iqa_reco_disabled_mask &= ~e_IQAField.RAW_CAR;

											iqastruc.fields_buf[ii].field_type = e_IQAField.RAW_CAR;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											// Set before the child check, so an entry with no
											// children still reports three detectors even though
											// their types and modes are never written.
											iqastruc.fields_buf[ii].num_active_detectors = 3;
											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													// A per-field minimum amount, independent of minTer.
													// A value of 0 or less leaves the detectors without
													// USE_MIN_AMT.
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														// Parsed once for the test and again for each
														// assignment; non-numeric text throws before
														// anything is written.
														if (int.Parse(minAmount) > 0)
														{
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
															iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[1].filter.min_amount_threshold = int.Parse(minAmount);
															iqastruc.fields_buf[ii].detectors_buf[2].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[2].filter.min_amount_threshold = int.Parse(minAmount);

														}
													}
													// One Threshold value is copied to all three
													// detectors. Repeated Threshold elements overwrite
													// each other, so the last one wins.
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
														iqastruc.fields_buf[ii].detectors_buf[1].filter.iqa_threshold = int.Parse(threshold);
														iqastruc.fields_buf[ii].detectors_buf[2].filter.iqa_threshold = int.Parse(threshold);

													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												// OR-ed after the child loop, so a USE_MIN_AMT bit
												// set above stays alongside AUTO_OFF.
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												// Index 0 gets the numeric type 1 as written, while
												// indexes 1 and 2 use the named TOO_BRIGHT and
												// TOO_DARK types.
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1;
												iqastruc.fields_buf[ii].detectors_buf[1].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[1].detector_type = e_IQAType.TOO_BRIGHT;
												iqastruc.fields_buf[ii].detectors_buf[2].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[2].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[2].detector_type = e_IQAType.TOO_DARK;
											}
											// The slot advances even when the entry had no
											// children.
											ii++;						//increment i for each field type 
											break;
										// Same three-detector layout as car, but this field's bit
										// is not cleared from the disabled mask, so its
										// recognition stays disabled.
										case ("lar"):
											//turn field on
											iqastruc.iqa_field_mask |= e_IQAField.RAW_LAR;

											// Claims the slot at the current ii, shared with
											// Quality and the other usability fields.
											iqastruc.fields_buf[ii].field_type = e_IQAField.RAW_LAR;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											iqastruc.fields_buf[ii].num_active_detectors = 3;

											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														if (int.Parse(minAmount) > 0)
														{
															// Same values as in car, with thresholds assigned
															// before mask bits; the order does not change the
															// result.
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
															iqastruc.fields_buf[ii].detectors_buf[1].filter.min_amount_threshold = int.Parse(minAmount);
															iqastruc.fields_buf[ii].detectors_buf[2].filter.min_amount_threshold = int.Parse(minAmount);
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[2].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
														}
													}
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
														iqastruc.fields_buf[ii].detectors_buf[1].filter.iqa_threshold = int.Parse(threshold);
														iqastruc.fields_buf[ii].detectors_buf[2].filter.iqa_threshold = int.Parse(threshold);

													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1;
												iqastruc.fields_buf[ii].detectors_buf[1].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[1].detector_type = e_IQAType.TOO_BRIGHT;
												iqastruc.fields_buf[ii].detectors_buf[2].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[2].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[2].detector_type = e_IQAType.TOO_DARK;
											}
											ii++;						//increment i for each field type 
											break;
										// A single-detector field; its recognition stays disabled
										// because its bit is not cleared.
										case ("payee"):
											//turn field on
											iqastruc.iqa_field_mask |= e_IQAField.RAW_PAYEE;

											iqastruc.fields_buf[ii].field_type = e_IQAField.RAW_PAYEE;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											// Set to 1 before the child check, so an entry without
											// children still counts one detector.
											iqastruc.fields_buf[ii].num_active_detectors = 1;
											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														if (int.Parse(minAmount) > 0)
														{
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
														}
													}
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1;
											}
											ii++;						//increment i for each field type 
											break;
										// Two detectors: index 0 with numeric type 1 and index 1
										// with numeric type 1024, as written below.
										case ("payer"):
											//turn field on
											iqastruc.iqa_field_mask |= e_IQAField.RAW_PAYER;

											iqastruc.fields_buf[ii].field_type = e_IQAField.RAW_PAYER;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											// Set to 2 whether or not the entry has children.
											iqastruc.fields_buf[ii].num_active_detectors = 2;
											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														if (int.Parse(minAmount) > 0)
														{
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
															iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[1].filter.min_amount_threshold = int.Parse(minAmount);
														}
													}
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
														iqastruc.fields_buf[ii].detectors_buf[1].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1;
												iqastruc.fields_buf[ii].detectors_buf[1].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[1].detector_type = 1024;
											}
											ii++;						//increment i for each field type 
											break;
										// A single-detector field; like car, this entry clears its
										// bit from the recognition-disabled mask.
										case ("micr"):
											//turn field on
											iqastruc.iqa_field_mask |= e_IQAField.RAW_MICR;
											iqastruc.iqa_reco_disabled_mask &= ~e_IQAField.RAW_MICR;
											iqastruc.fields_buf[ii].field_type = e_IQAField.RAW_MICR;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											iqastruc.fields_buf[ii].num_active_detectors = 1;
											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														if (int.Parse(minAmount) > 0)
														{
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
														}
													}
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												// This field's only detector uses numeric type 1024,
												// unlike payee and signature, which use 1.
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1024;
											}
											ii++;						//increment i for each field type 
											break;
										// A single detector with numeric type 1; recognition stays
										// disabled for this field.
										case ("signature"):
											//turn field on
											iqastruc.iqa_field_mask |= e_IQAField.RAW_SIGNATURE;

											iqastruc.fields_buf[ii].field_type = e_IQAField.RAW_SIGNATURE;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											iqastruc.fields_buf[ii].num_active_detectors = 1;
											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														if (int.Parse(minAmount) > 0)
														{
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
														}
													}
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1;
											}
											ii++;						//increment i for each field type 
											break;
										// Two detectors laid out like payer, with numeric types 1
										// and 1024.
										case ("date"):
											//turn field on
											iqastruc.iqa_field_mask |= e_IQAField.GRAB_DATE;

											iqastruc.fields_buf[ii].field_type = e_IQAField.GRAB_DATE;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											iqastruc.fields_buf[ii].num_active_detectors = 2;
											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														if (int.Parse(minAmount) > 0)
														{
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
															iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[1].filter.min_amount_threshold = int.Parse(minAmount);
														}
													}
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
														iqastruc.fields_buf[ii].detectors_buf[1].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1;
												iqastruc.fields_buf[ii].detectors_buf[1].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[1].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[1].detector_type = 1024;
											}
											ii++;						//increment i for each field type 
											break;
										// A single-detector field. It also gets per-field flags
										// from RearValueOverride cast to uint, and no other
										// usability field sets per-field flags here.
										case ("endorsement"):
											//turn field on
											iqastruc.iqa_field_mask |= e_IQAField.GRAB_ENDORSEMENT;

											iqastruc.fields_buf[ii].field_type = e_IQAField.GRAB_ENDORSEMENT;
											//set performance mode = default
											iqastruc.fields_buf[ii].perf_mode = e_IQAPerformanceMode.PPM_DEFAULT;
											//set flags
											iqastruc.fields_buf[ii].flags = (uint)RearValueOverride;
											// Set to 1 before the child check, as in the other
											// single-detector fields.
											iqastruc.fields_buf[ii].num_active_detectors = 1;
											if (subNode.HasChildNodes.Equals(true))
											{
												foreach (XmlNode child in subNode.ChildNodes)
												{
													if (child.Name.Equals("Min_Dollar_Amount"))
													{
														minAmount = child.InnerText;
														if (int.Parse(minAmount) > 0)
														{
															iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.USE_MIN_AMT;
															iqastruc.fields_buf[ii].detectors_buf[0].filter.min_amount_threshold = int.Parse(minAmount);
														}
													}
													if (child.Name.Equals("Threshold"))
													{
														threshold = child.InnerText;
														iqastruc.fields_buf[ii].detectors_buf[0].filter.iqa_threshold = int.Parse(threshold);
													}
												}
												//set detector defaults
												iqastruc.fields_buf[ii].detectors_buf[0].proc_mode = e_IQAMode.MODE_ASYNC; // correct setting
												iqastruc.fields_buf[ii].detectors_buf[0].filter.filter_mask |= e_IQAFilter.AUTO_OFF;
												iqastruc.fields_buf[ii].detectors_buf[0].detector_type = 1;
											}
											ii++;						//increment i for each field type 
											break;

										// Unknown field names are skipped and do not consume a
										// slot.
										default:
											break;
									}
								}
							}
							break;
						// Options children are matched by element name rather than by attribute.
						// Each one only adds flags when its text is exactly Enabled; any other
						// text leaves flags as they are, so an option cannot turn off a flag set
						// elsewhere.
						case "Options":
							if (node.HasChildNodes.Equals(true))
							{
								foreach (XmlNode subNode in node.ChildNodes)
								{
									// Comment and text nodes get names such as #comment and fall
									// to the default case, so this loop does not need a node-type
									// check.
									string optionName = subNode.Name;
									switch (optionName)
									{
										// Turns on two flags together: CFL and UNIQUE_MISC_FIELDS.
										case "CrossFieldLogic":
											// The comparison is exact, so surrounding whitespace
											// or different case, such as enabled, leaves the
											// option off.
											if (subNode.InnerText.Equals("Enabled"))
											{
												iqastruc.flags |= e_IQAFlags.CFL;
												iqastruc.flags |= OrboInfra.Types.e_IQAFlags.UNIQUE_MISC_FIELDS;
											}
											break;
										// Adds IQA_UNI_FIELD only.
										case "InternalLogic":
											if (subNode.InnerText.Equals("Enabled"))
												iqastruc.flags |= e_IQAFlags.IQA_UNI_FIELD;
											break;
										// Adds MISC_LINE_INFO, which a front_rear detector in the
										// Quality element also sets.
										case "BackSideImage":
											if (subNode.InnerText.Equals("Enabled"))
												iqastruc.flags |= e_IQAFlags.MISC_LINE_INFO;
											break;
										// Adds QA_EMPHASIS only.
										case "FEDModeofQuality":
											if (subNode.InnerText.Equals("Enabled"))
												iqastruc.flags |= OrboInfra.Types.e_IQAFlags.QA_EMPHASIS;
											break;

										default:			// each metric is the name of the element
											break;
									}
								}
							}

							break;
						// Any other root child, such as an unknown element, a comment or
						// whitespace text, is ignored.
						default:								// each metric and param is the name of the element
							break;
					}

				} // End foreach
				// These two bits are OR-ed into every profile regardless of its content, after all
				// flags that come from elements.
				iqastruc.flags |= 16; // always set default. See CMO for code that sets if from inifile.
				iqastruc.flags |= 64;
				//save profile to hashtable for later retreival
				string profilename = file.Name;
				// Replace removes every occurrence, case-sensitively. Retail.xml becomes Retail,
				// but Retail.XML keeps its suffix and is stored under that full name.
				profilename = profilename.Replace(".xml", "");
				// Any double-quote characters in the name are removed as well.
				profilename = profilename.Replace("\"", "");
				// Both branches end in the same state: the key maps to the newly built profile and
				// err becomes 0.
				if (!ProfilesHash.ContainsKey(profilename))
				{
					ProfilesHash.Add(profilename, iqastruc);
					err = 0;
				}
				else
				{
					ProfilesHash.Remove(profilename);
					ProfilesHash.Add(profilename, iqastruc);
					err = 0;
				}
			}
			catch (Exception ex)
			{
				// Any failure ends here, from a missing file to a bad number or a missing
				// attribute. The message is reported and err stays -999.
				PrintThis(3, -1, "Exception caught trying to read XML Profile Into Memory :" + ex.Message);
			}

			// 0 only when the profile was stored; -999 otherwise.
			return err;
		}
		#endregion
	}

}
