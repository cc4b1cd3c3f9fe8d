// Stand-in for the check scanner maker's managed driver (namespace com.epson.bank.driver), which
// can't be had here. It holds only the members the Epson controller calls, written from those calls.
// The device is present when the EPSON_FEEDER environment variable names an existing folder (its
// feeder); unset, it is absent.
using System;
using System.Collections.Generic;
using System.IO;

namespace com.epson.bank.driver
{
    public enum ErrorCode { SUCCESS, EXC_Processing, NoDevice }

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
        /// Scans one document from the feeder. Not yet written.
        /// </summary>
        public ErrorCode SCNMICRFunctionPostPrint()
        {
            throw new NotImplementedException("Scanning is not yet written in this stand-in.");
        }

        /// <summary>
        /// Scans every document in the feeder. Not yet written.
        /// </summary>
        public ErrorCode SCNMICRFunctionContinuously()
        {
            throw new NotImplementedException("Scanning is not yet written in this stand-in.");
        }

        public ErrorCode GetMicrText(int transactionNumber, MFMicr micr)
        {
            throw new NotImplementedException("Scanning is not yet written in this stand-in.");
        }

        public ErrorCode SCNSelectScanFace(ScanSide side)
        {
            throw new NotImplementedException("Scanning is not yet written in this stand-in.");
        }

        public ErrorCode GetScanImage(int transactionNumber, MFScan scan)
        {
            throw new NotImplementedException("Scanning is not yet written in this stand-in.");
        }

        public ErrorCode SCNMICRCancelFunction(MfEjectType ejectType)
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode SCNMICRCancelStatusBack()
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode CloseMonPrinter()
        {
            return ErrorCode.SUCCESS;
        }

        public ErrorCode GetRealStatus(out ASB asb)
        {
            asb = new ASB();
            return FeederFolder() == null ? ErrorCode.NoDevice : ErrorCode.SUCCESS;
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
