// Stand-in for the recognition engine's client (OrboInfra.Orbocar), written from its callers in
// VelsaZa: a plain stand-in of a whole engine, in-process, not the real one. It opens only
// for a server that is this machine. Items sent with orbocar_aiqa_send_with_micr are recognised
// (Recognition.cs) and wait in this client until orbocar_receive takes them; the watermark is the
// number it holds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using OrboInfra.Results;
using OrboInfra.Structs;
using OrboInfra.Types;

namespace OrboInfra
{
    public partial class Orbocar
    {
        const int OK = 0;
        const int E_NOT_THIS_MACHINE = 1;
        const int E_NOT_CONNECTED = 2;
        const int E_NO_ITEM = 3;
        const int E_BAD_IMAGE = 4;
        const int E_BAD_REQUEST = 5;
        const int E_NO_REFERENCES = 6;
        const int HIGH_WATERMARK = 100;

        static int lastFd;

        int fd;
        DateTime openedAt;
        int itemsDone;
        readonly Queue<Item> finished = new Queue<Item>();
        AiqaDocConfig configuration = new AiqaDocConfig();
        RunMode runMode;
        string sessionParams = "";
        uint[] apexThresh = new uint[14];
        readonly List<string> references = new List<string>();

        /// <summary>A finished item as orbocar_receive hands it back.</summary>
        class Item
        {
            public int rc;
            public s_advres[] bufres;
            public s_aiqares_doc aiqares;
        }

        public int GetFd()
        {
            return fd;
        }

        /// <summary>Signs in to the engine on server; 0 when it is this machine.</summary>
        public int orbocar_open(string server, string port, string user, string password, string version)
        {
            if (!IsThisMachine(server))
                return E_NOT_THIS_MACHINE;
            lock (finished)
            {
                fd = System.Threading.Interlocked.Increment(ref lastFd);
                openedAt = DateTime.Now;
                itemsDone = 0;
                finished.Clear();
            }
            return OK;
        }

        static bool IsThisMachine(string server)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(server))
                return false;
            if (IPAddress.TryParse(server, out address))
                return IPAddress.IsLoopback(address);
            return server.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || server.Equals(Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Closes the connection; the items it still holds are dropped.</summary>
        public int orbocar_close(int fd)
        {
            lock (finished)
            {
                if (fd == 0 || fd != this.fd)
                    return E_NOT_CONNECTED;
                this.fd = 0;
                finished.Clear();
            }
            return OK;
        }

        /// <summary>Documents per minute since the open, and the high and low watermarks.</summary>
        public int orbocar_get_dpm(int fd, out int dpm, ref int hwm, ref int lwm)
        {
            dpm = 0;
            if (fd == 0 || fd != this.fd)
                return E_NOT_CONNECTED;
            double minutes = (DateTime.Now - openedAt).TotalMinutes;
            dpm = minutes > 0 ? (int)(itemsDone / minutes) : 0;
            hwm = HIGH_WATERMARK;
            lwm = 0;
            return OK;
        }

        /// <summary>The number of items sent and not yet received.</summary>
        public int orbocar_get_watermark(int fd, out int wm)
        {
            lock (finished)
            {
                wm = finished.Count;
                if (fd == 0 || fd != this.fd)
                    return E_NOT_CONNECTED;
            }
            return OK;
        }

        /// <summary>Builds cfg: a field for each bit of fieldMask (those of disabledMask not to
        /// be read). The document's quality is tested by the detectors in the detector bits, every
        /// other field by the missing-field and unreadability detectors; each with filter, in mode.</summary>
        public int SetAiqadocByParameters(AiqaDocConfig cfg, s_aiqa_filter filter, e_IQAMode mode, e_IQADetectionMode detection, e_IQAPerformanceMode performance, e_IQAField fieldMask, e_IQAField disabledMask, uint detector)
        {
            if (cfg == null || filter == null)
                return E_BAD_REQUEST;
            List<s_aiqa_field_cnfg> fields = new List<s_aiqa_field_cnfg>();
            for (int bit = 1; bit <= (int)e_IQAField.GRAB_ENDORSEMENT; bit <<= 1)
            {
                if (((int)fieldMask & bit) == 0)
                    continue;
                s_aiqa_field_cnfg field = new s_aiqa_field_cnfg();
                field.field_type = (e_IQAField)bit;
                field.perf_mode = performance;
                uint detectors = bit == (int)e_IQAField.QUALITY ? detector : MISSING_FIELD | UNREADABLE;
                for (uint type = 1; type != 0 && field.num_active_detectors < field.detectors_buf.Length; type <<= 1)
                {
                    if ((detectors & type) == 0)
                        continue;
                    s_aiqa_detector_cnfg d = field.detectors_buf[field.num_active_detectors++];
                    d.detector_type = (int)type;
                    d.proc_mode = mode;
                    d.filter = filter.Copy();
                }
                fields.Add(field);
            }
            if (fields.Count > cfg.fields_buf.Length)
                return E_BAD_REQUEST;
            cfg.iqa_mode = mode;
            cfg.iqa_field_mask = fieldMask;
            cfg.iqa_reco_disabled_mask = disabledMask;
            for (int i = 0; i < cfg.fields_buf.Length; i++)
                cfg.fields_buf[i] = i < fields.Count ? fields[i] : new s_aiqa_field_cnfg();
            return OK;
        }

        /// <summary>Makes cfg the engine's configuration.</summary>
        public int SetAiqadocConfiguration(AiqaDocConfig cfg, int apply)
        {
            configuration = cfg.Non_Reference_Copy();
            return OK;
        }

        /// <summary>Fills cfg with the engine's configuration.</summary>
        public int GetAiqadocConfiguration(AiqaDocConfig cfg)
        {
            AiqaDocConfig copy = configuration.Non_Reference_Copy();
            cfg.iqa_field_mask = copy.iqa_field_mask;
            cfg.iqa_reco_disabled_mask = copy.iqa_reco_disabled_mask;
            cfg.iqa_mode = copy.iqa_mode;
            cfg.flags = copy.flags;
            cfg.fields_buf = copy.fields_buf;
            return OK;
        }

        public int SetRunMode(RunMode mode)
        {
            runMode = mode;
            return OK;
        }

        /// <summary>The engine's kind (IQA on, product type 2: it takes APEX thresholds) and its
        /// licence, which carries no option.</summary>
        public int orbocar_get_info2(int fd, s_engine_info engineInfo, s_license_info licenseInfo)
        {
            if (fd == 0 || fd != this.fd)
                return E_NOT_CONNECTED;
            engineInfo.engine_type = 1;
            engineInfo.iqa_enabled = 1;
            engineInfo.product_type = 2;
            licenseInfo.ryv_k_items = 0;
            licenseInfo.pyv_k_items = 0;
            licenseInfo.flags = 0;
            return OK;
        }

        public int orbocar_get_apex_configuration(int fd, s_ApexCfg cfg)
        {
            if (fd == 0 || fd != this.fd)
                return E_NOT_CONNECTED;
            Array.Copy(apexThresh, cfg.thresh, Math.Min(apexThresh.Length, cfg.thresh.Length));
            return OK;
        }

        public int orbocar_set_apex_configuration(int fd, s_ApexCfg cfg)
        {
            if (fd == 0 || fd != this.fd)
                return E_NOT_CONNECTED;
            apexThresh = (uint[])cfg.thresh.Clone();
            return OK;
        }

        /// <summary>Session values (a Globals element with BranchName and TellerName).</summary>
        public int orbocar_set_session_global_params(int fd, string xml)
        {
            if (fd == 0 || fd != this.fd)
                return E_NOT_CONNECTED;
            sessionParams = xml;
            return OK;
        }

        /// <summary>Recognises one item (Recognize): its front image, the MICR it was read with
        /// ("RT.TC.AUX.AN", with "..CarIcrSetId" after it when one is set), the reference (the
        /// amount in cents) and the profile cfg. The item then waits for orbocar_receive; an image
        /// that does not decode is refused.</summary>
        public int orbocar_aiqa_send_with_micr(int fd, string docId, byte[] image, int imageLength, string micr, string scannerType, string reference, int cage, string scannerName, string bankName, AppType appType, object reserved, int session, object sortSummary, object sortDetails, AiqaDocConfig cfg)
        {
            Stopwatch watch = Stopwatch.StartNew();
            if (fd == 0 || fd != this.fd)
                return E_NOT_CONNECTED;
            if (image == null || imageLength <= 0 || imageLength > image.Length || cfg == null)
                return E_BAD_REQUEST;
            Measures measures = Measures.Of(image, imageLength);
            if (measures == null)
                return E_BAD_IMAGE;
            Item item = Recognize(docId, measures, micr, reference, cfg, watch);
            lock (finished)
                finished.Enqueue(item);
            return OK;
        }

        /// <summary>Takes the next finished item. bufres holds the fields read (bufres[0].docname
        /// is its docId) and aiqares its IQA results; the return is the item's code (0: it was
        /// recognised). With no finished item, bufres and aiqares are null.</summary>
        public int orbocar_receive(int fd, out s_advres[] bufres, out s_aiqares_doc aiqares)
        {
            bufres = null;
            aiqares = null;
            lock (finished)
            {
                if (fd == 0 || fd != this.fd)
                    return E_NOT_CONNECTED;
                if (finished.Count == 0)
                    return E_NO_ITEM;
                Item item = finished.Dequeue();
                itemsDone++;
                bufres = item.bufres;
                aiqares = item.aiqares;
                return item.rc;
            }
        }

        /// <summary>Loads the reference entries of refFileName (separated by ';' or line ends) into
        /// the engine's reference data; a missing file or one without an entry is refused.</summary>
        public int orbocar_updateref_DB(string refFileName)
        {
            if (string.IsNullOrEmpty(refFileName) || !File.Exists(refFileName))
                return E_NO_REFERENCES;
            List<string> entries = new List<string>();
            foreach (string line in File.ReadAllLines(refFileName))
                foreach (string entry in line.Split(';'))
                    if (entry.Trim().Length > 0)
                        entries.Add(entry.Trim());
            if (entries.Count == 0)
                return E_NO_REFERENCES;
            lock (references)
                references.AddRange(entries);
            return OK;
        }

        /// <summary>The text of an engine code, cut to bufferSize - 1 characters.</summary>
        public static int orbocar_perror(int rc, out string message, int bufferSize)
        {
            switch (rc)
            {
                case OK: message = "OK"; break;
                case E_NOT_THIS_MACHINE: message = "The engine server is not on this machine"; break;
                case E_NOT_CONNECTED: message = "Not connected to the engine"; break;
                case E_NO_ITEM: message = "No finished item"; break;
                case E_BAD_IMAGE: message = "The image cannot be decoded"; break;
                case E_BAD_REQUEST: message = "The request is incomplete"; break;
                case E_NO_REFERENCES: message = "The reference file holds no entry"; break;
                default: message = "Engine error " + rc; break;
            }
            if (bufferSize > 0 && message.Length >= bufferSize)
                message = message.Substring(0, bufferSize - 1);
            return OK;
        }
    }
}
