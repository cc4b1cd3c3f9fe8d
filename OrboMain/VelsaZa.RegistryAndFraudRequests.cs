/*
 * Reads image-quality diagnostic settings from HKEY_LOCAL_MACHINE into a Results.AiqaDocConfig,
 * and builds, batches and submits fraud check requests through the Orbo proxy. ReadRegistry walks
 * the enabled fields, ReadRootFieldReg fills each field's detectors, ReadRootIQUARegDetector
 * copies one detector key's values, and two parse helpers turn missing or unreadable registry
 * strings into 0 after logging. On the fraud side, PrepareOnUsRoutingList must fill
 * OnUsRoutingList before ShouldSendToFraud filters by routing. GetValidBatchId must leave a batch
 * in CurrentBatchID before SubmitTask, which refuses to send while that ID is "0".
 * ParseFraudXmlInput builds the task from a request ArrayList, and SubmitTask records each
 * accepted task ID in FraudTransitList and FraudTransitHash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Remoting;
using System.Globalization;
using Microsoft.Win32;


using OrboInfra;
using Results = OrboInfra.Results;
using Types = OrboInfra.Types;
using OrboProxy;
using OrboAPI;
using OrboAPI.orb;
using Altova.Types;


namespace OrboMain
{
    public partial class VelsaZa
    {

        #region IQ Diagnostics

        /// <summary>
        /// Fills the caller's aiqaconfig in place from the registry and returns nothing. Enabled
        /// fields are packed into fields_buf in a fixed order: amount, car, date, document, lar,
        /// micr, payee, payer, signature. A field's slot therefore depends on which of the fields
        /// before it are enabled. Each ReadRootFieldReg call catches its own exceptions, so one bad
        /// field key does not stop the fields after it.
        /// </summary>
        private void ReadRegistry(Results.AiqaDocConfig aiqaconfig)
        {
            try
            {
                // Next free slot in fields_buf. It goes up only after a field has been read, and
                // it is passed to ReadRootFieldReg as the slot to write. Example: a mask with only
                // AMOUNT and DATE set puts amount in slot 0 and date in slot 1.
                int numactivefields = 0;
                Results.AiqaDocConfig config = new Results.AiqaDocConfig();

                // OpenSubKey returns null when the key is missing. Each read below then fails
                // inside ReadRootIqDiag, is logged there and gives 0, so a missing root key leaves
                // the field mask at 0 and no field is read.
                RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\");
                // The mask, mode and flags are stored as hex strings, so "101" here reads as 257,
                // not 101.
                aiqaconfig.iqa_field_mask = (Types.e_IQAField)ReadRootIqDiag(rootKey, "iqa_field_mask");
                aiqaconfig.iqa_reco_disabled_mask = (Types.e_IQAField)ReadRootIqDiag(rootKey, "iqa_reco_disabled_mask");
                aiqaconfig.iqa_mode = (Types.e_IQAMode)ReadRootIqDiag(rootKey, "iqa_mode");
                aiqaconfig.flags = ReadRootIqDiag(rootKey, "iqa_config_flags");
                // The root key is closed before the field keys are read, because ReadRootFieldReg
                // opens each field key by its own absolute path.
                if (rootKey != null)
                    rootKey.Close();

                //Amount
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_AMOUNT) == Types.e_IQAField.IQA_FIELD_AMOUNT)
                {
                    // The field path ends with a backslash because ReadRootFieldReg appends
                    // "detectors\..." to it directly.
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\amount\", numactivefields);
                    numactivefields++;
                }
                //CAR
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_CAR) == Types.e_IQAField.IQA_FIELD_CAR)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\car\", numactivefields);
                    numactivefields++;
                }
                //Date
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_DATE) == Types.e_IQAField.IQA_FIELD_DATE)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\date\", numactivefields);
                    numactivefields++;
                }
                //Document
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_DOCUMENT) == Types.e_IQAField.IQA_FIELD_DOCUMENT)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\document\", numactivefields);
                    numactivefields++;
                }
                //LAR
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_LAR) == Types.e_IQAField.IQA_FIELD_LAR)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\lar\", numactivefields);
                    numactivefields++;
                }
                //MICR
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_MICR) == Types.e_IQAField.IQA_FIELD_MICR)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\micr\", numactivefields);
                    numactivefields++;
                }
                //PAYEE
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_PAYEE) == Types.e_IQAField.IQA_FIELD_PAYEE)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\payee\", numactivefields);
                    numactivefields++;
                }
                //PAYER
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_PAYER) == Types.e_IQAField.IQA_FIELD_PAYER)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\payer\", numactivefields);
                    numactivefields++;
                }
                //SIGNATURE
                if ((aiqaconfig.iqa_field_mask & Types.e_IQAField.IQA_FIELD_SIGNATURE) == Types.e_IQAField.IQA_FIELD_SIGNATURE)
                {
                    ReadRootFieldReg(aiqaconfig, @"Software\Ixvivik\API\IQdiagnostic\fields\signature\", numactivefields);
                    numactivefields++;
                }

            }
            catch (Exception e)
            {
                // Only exceptions raised outside the per-field reads reach here, such as one from
                // opening the root key. Fields already read stay in aiqaconfig.
                PrintThis(0, -1, "Exception Caught at 13.000 " + e);
            }
        }

        /// <summary>
        /// Reads one field key into fields_buf[field], then its detector keys, packing the
        /// detectors that are on into detectors_buf from slot 0 and storing their count. Any
        /// exception ends the method at the catch. Detectors after the failing step, and
        /// num_active_detectors for this field, are then left as they were.
        /// </summary>
        private void ReadRootFieldReg(Results.AiqaDocConfig aiqaconfig, string reg_field_name, int field)
        {
            try
            {
                // Slot in detectors_buf for the next detector. It advances only when the detector
                // just read has proc_mode IQA_MODE_ON, so a detector that is off is overwritten by
                // the next one read.
                int numactivedetectors = 0;
                // A missing field key gives null here, and the four reads below then each log and
                // return 0.
                RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(reg_field_name);

                // were currently using 4 inputs, Global flags, ID, amount threshold and mode
                aiqaconfig.fields_buf[field].flags = (uint)ReadRootIqDiag(rootKey, "flags");
                // The id read here decides below which list of detectors is read; the path that
                // was passed in does not.
                aiqaconfig.fields_buf[field].field_type = (Types.e_IQAField)ReadRootIqDiag(rootKey, "id");

                // This threshold is a decimal string, unlike the hex values around it, so "500"
                // reads as 500.
                aiqaconfig.fields_buf[field].high_amount_threshold = ReadRootIqDiagnotHex(rootKey, "iqa_high_dollar_amount");
                aiqaconfig.fields_buf[field].perf_mode = (Types.e_IQAPerformanceMode)ReadRootIqDiag(rootKey, "perf_mode");
                // Closed before the detector keys are opened. Each detector key is opened fresh
                // and closed by ReadRootIQUARegDetector.
                if (rootKey != null)
                    rootKey.Close();

                // Every field but the document reads the same four detector subkeys under its own
                // path. The document reads twenty detectors from fixed absolute paths under
                // fields\document.
                if (aiqaconfig.fields_buf[field].field_type != Types.e_IQAField.IQA_FIELD_DOCUMENT)
                {
                    //Gen Unreadability
                    RegistryKey detectorKey = Registry.LocalMachine.OpenSubKey(reg_field_name + "detectors\\gen_unreadability\\");
                    // The detector is written into the current slot before its mode is known; the
                    // check after the call decides whether that slot is kept. Only values present
                    // in the key are written, so a value the key lacks keeps whatever the slot
                    // already held.
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    // Example: if gen_unreadability is off and miss_field is on, both are read
                    // into slot 0, miss_field overwrites it, and the count then moves to 1.
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // miss field
                    detectorKey = Registry.LocalMachine.OpenSubKey(reg_field_name + "detectors\\miss_field\\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // too_bright
                    detectorKey = Registry.LocalMachine.OpenSubKey(reg_field_name + "detectors\\too_bright\\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // too_dark
                    detectorKey = Registry.LocalMachine.OpenSubKey(reg_field_name + "detectors\\too_dark\\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // With all four detectors off, the count stays 0.
                    aiqaconfig.fields_buf[field].num_active_detectors = numactivedetectors;
                }
                else
                {
                    //Document
                    RegistryKey detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\backside_excessive_spot\");
                    // These paths do not use reg_field_name, so the document detectors are always
                    // read from fields\document, whatever path was passed in.
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // bs long_streaks
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\backside_long_streaks\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // bs too_bright
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\backside_too_bright\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // bs too_dark
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\backside_too_dark\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // carbon strip
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\carbon_strip\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // dogs ear
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\dogs_ear\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // excessive_spot
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\excessive_spot\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // framing_error
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\framing_error\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // front_rear
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\front_rear\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                     // long_streaks
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\long_streaks\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    //     max_compressed_size
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\max_compressed_size\");
                    // The only detector read with MaxCompression true. This keeps its
                    // metric_threshold1 out of metric_thresholds[0], as done in
                    // ReadRootIQUARegDetector.
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, true);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    //  max_size
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\max_size\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // min_compressed_size
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\min_compressed_size\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    //  min_size
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\min_size\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // piggy_back
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\piggy_back\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // skew
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\skew\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // too_bright
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\too_bright\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // too_dark
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\too_dark\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // torn_edges
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\torn_edges\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }

                    // upside_down
                    detectorKey = Registry.LocalMachine.OpenSubKey(@"Software\Ixvivik\API\IQdiagnostic\fields\document\detectors\upside_down\");
                    ReadRootIQUARegDetector(aiqaconfig, detectorKey, field, numactivedetectors, false);
                    if (aiqaconfig.fields_buf[field].detectors_buf[numactivedetectors].proc_mode == Types.e_IQAMode.IQA_MODE_ON)
                    {
                        numactivedetectors++;
                    }


                    // Set only after all twenty detector reads return; an exception in this method
                    // before this point skips it.
                    aiqaconfig.fields_buf[field].num_active_detectors = numactivedetectors;
                }
            }
            catch (Exception e)
            {
                // Exceptions from the detector reads are caught inside ReadRootIQUARegDetector.
                // This catch handles failures in this method itself, such as opening a key or
                // indexing fields_buf or detectors_buf.
                PrintThis(0, -1, "Exception Caught at 14.000 " + e);
            }

        }

        /// <summary>
        /// Copies the values found in one detector key into
        /// fields_buf[field].detectors_buf[detector], writing nothing for unrecognised names or
        /// values the key lacks. The method owns regkey from the call on and closes it in the
        /// finally block, so callers must not use or close it afterwards.
        /// </summary>
        private void ReadRootIQUARegDetector(Results.AiqaDocConfig aiqaconfig, RegistryKey regkey, int field, int detector, bool MaxCompression)
        {
            try
            {
                string[] names;

                // A null regkey, from a missing detector key, throws here. The exception is logged
                // in the catch and the slot is left as it was, including its proc_mode.
                names = regkey.GetValueNames();
                // Matching uses C# string equality, which is case-sensitive. A value stored as
                // "IQA_MODE" is skipped even though registry value names ignore case.
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i] == "filter_mask")
                    {
                        // filter_mask, id, iqa_doctype_suspect_mask and iqa_mode are parsed as
                        // hex; the thresholds and min_amount are parsed as decimal.
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.filter_mask = ReadRootIqDiag(regkey, "filter_mask");
                    }
                    else if (names[i] == "id")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].detector_type = ReadRootIqDiag(regkey, "id");
                    }
                    else if (names[i] == "iqa_doctype_suspect_mask")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.doctype_filter_mask = ReadRootIqDiag(regkey, "iqa_doctype_suspect_mask");
                    }
                    else if (names[i] == "iqa_mode")
                    {
                        // The caller compares this with IQA_MODE_ON to decide whether the slot is
                        // kept. An iqa_mode that cannot be parsed becomes 0 cast to the enum.
                        aiqaconfig.fields_buf[field].detectors_buf[detector].proc_mode = (Types.e_IQAMode)ReadRootIqDiag(regkey, "iqa_mode");
                    }
                    else if (names[i] == "iqa_threshold")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.iqa_threshold = ReadRootIqDiagnotHex(regkey, "iqa_threshold");
                    }
                    else if (names[i] == "metric_threshold_num")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_threshold_num = ReadRootIqDiagnotHex(regkey, "metric_threshold_num");
                    }
                    else if (names[i] == "min_amount")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.min_amount_threshold = ReadRootIqDiagnotHex(regkey, "min_amount");
                    }
                    else if (names[i] == "metric_threshold1")
                    {
                        // metric_threshold1 is stored twice: as an int here and, unless
                        // MaxCompression is set, as an Int16 in the first slot of
                        // metric_thresholds.
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_threshold1 = ReadRootIqDiagnotHex(regkey, "metric_threshold1");
                        if (!MaxCompression) // for max compression shrunken size we use non-thresholding
                            aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[0] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold1");
                    }
                    else if (names[i] == "metric_threshold2")
                    {
                        // metric_thresholdN goes to index N-1 of metric_thresholds. Outside a
                        // checked context, the cast to Int16 keeps only the low 16 bits, so 40000
                        // would be stored as -25536.
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[1] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold2");
                    }
                    else if (names[i] == "metric_threshold3")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[2] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold3");
                    }
                    else if (names[i] == "metric_threshold4")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[3] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold4");
                    }
                    else if (names[i] == "metric_threshold5")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[4] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold5");
                    }
                    else if (names[i] == "metric_threshold6")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[5] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold6");
                    }
                    else if (names[i] == "metric_threshold7")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[6] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold7");
                    }
                    else if (names[i] == "metric_threshold8")
                    {
                        aiqaconfig.fields_buf[field].detectors_buf[detector].filter.metric_thresholds[7] = (Int16)ReadRootIqDiagnotHex(regkey, "metric_threshold8");
                    }
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed, so the caller goes on to the next detector with this slot
                // possibly only partly filled.
                PrintThis(0, -1, "Exception Caught at 10.000 " + e);
            }
            finally
            {
                // Each detector key is opened for this one read, so it is closed here.
                if (regkey != null)
                    regkey.Close();
            }
        }

        /// <summary>
        /// Reads a registry value stored as a hex string and returns it as an int. It returns 0
        /// when the key is null, the value is missing, the value is not a string, or the text is
        /// not plain hex.
        /// </summary>
        private int ReadRootIqDiag(RegistryKey regkey, string valueName)
        {
            int iqadiagvalue = 0;
            string iqadiag;
            int value = 0;
            try
            {
                // GetValue returns an int for a DWORD value, and the cast to string then throws,
                // so DWORD values are logged and read as 0. A missing value gives null, which
                // TryParse rejects.
                iqadiag = (string)regkey.GetValue(valueName);
                // HexNumber takes digits only, without a "0x" prefix: "1F" gives 31, while "0x1F"
                // gives 0. Eight digits are taken by bit pattern, so "FFFFFFFF" gives -1, which
                // callers casting to uint get back as 0xFFFFFFFF.
                if (Int32.TryParse(iqadiag, NumberStyles.HexNumber, null, out iqadiagvalue))
                {
                    value = iqadiagvalue;
                }
                else
                {
                    value = 0;
                }

            }
            catch (Exception e)
            {
                PrintThis(0, -1, "Exception Caught at 16.000 " + e);
            }
            // The failed-parse path and the exception path both return 0, so a stored "0" cannot
            // be told apart from a missing or bad value.
            return value;
        }

        /// <summary>
        /// Works like ReadRootIqDiag but for decimal strings, with the same 0 result on any
        /// failure.
        /// </summary>
        private int ReadRootIqDiagnotHex(RegistryKey regkey, string valueName)
        {
            int iqadiagvalue = 0;
            string iqadiag;
            int value = 0;
            try
            {
                iqadiag = (string)regkey.GetValue(valueName);
                // NumberStyles.Integer allows surrounding spaces and a leading sign only: " -25 "
                // gives -25, while "12.5" or "1,000" give 0. The null provider means the current
                // culture's sign symbols are used.
                if (Int32.TryParse(iqadiag, NumberStyles.Integer, null, out iqadiagvalue))
                {
                    value = iqadiagvalue;
                }
                else
                {
                    value = 0;
                }

            }
            catch (Exception e)
            {
                PrintThis(0, -1, "Exception Caught at 17.000 " + e);
            }
            return value;
        }

        #endregion

        /// <summary>
        /// Builds a fraud check task from one request ArrayList. Entries are read by fixed index
        /// and cast to string, except entry 1, which must be the image bytes. A wrong type at any
        /// used index throws InvalidCastException, which this method does not catch. The task comes
        /// back without a batch ID; SubmitTask adds it.
        /// </summary>
        private void ParseFraudXmlInput(ArrayList ALFraudRequest, out OrboAPIType Task)
        {
            // The root comes from s_OrboProxySend, the same proxy SubmitTask later sends it
            // through.
            Task = s_OrboProxySend.CreateRootType();

            FraudCheckRequestType fraudcheckrequest = Task.NewFraudCheckRequest();

            DeadLine deadline = fraudcheckrequest.NewDeadLine();
            // Uses the duration_default field of this class. GetValidBatchId declares a local of
            // the same name, which does not affect this deadline.
            deadline.Duration = new SchemaDuration(this.duration_default);
            fraudcheckrequest.DeadLine = deadline;

            SenderInfo senderinfo = fraudcheckrequest.NewSenderInfo();

            // Indices 6, 7 and 8 carry the sender's bank, branch and teller.
            senderinfo.Bank = new SchemaString((string)ALFraudRequest[6]);
            senderinfo.Branch = new SchemaString((string)ALFraudRequest[7]);
            senderinfo.Teller = new SchemaString((string)ALFraudRequest[8]);

            fraudcheckrequest.SenderInfo = senderinfo;

            AccountID createprofilebase = fraudcheckrequest.NewCreateProfileUsingBase();
            // Entry 16 picks the base profile by exact, case-sensitive match. Any other value,
            // including null, gives the general profile.
            if ((string)ALFraudRequest[16] == "Personal")
            {
                createprofilebase.Value = "PersonalDefaultProfile";
            }
            else if ((string)ALFraudRequest[16] == "Business")
            {
                createprofilebase.Value = "BusinessDefaultProfile";
            }
            else
            {
                createprofilebase.Value = "GeneralDefaultProfile";
            }
            fraudcheckrequest.CreateProfileUsingBase = createprofilebase;

            AccountID accountid = fraudcheckrequest.NewAccountID();

            // The account ID is routing (index 12) followed by account (index 13) with no
            // separator, so "111" and "222" give "111222"; a null part counts as empty. The same
            // value is set again on the root task below.
            accountid.Value = (string)ALFraudRequest[12] + (string)ALFraudRequest[13];
            fraudcheckrequest.AccountID = accountid;

            OrboAPI.DocumentType document = fraudcheckrequest.NewDocument();
            // The amount string at index 18 is used both here and as the MICR amount.
            document.Amount = new SchemaDouble((string)ALFraudRequest[18]);
            document.CaptureName = new SchemaString((string)ALFraudRequest[9]);
            document.DocumentName = new SchemaString((string)ALFraudRequest[0]);
            // A new media reference with nothing set is added to the document. The image itself
            // goes into the task's media component below.
            document.AddMediaRef(new MediaComponentRef());
            document.MICRLineForDefinitions = new SchemaString((string)ALFraudRequest[11]);
            document.Serial = new SchemaString((string)ALFraudRequest[15]);

            // The MICR fields reuse entries already used above: 13 as account, 18 as amount, 15
            // (the serial) as the auxiliary on-us field, and 12 as routing.
            MICRField fraudcheckrequest_document_MICRLine = document.NewMICRLine();
            fraudcheckrequest_document_MICRLine.Account = new SchemaString((string)ALFraudRequest[13]);
            fraudcheckrequest_document_MICRLine.Amount = new SchemaString((string)ALFraudRequest[18]);
            fraudcheckrequest_document_MICRLine.AuxilaryOnUs = new SchemaString((string)ALFraudRequest[15]);
            fraudcheckrequest_document_MICRLine.Routing = new SchemaString((string)ALFraudRequest[12]);
            document.MICRLine = fraudcheckrequest_document_MICRLine;

            fraudcheckrequest.Document = document;

            Task.AddFraudCheckRequest(fraudcheckrequest);

            AccountID accid = Task.NewAccountID();

            accid.Value = (string)ALFraudRequest[12] + (string)ALFraudRequest[13];
            Task.AccountID = accid;

            MediaComponent mediacomponent = Task.NewMediaComponent();

            OrboAPI.ImageInfoType imginfo = mediacomponent.NewImageInfo();
            imginfo.HardwareSource = imginfo.NewHardwareSource();
            // Index 9 serves both as the document's capture name and as the sorter name here.
            imginfo.HardwareSource.SorterName = new SchemaString((string)ALFraudRequest[9]);
            
            mediacomponent.ImageInfo = imginfo;

            // Index 1 must be a byte array. It is sent as base64 and named with the document name
            // from index 0, so the document and its image share a name.
            mediacomponent.Data = new SchemaBase64Binary((byte[])ALFraudRequest[1]);
            mediacomponent.Name = new NameType((string)ALFraudRequest[0]);
            mediacomponent.MIMEType = new MIMETypeType(MIMETypeType.EnumValues.image);
            // The media type is fixed as image/tiff, whatever the bytes hold.
            mediacomponent.MIMESubType = new MIMESubTypeType(MIMESubTypeType.EnumValues.tiff);

            Task.AddMediaComponent(mediacomponent);
        }

        /// <summary>
        /// Makes sure CurrentBatchID and CurrentBatchName name an open batch for the current hour,
        /// asking the server for one when needed. On every path that does not find one,
        /// CurrentBatchID ends as "0", which makes SubmitTask refuse. There is no try/catch, so an
        /// exception from Submit, or from reading a null response member, reaches the caller.
        /// </summary>
        private void GetValidBatchId(OrboServiceProxy s_OrboProxy)
        {
            OrboAPIType    Task;
            string         BatchName = "";
            string         batchId = "";
            string         DesiredBatchName;

            // When CurrentBatchID is "0", the || stops before IsValidBatchName, so a null
            // CurrentBatchName is not examined in that case. Otherwise the batch is replaced once
            // its name no longer holds the current hour.
            if (this.CurrentBatchID.Equals("0") || !IsValidBatchName(CurrentBatchName))
            {
                // Reset first, so that every failure path below, including the early return on a
                // null reply, leaves "0".
                CurrentBatchID = "0";
                // create/get open batch to submit fraud request
                string currHrMonth = DateTime.Now.ToString("MMddHH");
                // "MMddHH" gives month, day and 24-hour hour from local time. Month 03, day 05 and
                // hour 14 give the suffix "030514", so a new name is asked for each hour.
                DesiredBatchName = G6BankName + "_Teller_" + currHrMonth;

                OrboAPIType  batchRequest = s_OrboProxySend.CreateRootType();
                batchRequest.Version = new OrboAPI.orb.Version("3.0.0a0");
                BatchInfoRequestType batchinforequest = batchRequest.NewBatchInfoRequest();
                DeadLine deadline = batchinforequest.NewDeadLine();
                // A one-minute deadline for the batch request. This local shadows the class field
                // of the same name used in ParseFraudXmlInput.
                TimeSpan duration_default = new TimeSpan(0, 1, 0);
                deadline.Duration = new SchemaDuration(duration_default);
                batchinforequest.DeadLine = deadline;

                SearchCriteria BatchCriteria = batchinforequest.NewBatchCriteria();
                BatchCriteria.BatchName = new Criterion(DesiredBatchName);
                batchinforequest.BatchCriteria = BatchCriteria;

                batchRequest.AddBatchInfoRequest(batchinforequest);


                // Sent through the s_OrboProxy parameter, while fraud tasks go through
                // s_OrboProxySend.
                Task = s_OrboProxy.Submit(batchRequest);

                if (null == Task)
                    return;

                // The reply is read through BatchCreateResponse first. A zero error means the
                // returned batch ID becomes current, with the name that was asked for.
                if (0 == Task.BatchCreateResponse.Error.Value.Value)
                {
                    batchId = Task.BatchCreateResponse.BatchID.Value.ToString();
                    if (null != batchId)
                    {
                        CurrentBatchID = batchId;
                        CurrentBatchName = DesiredBatchName;
                        return;
                    }
                }
                else if (20 == Task.BatchCreateResponse.Error.Value.Value || 21 == Task.BatchCreateResponse.Error.Value.Value || 14 == Task.BatchCreateResponse.Error.Value.Value || 3007 == Task.BatchCreateResponse.Error.Value.Value || 3010 == Task.BatchCreateResponse.Error.Value.Value)
                {
                    // For the listed error codes, the same request is sent once more. Any other
                    // error ends with CurrentBatchID at "0".
                    Task = s_OrboProxy.Submit(batchRequest);

                    if (null != Task && 0 == Task.BatchCreateResponse.Error.Value.Value)
                    {
                        batchId = Task.BatchCreateResponse.BatchID.Value.ToString();
                        if (null != batchId)
                        {
                            CurrentBatchID = batchId;
                            CurrentBatchName = DesiredBatchName;
                            return;
                        }
                    }
                    else if (null != Task && 0 == Task.BatchInfoResponse.Error.Value.Value)
                    {
                        // When the create response still has an error but the info response does
                        // not, the batch is used only if the server reports it "Open" and its name
                        // equals the one asked for, by exact, case-sensitive match.
                        if (Task.BatchInfoResponse.BatchInfo.BatchStatus.Value.Equals("Open"))
                        {
                            BatchName = Task.BatchInfoResponse.BatchInfo.BatchName.ToString();
                            batchId = Task.BatchInfoResponse.BatchInfo.BatchID.ToString();

                            // If the status is not open or the name differs, the method falls
                            // through and CurrentBatchID stays "0" from the reset above.
                            if (BatchName.Equals(DesiredBatchName))
                            {
                                CurrentBatchID = batchId;
                                CurrentBatchName = BatchName;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Reached when the retry returns nothing, or an error for both the create
                        // and info responses. Submissions stay blocked.
                        CurrentBatchID = "0";
                        return;
                    }

                }
                else
                {
                    // Errors outside the retry list end here with no batch.
                    CurrentBatchID = "0";
                }

            }

        }

        /// <summary>
        /// True when the name contains the current local MMddHH text anywhere. For example,
        /// "X_Teller_030514" passes through hour 14 of that day and fails from hour 15, which makes
        /// GetValidBatchId request a new batch. A null name throws NullReferenceException.
        /// </summary>
        private bool IsValidBatchName(string batchName)
        {
            string currHrMonth = DateTime.Now.ToString("MMddHH");

            if (batchName.Contains(currHrMonth))
                return true;

            return false;
        }

        /// <summary>
        /// Sends a built task in the current batch and, if the server accepts it, records its task
        /// ID mapped to the original request. Returns null when there is no batch. When the
        /// server's result is null or carries an error, that result is returned without being
        /// recorded.
        /// </summary>
        private OrboAPIType SubmitTask(ArrayList FraudRequest, OrboAPIType Task)
        {
            // "0" is the no-batch marker left by GetValidBatchId, so that method must be called
            // first.
            if (CurrentBatchID.Equals("0"))
                return null;

            // The batch ID is set on the task passed in, so the caller's object is changed.
            Task.BatchID = new BatchID(CurrentBatchID);
            OrboAPIType s_OrboResult = s_OrboProxySend.Submit(Task);

            if (s_OrboResult == null)
                return s_OrboResult;
            else if (s_OrboResult.Response.Error.Value.Value != 0)
                return s_OrboResult;

            // Only successful submissions reach this point, so every recorded ID had a zero error
            // code.
            string TaskID = s_OrboResult.Response.TaskID.ToString();

            // The list and the hash have separate locks and are updated one after the other. Code
            // holding only one lock can see the ID in the list before the hash has it.
            lock (obj_FraudTransitList)
            {
                FraudTransitList.Add(TaskID);
            }

            lock (obj_FraudTransitHash)
            {
                // The hash maps the task ID to the same ArrayList that was passed in.
                FraudTransitHash.Add(TaskID, FraudRequest);
            }

            return s_OrboResult;
        }

        /// <summary>
        /// Decides whether a request goes to fraud checking. Fraud must be enabled, the amount at
        /// index 18 must be present and at least MinAmount, and the include flag at index 5 must be
        /// true. When the routing list is in use, the routing at index 12 must also be in it.
        /// </summary>
        private bool ShouldSendToFraud(ArrayList FraudRequest)
        {
            // Both casts run before any check, so a request whose entry 5 is not a bool throws
            // even when fraud checking is off.
            string routing = (string)FraudRequest[12];
            bool include = (bool)FraudRequest[5];

            // Checked first, so with fraud disabled the amount is never parsed.
            if (!GlobalConfigFile.Enable_Fraud)
                return false;

            // The amount may have cents, such as "12.50". It is compared to MinAmount in the same
            // units as the string.
            if (FraudRequest[18] == null || double.Parse((string)FraudRequest[18], CultureInfo.InvariantCulture) < GlobalConfigFile.MinAmount)
                return false;

            // With MinAmount 100, "99.99" stops at the amount check and "150" passes it. Invariant
            // culture reads a comma as a thousands separator, so "1,250.00" is 1250. Text that is
            // not a number throws FormatException, which is not caught here.
            if (!include)
                return false;

            bool UseOnUsRouting = false;

            // Without the routing list, every request that passes the checks above is sent.
            if (GlobalConfigFile.useRoutingList)
            {
                foreach (string OnUsRouting in OnUsRoutingList)
                {
                    // PrepareOnUsRoutingList fills the list from slot 0, so the first null slot
                    // marks its end and later slots are not examined.
                    if (null == OnUsRouting)
                        break;

                    // Exact, case-sensitive comparison with no trimming, so " 111" does not match
                    // "111". A null routing throws here when the list has a first entry.
                    if (routing.Equals(OnUsRouting))
                    {
                        UseOnUsRouting = true;
                        break;
                    }
                }

                if (UseOnUsRouting)
                    return true;
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Splits OnUsRoutingString on ';' into OnUsRoutingList from slot 0, consuming the string
        /// as it goes, and must run before ShouldSendToFraud uses the list. Empty entries from
        /// repeated separators are skipped, and slots beyond the last entry are left as they were.
        /// The string ends empty or with one character, so a second call adds nothing unless the
        /// string is set again.
        /// </summary>
        private void PrepareOnUsRoutingList()
        {
            int position = 0;
            int countOnUs = 0;

            // The loop stops once one character or less is left, so a final entry of a single
            // character is not added: "111;5" yields only "111".
            while (this.OnUsRoutingString.Length > 1)
            {
                if (this.OnUsRoutingString.Contains(";"))
                {
                    // A leading separator is dropped and the loop restarts, which skips empty
                    // entries: ";;333" becomes "333".
                    if (this.OnUsRoutingString[0] == ';')
                    {
                        this.OnUsRoutingString = this.OnUsRoutingString.Remove(0, 1);
                        continue;
                    }

                    position = this.OnUsRoutingString.IndexOf(";");
                }
                else
                {
                    // With no separator left, the rest of the string is the last entry.
                    position = this.OnUsRoutingString.Length;
                }

                // Example: "111;222;;333" gives "111", "222" and "333" in slots 0 to 2. The list
                // must have a slot for every entry; writing past its end throws, and nothing here
                // catches that.
                this.OnUsRoutingList[countOnUs] = this.OnUsRoutingString.Substring(0, position);
                // Only the entry is removed. The separator after it stays and is dropped by the
                // leading-separator step on the next pass.
                this.OnUsRoutingString = this.OnUsRoutingString.Remove(0, position);

                countOnUs++;
            }

        }


    }
}
