// Stand-in for the recognition engine's client library (OrboInfra.Structs): the parts of an IQA
// profile (AiqaDocConfig) and the APEX settings, with the members VelsaZa uses. Each part
// allocates its arrays, so a new profile can be indexed down to every threshold at once.
using OrboInfra.Types;

namespace OrboInfra.Structs
{
    /// <summary>One field of a profile and the detectors run on it.</summary>
    public class s_aiqa_field_cnfg
    {
        public const int MAX_DETECTORS = 20;

        public e_IQAField field_type;
        public e_IQAPerformanceMode perf_mode;
        public uint flags;
        public int high_amount_threshold;
        public int num_active_detectors;
        public s_aiqa_detector_cnfg[] detectors_buf = new s_aiqa_detector_cnfg[MAX_DETECTORS];

        public s_aiqa_field_cnfg()
        {
            for (int i = 0; i < detectors_buf.Length; i++)
                detectors_buf[i] = new s_aiqa_detector_cnfg();
        }

        internal s_aiqa_field_cnfg Copy()
        {
            s_aiqa_field_cnfg copy = (s_aiqa_field_cnfg)MemberwiseClone();
            copy.detectors_buf = new s_aiqa_detector_cnfg[detectors_buf.Length];
            for (int i = 0; i < detectors_buf.Length; i++)
                copy.detectors_buf[i] = detectors_buf[i].Copy();
            return copy;
        }
    }

    /// <summary>One detector of a field: its type (an e_IQAType bit, 1 for a missing field,
    /// 1024 for unreadability), its mode, its filter and its two parameters.</summary>
    public class s_aiqa_detector_cnfg
    {
        public int detector_type;
        public e_IQAMode proc_mode;
        public s_aiqa_filter filter = new s_aiqa_filter();
        public short[] parameters = new short[2];

        internal s_aiqa_detector_cnfg Copy()
        {
            s_aiqa_detector_cnfg copy = (s_aiqa_detector_cnfg)MemberwiseClone();
            copy.filter = filter.Copy();
            copy.parameters = (short[])parameters.Clone();
            return copy;
        }
    }

    /// <summary>When a detector reports: its threshold, e_IQAFilter bits and metric thresholds.</summary>
    public class s_aiqa_filter
    {
        public int iqa_threshold;
        public int filter_mask;
        public int doctype_filter_mask;
        public int min_amount_threshold;
        public int metric_threshold1;
        public int metric_threshold_num;
        public short[] metric_thresholds = new short[8];

        internal s_aiqa_filter Copy()
        {
            s_aiqa_filter copy = (s_aiqa_filter)MemberwiseClone();
            copy.metric_thresholds = (short[])metric_thresholds.Clone();
            return copy;
        }
    }

    /// <summary>APEX settings: the acceptance thresholds per document kind (0 Personal,
    /// 1 Business, 2 Cashin, 3 Cashout, 4 Deposit, 5 General, 6 Micr, 7 MoneyOrders,
    /// 8 TravelersCheck, 9-13 further kinds).</summary>
    public class s_ApexCfg
    {
        public uint[] thresh = new uint[14];
    }
}
