// Stand-in for the recognition engine behind OrboInfra.Orbocar (stubs/OrboInfra, used by
// VelsaZa): a plain stand-in of a whole engine, not the real one. It reads no characters. It
// measures the front image with System.Drawing (size, brightness, ink in each field's area), takes
// the MICR and the reference amount it was given as the values read, and judges the measures
// against the AiqaDocConfig it was handed for the quality and usability tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using OrboInfra.Results;
using OrboInfra.Structs;
using OrboInfra.Types;

namespace OrboInfra
{
    public partial class Orbocar
    {
        const uint NOT_INSPECTED = 1;
        const uint PASSED = 4;
        const uint SUSPECT = 8;
        const uint FAILED = 2048;
        const int DOC_PASSED = 0x10000;
        const int ROTATED = 256;
        /// <summary>Detector types of a field: its area is empty, or its value cannot be read.</summary>
        const int MISSING_FIELD = 1;
        const int UNREADABLE = 1024;

        /// <summary>Where each field stands on the front of a check, as fractions of its width and
        /// height. The endorsement is on the rear, which the engine is not sent.</summary>
        static readonly Dictionary<e_IQAField, RectangleF> FieldAreas = new Dictionary<e_IQAField, RectangleF>
        {
            { e_IQAField.QUALITY, RectangleF.FromLTRB(0f, 0f, 1f, 1f) },
            { e_IQAField.RAW_CAR, RectangleF.FromLTRB(0.70f, 0.30f, 0.98f, 0.50f) },
            { e_IQAField.IQA_FIELD_AMOUNT, RectangleF.FromLTRB(0.70f, 0.30f, 0.98f, 0.50f) },
            { e_IQAField.RAW_LAR, RectangleF.FromLTRB(0.02f, 0.45f, 0.70f, 0.60f) },
            { e_IQAField.RAW_MICR, RectangleF.FromLTRB(0f, 0.82f, 1f, 1f) },
            { e_IQAField.RAW_PAYER, RectangleF.FromLTRB(0.02f, 0.02f, 0.50f, 0.25f) },
            { e_IQAField.RAW_PAYEE, RectangleF.FromLTRB(0.02f, 0.30f, 0.70f, 0.45f) },
            { e_IQAField.RAW_SIGNATURE, RectangleF.FromLTRB(0.55f, 0.60f, 0.98f, 0.80f) },
            { e_IQAField.GRAB_DATE, RectangleF.FromLTRB(0.60f, 0.12f, 0.98f, 0.28f) },
        };

        /// <summary>The measures of one front image: its size in inches (at the resolution it
        /// carries), its length in bytes and its luminance (0 black, 1 white) on a grid of samples.</summary>
        class Measures
        {
            public double widthInches;
            public double heightInches;
            public int length;
            public bool rotated;
            float[,] luminance;

            /// <summary>null when the bytes are no image that System.Drawing decodes.</summary>
            public static Measures Of(byte[] image, int length)
            {
                try
                {
                    using (Bitmap bitmap = new Bitmap(new MemoryStream(image, 0, length)))
                    {
                        Measures m = new Measures();
                        m.length = length;
                        m.widthInches = bitmap.Width / (double)(bitmap.HorizontalResolution > 0 ? bitmap.HorizontalResolution : 96);
                        m.heightInches = bitmap.Height / (double)(bitmap.VerticalResolution > 0 ? bitmap.VerticalResolution : 96);
                        m.rotated = bitmap.Height > bitmap.Width;
                        int columns = Math.Min(bitmap.Width, 300);
                        int rows = Math.Min(bitmap.Height, 150);
                        m.luminance = new float[columns, rows];
                        for (int x = 0; x < columns; x++)
                            for (int y = 0; y < rows; y++)
                            {
                                Color c = bitmap.GetPixel(x * bitmap.Width / columns, y * bitmap.Height / rows);
                                m.luminance[x, y] = (0.299f * c.R + 0.587f * c.G + 0.114f * c.B) / 255f;
                            }
                        return m;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }

            /// <summary>Mean brightness of an area, in percent.</summary>
            public double Brightness(RectangleF area)
            {
                return Average(area, l => l);
            }

            /// <summary>Share of an area covered by ink (darker than half), in percent.</summary>
            public double Ink(RectangleF area)
            {
                return Average(area, l => l < 0.5f ? 1f : 0f);
            }

            /// <summary>How sure the engine is that an area holds a readable field, 0 to 100: no
            /// ink, or an area all dark, gives 0; from 10 % to 90 % ink it is 100.</summary>
            public int Confidence(RectangleF area)
            {
                double ink = Ink(area);
                return (int)Math.Round(Math.Max(0, Math.Min(100, Math.Min(ink, 100 - ink) * 10)));
            }

            double Average(RectangleF area, Func<float, float> measure)
            {
                int columns = luminance.GetLength(0), rows = luminance.GetLength(1);
                int x0 = (int)(area.Left * columns), x1 = Math.Max(x0 + 1, (int)(area.Right * columns));
                int y0 = (int)(area.Top * rows), y1 = Math.Max(y0 + 1, (int)(area.Bottom * rows));
                double sum = 0;
                int count = 0;
                for (int x = x0; x < Math.Min(x1, columns); x++)
                    for (int y = y0; y < Math.Min(y1, rows); y++, count++)
                        sum += measure(luminance[x, y]);
                return count == 0 ? 0 : 100 * sum / count;
            }
        }

        /// <summary>Recognises one item. The fields read are those of the profile's field mask
        /// not disabled: the MICR (the line it was given, "RT.TC.AUX.AN" up to a "..CarIcrSetId"
        /// suffix; all zeros is none) and the courtesy amount (the reference, in cents). The payor
        /// is not read: this engine's licence has no payor option. A value is accepted when its
        /// confidence reaches the APEX threshold of the MICR, or of the document type for the amount.</summary>
        Item Recognize(string docId, Measures m, string micr, string reference, AiqaDocConfig cfg, Stopwatch watch)
        {
            string micrLine = micr ?? "";
            if (micrLine.IndexOf("..") >= 0)
                micrLine = micrLine.Substring(0, micrLine.IndexOf(".."));
            if (micrLine.Trim('0', '.').Length == 0)
                micrLine = "";
            long cents;
            bool hasAmount = long.TryParse(reference, NumberStyles.None, CultureInfo.InvariantCulture, out cents);
            string amount = hasAmount ? (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture) : "";
            int micrConfidence = micrLine.Length > 0 ? m.Confidence(FieldAreas[e_IQAField.RAW_MICR]) : 0;
            int amountConfidence = hasAmount ? m.Confidence(FieldAreas[e_IQAField.RAW_CAR]) : 0;
            // Business checks are about 8.5 inches wide, personal ones about 6.
            int doctype = m.widthInches >= 7.5 ? 3 : 2;

            List<s_advres> read = new List<s_advres>();
            e_IQAField toRead = cfg.iqa_field_mask & ~cfg.iqa_reco_disabled_mask;
            if ((toRead & e_IQAField.RAW_MICR) != 0)
                read.Add(Field(e_IQAField.RAW_MICR, micrLine, micrConfidence, apexThresh[6]));
            if ((toRead & e_IQAField.RAW_CAR) != 0)
                read.Add(Field(e_IQAField.RAW_CAR, amount, amountConfidence, apexThresh[doctype == 3 ? 1 : 0]));
            if (read.Count == 0)
                read.Add(new s_advres());

            s_aiqares_doc aiqares = new s_aiqares_doc();
            bool suspect = false;
            if (cfg.iqa_mode != 0)
            {
                List<s_aiqares_field> tested = new List<s_aiqares_field>();
                foreach (s_aiqa_field_cnfg field in cfg.fields_buf)
                {
                    if (field.field_type == 0)
                        continue;
                    RectangleF area;
                    bool onFront = FieldAreas.TryGetValue(field.field_type, out area);
                    int readConfidence = field.field_type == e_IQAField.RAW_MICR ? micrConfidence
                        : field.field_type == e_IQAField.RAW_CAR ? amountConfidence : onFront ? m.Confidence(area) : 0;
                    s_aiqares_field result = new s_aiqares_field();
                    result.field_type = field.field_type;
                    result.num_active_detectors = Math.Min(field.num_active_detectors, field.detectors_buf.Length);
                    result.detectors_buf = new s_aiqares_detector[result.num_active_detectors];
                    result.flags = NOT_INSPECTED;
                    for (int i = 0; i < result.num_active_detectors; i++)
                    {
                        result.detectors_buf[i] = new s_aiqares_detector();
                        result.detectors_buf[i].detector_type = field.detectors_buf[i].detector_type;
                        result.detectors_buf[i].status = onFront ? Judge(field.detectors_buf[i], m, area, readConfidence, cents / 100m) : NOT_INSPECTED;
                        if (result.detectors_buf[i].status == SUSPECT)
                            result.flags = FAILED;
                        else if (result.detectors_buf[i].status == PASSED && result.flags != FAILED)
                            result.flags = PASSED;
                    }
                    suspect |= result.flags == FAILED;
                    tested.Add(result);
                }
                aiqares.fields_buf = tested.ToArray();
                aiqares.aiqadoc.flags = suspect ? 0 : DOC_PASSED;
            }

            foreach (s_advres field in read)
            {
                field.docname = docId;
                field.doctype = doctype;
                field.reserved = string.Format(CultureInfo.InvariantCulture, "Ppr {0:0.0}x{1:0.0} ", m.widthInches, m.heightInches);
                field.ptime = (int)watch.ElapsedMilliseconds;
                field.flags = m.rotated ? (uint)ROTATED : 0;
            }
            Item item = new Item();
            item.rc = OK;
            item.bufres = read.ToArray();
            item.aiqares = aiqares;
            return item;
        }

        static s_advres Field(e_IQAField type, string value, int score, uint threshold)
        {
            s_advres field = new s_advres();
            field.field_type = type;
            field.value = value;
            field.score = score;
            field.accepted = value.Length > 0 && score >= threshold;
            return field;
        }

        /// <summary>One detector's verdict on an area. A detector that is off (mode 0), or that
        /// has a minimum amount (dollars) the item's amount stays under, does not inspect. The
        /// missing-field and unreadability detectors compare the area's and the value's
        /// confidence with iqa_threshold; brightness (percent) and size (tenths of an inch) with
        /// metric thresholds 1 and 2, the compressed size (bytes) with metric_threshold1; a limit
        /// of 0 is none. Detectors this engine has no measure for do not inspect.</summary>
        static uint Judge(s_aiqa_detector_cnfg detector, Measures m, RectangleF area, int readConfidence, decimal amount)
        {
            s_aiqa_filter filter = detector.filter;
            if (detector.proc_mode == 0 || ((filter.filter_mask & e_IQAFilter.USE_MIN_AMT) != 0 && amount < filter.min_amount_threshold))
                return NOT_INSPECTED;
            int limit1 = filter.metric_thresholds[0], limit2 = filter.metric_thresholds[1];
            bool suspect;
            switch (detector.detector_type)
            {
                case MISSING_FIELD: suspect = m.Confidence(area) < filter.iqa_threshold; break;
                case UNREADABLE: suspect = readConfidence < filter.iqa_threshold; break;
                case e_IQAType.TOO_DARK: suspect = m.Brightness(area) < limit1; break;
                case e_IQAType.TOO_BRIGHT: suspect = limit1 > 0 && m.Brightness(area) > limit1; break;
                case e_IQAType.MIN_SIZE: suspect = m.widthInches * 10 < limit1 || m.heightInches * 10 < limit2; break;
                case e_IQAType.MAX_SIZE: suspect = (limit1 > 0 && m.widthInches * 10 > limit1) || (limit2 > 0 && m.heightInches * 10 > limit2); break;
                case e_IQAType.MIN_COMPRESSED_SIZE: suspect = m.length < filter.metric_threshold1; break;
                case e_IQAType.MAX_COMPRESSED_SIZE: suspect = filter.metric_threshold1 > 0 && m.length > filter.metric_threshold1; break;
                default: return NOT_INSPECTED;
            }
            return suspect ? SUSPECT : PASSED;
        }
    }
}
