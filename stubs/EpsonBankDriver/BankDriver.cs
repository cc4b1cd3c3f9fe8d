// Stand-in for the check scanner maker's managed driver (namespace com.epson.bank.driver), which
// can't be had here. It holds only the members the Epson controller calls, written from those calls.
// The device is present when the EPSON_FEEDER environment variable names an existing folder (its
// feeder); unset, it is absent. Each document in the feeder is the set of files sharing a name stem,
// fed in name order and deleted once fed: <stem>.micr (one line, the MICR line in the symbols
// : < ; =, handed on in this device's symbols t o a -) and <stem>.front.bmp / <stem>.back.bmp
// (images, whose bytes are handed on as they are). A document without .micr has no readable MICR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace com.epson.bank.driver
{
    public enum ErrorCode { SUCCESS, EXC_Processing, NoDevice, NoPaper, MicrNotRead, NoImage }

    public enum MainStatus { Mf_Scan_Finished }

    public enum Storage { Flash }

    public enum OpenType { USB }

    public enum Format { BMP, JPEG }

    public enum FunctionType
    {
        GetBase, SetBase, GetScanFront, SetScanFront, GetScanBack, SetScanBack,
        GetMicr, SetMicr, GetMICRPrint, SetMICRPrint, GetProcess, SetProcess
    }

    public enum ColorDepth { Gray8 }

    public enum Color { Red }

    public enum ExOption { Unuseed }

    public enum MfScanDpi { Dpi200x200 }

    public enum EndorsementLine { Line00 }

    public enum MfMicrType { MicrOnly }

    public enum MfEjectType { EJECT_TYPE_FRONT }

    public enum ScanSide { Front, Back }

    public delegate void StatusCallback(int transactionNumber, MainStatus mainStatus, ErrorCode subStatus, string portName);

    public class ASB
    {
    }

    public class MFBase
    {
    }

    public class MFProcess
    {
    }

    public class MFScan
    {
        public MfScanDpi Resolution { get; set; }
        public Stream Data { get; internal set; }
    }

    public class MFMicr
    {
        public MfMicrType MicrOcrSelect { get; set; }
        public bool Parsing { get; set; }
        public string MicrStr { get; internal set; }
    }

    public class EndorsementStrings
    {
        private readonly Dictionary<EndorsementLine, string> _lines = new Dictionary<EndorsementLine, string>();

        public string this[EndorsementLine line]
        {
            get { return _lines.TryGetValue(line, out string text) ? text : string.Empty; }
            set { _lines[line] = value; }
        }
    }

    public class MFPrint
    {
        public EndorsementStrings String { get; } = new EndorsementStrings();
    }

    public class MFDevice
    {
        private ColorDepth _colorDepth;
        private double _gamma;
        private Color _color;
        private ExOption _exOption;
        private ScanSide _face;
        private int _transaction;
        private string _micr;
        private byte[] _front;
        private byte[] _back;
        private volatile bool _cancelRequested;
        private bool _closed;

        public MFDevice(OpenType openType, string model)
        {
            LastError = FeederFolder() == null ? ErrorCode.NoDevice : ErrorCode.SUCCESS;
        }

        public event StatusCallback SCNMICRStatusCallback;

        public ErrorCode LastError { get; private set; }

        public static ErrorCode ESCNEnable(Storage storage)
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNSetImageFormat(Format format)
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNMICRSetStatusBack()
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNMICRFunctionPostPrint(object settings, FunctionType functionType)
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNMICRFunctionContinuously(object settings, FunctionType functionType)
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNSetImageQuality(ColorDepth colorDepth, double gamma, Color color, ExOption exOption)
        {
            _colorDepth = colorDepth;
            _gamma = gamma;
            _color = color;
            _exOption = exOption;
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNGetImageQuality(out ColorDepth colorDepth, out double gamma, out Color color, out ExOption exOption)
        {
            colorDepth = _colorDepth;
            gamma = _gamma;
            color = _color;
            exOption = _exOption;
            return ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Scans one document from the feeder and reports it through SCNMICRStatusCallback.
        /// </summary>
        public ErrorCode SCNMICRFunctionPostPrint()
        {
            _cancelRequested = false;
            return Feed() ? ErrorCode.SUCCESS : ErrorCode.NoPaper;
        }

        /// <summary>
        /// Scans every document in the feeder, one callback each, until it is empty or cancelled.
        /// </summary>
        public ErrorCode SCNMICRFunctionContinuously()
        {
            _cancelRequested = false;
            while (!_cancelRequested && Feed())
            {
            }
            return ErrorCode.SUCCESS;
        }

        public ErrorCode GetMicrText(int transactionNumber, MFMicr micr)
        {
            bool read = transactionNumber == _transaction && _micr != null;
            micr.MicrStr = (read ? _micr : string.Empty) + "\0";
            return read ? ErrorCode.SUCCESS : ErrorCode.MicrNotRead;
        }

        public ErrorCode SCNSelectScanFace(ScanSide side)
        {
            _face = side;
            return ErrorCode.SUCCESS;
        }

        public ErrorCode GetScanImage(int transactionNumber, MFScan scan)
        {
            byte[] image = transactionNumber == _transaction ? (_face == ScanSide.Front ? _front : _back) : null;
            scan.Data = new MemoryStream(image ?? new byte[0]);
            return image == null ? ErrorCode.NoImage : ErrorCode.SUCCESS;
        }

        public ErrorCode SCNMICRCancelFunction(MfEjectType ejectType)
        {
            _cancelRequested = true;
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNMICRCancelStatusBack()
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode CloseMonPrinter()
        {
            _closed = true;
            return ErrorCode.SUCCESS;
        }

        public ErrorCode GetRealStatus(out ASB asb)
        {
            asb = new ASB();
            return _closed || FeederFolder() == null ? ErrorCode.NoDevice : ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Takes the first document (by name stem) out of the feeder, deletes its files and raises
        /// SCNMICRStatusCallback for it. False when the feeder is empty or gone.
        /// </summary>
        private bool Feed()
        {
            string folder = FeederFolder();
            var files = folder == null ? new string[0] : Directory.GetFiles(folder);
            string stem = files.Select(Stem).Where(name => name != null).OrderBy(name => name, StringComparer.Ordinal).FirstOrDefault();
            if (stem == null)
                return false;

            var document = files.Where(file => Stem(file) == stem).ToList();
            string micrFile = document.FirstOrDefault(file => file.EndsWith(".micr"));
            _micr = micrFile == null ? null : File.ReadAllText(micrFile).Split('\n')[0].TrimEnd('\r')
                .Replace(':', 't').Replace('<', 'o').Replace(';', 'a').Replace('=', '-');
            _front = Face(document, ".front.bmp");
            _back = Face(document, ".back.bmp");
            document.ForEach(File.Delete);

            _transaction++;
            SCNMICRStatusCallback?.Invoke(_transaction, MainStatus.Mf_Scan_Finished, ErrorCode.SUCCESS, "USB");
            return true;
        }

        /// <summary>
        /// The document's name stem of a feeder file, or null for a file that is no part of one.
        /// </summary>
        private static string Stem(string file)
        {
            string name = Path.GetFileName(file);
            if (name.EndsWith(".micr"))
                return name.Substring(0, name.Length - ".micr".Length);
            int face = Math.Max(name.LastIndexOf(".front."), name.LastIndexOf(".back."));
            return face > 0 ? name.Substring(0, face) : null;
        }

        private static byte[] Face(List<string> document, string face)
        {
            string file = document.FirstOrDefault(name => name.EndsWith(face));
            return file == null ? null : File.ReadAllBytes(file);
        }

        /// <summary>
        /// The folder named by EPSON_FEEDER, or null when it is unset or missing.
        /// </summary>
        private static string FeederFolder()
        {
            string folder = Environment.GetEnvironmentVariable("EPSON_FEEDER");
            return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? null : folder;
        }
    }
}
