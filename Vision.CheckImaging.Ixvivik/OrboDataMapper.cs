/*
 * Turns one recognition result into an IxvivikResult by looking up response fields by exact name
 * and copying each one's text, confidence and acceptance flag, parsing the amount and date text
 * where it can. Payor names and address parts come from the parsed sub-fields of one field.
 * Address parts with no positive confidence are blanked, and names with no positive confidence are
 * dropped. Image-analysis flags are filled only when both the overall switch and the matching test
 * group are enabled. Each flag is true when its named test is present and reports anything but
 * "Passed". The mapper keeps no state, so every call stands alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vision.CheckImaging.Ixvivik
{
    /// <summary>
    /// Holds only the static mapping method, so it is never instantiated by the code shown.
    /// </summary>
    internal class OrboDataMapper
    {
        /// <summary>
        /// Maps one recognition result into an IxvivikResult. The input, its Request, Response,
        /// GeneralInformation and ImageAnalysis with both test groups must be non-null, or a
        /// NullReferenceException is thrown. Any field whose Accepted or Enabled text is not "True"
        /// or "False" (in any case) makes bool.Parse throw, which aborts the whole mapping.
        /// </summary>
        internal static IxvivikResult Map(RecognitionResult orboOutput)
        {
            // Copying to a List allows the List.Find lookups by name below; a null Fields sequence
            // makes ToList throw ArgumentNullException.
            List<RecognitionResultResponseField> fieldList = orboOutput.Response.Fields.ToList();

            // Find returns the first field whose name matches exactly, case-sensitively, or null.
            // Later duplicates are ignored, and a missing field leaves its output section null.
            RecognitionResultResponseField micrField = fieldList.Find(f => f.Name == "ACR_Codeline1");
            RecognitionResultResponseField payorField = fieldList.Find(f => f.Name == "PayorNameAndAddress");
            RecognitionResultResponseField dateField = fieldList.Find(f => f.Name == "DATE");
            RecognitionResultResponseField amountField = fieldList.Find(f => f.Name == "Amount");

            IxvivikResult output = new IxvivikResult();
            output.DocId = orboOutput.Request.DocID;
            output.DocType = orboOutput.Response.GeneralInformation.DocType;
            // The status text is lower-cased before comparing with "error", so "ERROR" or "Error"
            // also map to Error. Any other text maps to Success, and a null Status throws on
            // ToLower.
            output.Status = orboOutput.Response.Status.ToLower() == "error" ? OrboScanResultStatus.Error : OrboScanResultStatus.Success;

            // The error code and message are copied only for Error status; a successful result
            // keeps their default values.
            if (output.Status == OrboScanResultStatus.Error)
            {
                output.ErrorCode = orboOutput.Response.GeneralInformation.ErrorCode;
                output.ErrorMessage = orboOutput.Response.GeneralInformation.ErrorMessage;
            }

            // Only the raw codeline text is kept; nothing here splits it into its parts.
            if (micrField != null)
            {
                output.Micr = new MicrInfo();
                output.Micr.RawValue = micrField.Value;
                output.Micr.Confidence = micrField.Confidence;
                output.Micr.Accecpted = bool.Parse(micrField.Accepted);
            }

            if (amountField != null)
            {
                output.Amount = new AmountInfo();
                output.Amount.Value = amountField.Value;
                decimal amount;
                // TryParse uses the current culture and NumberStyles.Number. For example,
                // "1,234.56" gives 1234.56 under an en-US culture, but "$12.00" fails because
                // currency symbols are not allowed. On failure, Amount keeps its default while
                // Value still holds the original text.
                if (decimal.TryParse(amountField.Value, out amount))
                    output.Amount.Amount = amount;

                output.Amount.Confidence = amountField.Confidence;                
                output.Amount.Accepted = bool.Parse(amountField.Accepted);

            }

            if(dateField != null)
            {
                output.Date = new DateInfo();
                output.Date.Value = dateField.Value;
                DateTime date;
                // Parsing uses the current culture, so the day and month order of a numeric date
                // depends on where this runs. On failure, Date keeps its default and Value keeps
                // the text.
                if (DateTime.TryParse(dateField.Value, out date))
                    output.Date.Date = date;

                output.Date.Confidence = dateField.Confidence;
                output.Date.Accepted = bool.Parse(dateField.Accepted);
            }

            // The payor section is built only when the field carries parsed sub-fields; a payor
            // field without them leaves Payor null.
            if (payorField != null && payorField.Payor_Parsed != null)
            {
                List<RecognitionResultResponseFieldParam> parsedFields = payorField.Payor_Parsed.ToList();

                output.Payor = new PayorInfo();
                // The chained assignment attaches the new address to the payor and keeps a local
                // alias for filling in the parts below.
                PayorAddressInfo payorAddress = output.Payor.Address = new PayorAddressInfo();

                // Sub-field names match exactly, and the first match wins; the "Town" sub-field
                // feeds City.
                RecognitionResultResponseFieldParam poBox = parsedFields.Find(f => f.Name == "PO Box");
                RecognitionResultResponseFieldParam street = parsedFields.Find(f => f.Name == "Street");
                RecognitionResultResponseFieldParam city = parsedFields.Find(f => f.Name == "Town");
                RecognitionResultResponseFieldParam state = parsedFields.Find(f => f.Name == "State");
                RecognitionResultResponseFieldParam zip = parsedFields.Find(f => f.Name == "Zip Code");

                if (poBox != null)
                {
                    payorAddress.PoBox = new POBoxInfo();
                    // A part whose confidence is zero or below still gets an object, but its value
                    // becomes an empty string. Its confidence and acceptance are still copied, so
                    // a consumer can tell the part was reported but not read.
                    payorAddress.PoBox.Value = poBox.Confidence > 0 ? poBox.Value : string.Empty;
                    payorAddress.PoBox.Confidence = poBox.Confidence;
                    payorAddress.PoBox.Accepted = bool.Parse(poBox.Accepted);
                }

                if (street != null)
                {
                    payorAddress.Street = new StreetInfo();
                    payorAddress.Street.Value = street.Confidence > 0 ? street.Value : string.Empty;
                    payorAddress.Street.Confidence = street.Confidence;
                    payorAddress.Street.Accepted = bool.Parse(street.Accepted);
                }

                if (city != null)
                {
                    payorAddress.City = new CityInfo();
                    payorAddress.City.Value = city.Confidence > 0 ? city.Value : string.Empty;
                    payorAddress.City.Confidence = city.Confidence;
                    payorAddress.City.Accepted = bool.Parse(city.Accepted);
                }
                if (state != null)
                {
                    payorAddress.State = new StateInfo();
                    payorAddress.State.Value = state.Confidence > 0 ? state.Value : string.Empty;
                    payorAddress.State.Confidence = state.Confidence;
                    payorAddress.State.Accepted = bool.Parse(state.Accepted);
                }

                if (zip != null)
                {
                    payorAddress.Zip = new ZipInfo();
                    payorAddress.Zip.Value = zip.Confidence > 0 ? zip.Value : string.Empty;
                    payorAddress.Zip.Confidence = zip.Confidence;
                    payorAddress.Zip.Accepted = bool.Parse(zip.Accepted);
                }

                // Every sub-field whose name starts with "Name" and whose confidence is positive
                // is kept, in input order. For example, Name1 at 80, Name2 at 0 and Name3 at 55
                // give two entries. Unlike address parts, zero-confidence names are dropped rather
                // than blanked, and a sub-field with a null Name throws here.
                List<RecognitionResultResponseFieldParam> names = parsedFields.FindAll(f => f.Name.StartsWith("Name") && f.Confidence > 0);

                // The array is sized to exactly the kept names, so it is empty, not null, when
                // none qualify.
                output.Payor.Names = new PayorNameInfo[names.Count];
                for (int i = 0; i < names.Count; i++)
                {
                    output.Payor.Names[i] = new PayorNameInfo();
                    output.Payor.Names[i].Value = names[i].Value;
                    output.Payor.Names[i].Confidence = names[i].Confidence;
                    output.Payor.Names[i].Accepted = bool.Parse(names[i].Accepted);
                }
            }

            // All three Enabled flags are parsed before any of them is checked. A malformed group
            // flag therefore throws even when overall analysis is off.
            bool imageAnalysisEnabled = bool.Parse(orboOutput.Response.ImageAnalysis.Enabled);

            bool qualityAnalysisEnabled = bool.Parse(orboOutput.Response.ImageAnalysis.QualityTests.Enabled);
            bool usabilityAnalysisEnabled = bool.Parse(orboOutput.Response.ImageAnalysis.UsabilityTests.Enabled);

            // ImageAnalysis and both test groups are always created, so callers never see null
            // here. When analysis is disabled, they simply keep their defaults.
            output.ImageAnalysis = new ImageAnalysisInfo();

            QualityTestInfo qualityOutput = output.ImageAnalysis.Quality = new QualityTestInfo();
            UsabilityTestInfo usabilityOutput = output.ImageAnalysis.Usability = new UsabilityTestInfo();


            // Group switches matter only under an enabled overall switch; a group marked enabled
            // under a disabled overall switch stays at its defaults.
            if (imageAnalysisEnabled)
            {
                output.ImageAnalysis.Enabled = true;

                if (qualityAnalysisEnabled)
                {
                    qualityOutput.Enabled = true;

                    // A null Test collection makes ToList throw when quality tests are enabled.
                    List<RecognitionResultResponseImageAnalysisQualityTestsTest> qualityTests = orboOutput.Response.ImageAnalysis.QualityTests.Test.ToList();

                    RecognitionResultResponseImageAnalysisQualityTestsTest test = qualityTests.Find(t => t.Name == "FrontTooDark");
                    // A flag is true when its test is present and its value is anything other than
                    // exactly "Passed": "Failed" and lower-case "passed" both give true. A test
                    // missing from the list gives false, so it reads the same as a pass.
                    qualityOutput.FrontTooDark = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "FrontTooLight");
                    qualityOutput.FrontTooLight = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "PiggyBack");
                    qualityOutput.PiggyBack = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "MinSize");
                    qualityOutput.MinSize = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "MaxSize");
                    qualityOutput.MaxSize = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "FrontExcessiveSkew");
                    qualityOutput.FrontExcessiveSkew = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "FrontStreak");
                    qualityOutput.FrontStreak = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "UpsideDown");
                    qualityOutput.UpsideDown = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "DogsEar");
                    qualityOutput.DogsEar = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "TornEdges");
                    qualityOutput.TornEdges = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "FramingError");
                    qualityOutput.FramingError = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "FrontExcessiveSpot");
                    qualityOutput.FrontExcessiveSpot = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "FrontBelowMinimumSize");
                    qualityOutput.FrontBelowMinimumSize = test != null && test.Value != "Passed";

                    test = qualityTests.Find(t => t.Name == "FrontAboveMaximumSize");
                    qualityOutput.FrontAboveMaximumSize = test != null && test.Value != "Passed";
                }

                // Usability tests follow the same rule as the quality tests, using their own test
                // list.
                if (usabilityAnalysisEnabled)
                {
                    usabilityOutput.Enabled = true;

                    // A null Test collection makes ToList throw when usability tests are enabled.
                    List<RecognitionResultResponseImageAnalysisUsabilityTestsTest> usabilityTests = orboOutput.Response.ImageAnalysis.UsabilityTests.Test.ToList();

                    RecognitionResultResponseImageAnalysisUsabilityTestsTest test = usabilityTests.Find(t => t.Name == "IntegrityTest");
                    usabilityOutput.IntegrityTest = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "MICRLine");
                    // The MICRLine flag comes from this usability test only and is independent of
                    // whether the codeline field above was found.
                    usabilityOutput.MICRLine = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "Payee");
                    usabilityOutput.Payee = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "PayorNameAndAddress");
                    usabilityOutput.PayorNameAndAddress = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "Signature");
                    usabilityOutput.Signature = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "Date");
                    usabilityOutput.Date = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "Endorsement");
                    usabilityOutput.Endorsement = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "CourtesyAmount");
                    usabilityOutput.CourtesyAmount = test != null && test.Value != "Passed";

                    test = usabilityTests.Find(t => t.Name == "LegalAmount");
                    usabilityOutput.LegalAmount = test != null && test.Value != "Passed";
                }
            }

            // Sections whose source fields were absent remain null in the returned result, while
            // ImageAnalysis is always set.
            return output;
        }
    }
}
