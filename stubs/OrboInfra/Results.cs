// Stand-in for the recognition engine's client library (OrboInfra.Results): the IQA profile that
// VelsaZa hands the engine, what the engine reports about itself, and the results of one
// finished item as Orbocar.orbocar_receive gives them back.
using OrboInfra.Structs;
using OrboInfra.Types;

namespace OrboInfra.Results
{
    /// <summary>An IQA profile: the fields to read and test and how. The constructor allocates
    /// every field and detector.</summary>
    public class AiqaDocConfig
    {
        public const int MAX_FIELDS = 10;

        public e_IQAField iqa_field_mask;
        public e_IQAField iqa_reco_disabled_mask;
        public e_IQAMode iqa_mode;
        public int flags;
        public s_aiqa_field_cnfg[] fields_buf = new s_aiqa_field_cnfg[MAX_FIELDS];

        public AiqaDocConfig()
        {
            for (int i = 0; i < fields_buf.Length; i++)
                fields_buf[i] = new s_aiqa_field_cnfg();
        }

        /// <summary>A deep copy: changing it leaves this profile as it was.</summary>
        public AiqaDocConfig Non_Reference_Copy()
        {
            AiqaDocConfig copy = (AiqaDocConfig)MemberwiseClone();
            copy.fields_buf = new s_aiqa_field_cnfg[fields_buf.Length];
            for (int i = 0; i < fields_buf.Length; i++)
                copy.fields_buf[i] = fields_buf[i].Copy();
            return copy;
        }
    }

    /// <summary>The engine's kind, filled by orbocar_get_info2.</summary>
    public class s_engine_info
    {
        public int engine_type;
        public int iqa_enabled;
        public int product_type;
    }

    /// <summary>The licence's volumes and options (bit 128: payor reading), filled by
    /// orbocar_get_info2.</summary>
    public class s_license_info
    {
        public int ryv_k_items;
        public int pyv_k_items;
        public uint flags;
    }

    /// <summary>One field read on a finished item. Every entry of an item also carries the
    /// item's own data (docname, doctype, reserved, ptime, flags); an item with no field read
    /// has one entry with field_type 0.</summary>
    public class s_advres
    {
        /// <summary>The docId the item was sent with.</summary>
        public string docname;
        /// <summary>2 Personal, 3 Business, 4 Cashin, 5 Cashout, 6 Deposit, 12 Money Order, ...</summary>
        public int doctype;
        /// <summary>Engine text; "Ppr NAME " in it names the paper.</summary>
        public string reserved = "";
        /// <summary>Processing time in milliseconds.</summary>
        public int ptime;
        /// <summary>Bit 256: the image was rotated.</summary>
        public uint flags;

        public e_IQAField field_type;
        public string value = "";
        /// <summary>Confidence, 0 to 100.</summary>
        public int score;
        public bool accepted;
        /// <summary>The parsed parts of the value (for the payor: Name1, Name2, PO Box, Street,
        /// Town, State, Zip Code); empty when the field has none.</summary>
        public s_fieldpart[] parts = new s_fieldpart[0];
    }

    /// <summary>One parsed part of a field's value.</summary>
    public class s_fieldpart
    {
        public string name = "";
        public string value = "";
        public int score;
        public bool accepted;
    }

    /// <summary>The IQA results of one finished item: one entry per field the profile tested,
    /// in profile order (QUALITY for the document's quality detectors).</summary>
    public class s_aiqares_doc
    {
        public s_aiqares_field[] fields_buf = new s_aiqares_field[0];
        public s_aiqares_document aiqadoc = new s_aiqares_document();
    }

    /// <summary>Status bits of a field or detector: 1 not inspected, 4 passed, 8 suspect,
    /// 16 unknown, 32 internal error, 2048 (field) failed.</summary>
    public class s_aiqares_field
    {
        public e_IQAField field_type;
        public uint flags;
        public int num_active_detectors;
        public s_aiqares_detector[] detectors_buf = new s_aiqares_detector[0];
    }

    public class s_aiqares_detector
    {
        /// <summary>The e_IQAType bit, 1 (missing field) or 1024 (unreadable).</summary>
        public int detector_type;
        public uint status;
    }

    /// <summary>Document bits 0x10000 and 0x20000: the document passed usability.</summary>
    public class s_aiqares_document
    {
        public int flags;
    }

    public class s_micrmap
    {
    }

    /// <summary>Where one MICR part stands in a parsed line, and its confidence.</summary>
    public class s_micrfield
    {
        public int begin;
        public int length;
        public int score;
    }
}
