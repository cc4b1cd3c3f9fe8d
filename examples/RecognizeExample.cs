using System;
using System.IO;
using System.Xml.Linq;
using OrboMain;
using Vision.CheckImaging.Interface;

namespace Examples
{
    /// <summary>
    /// recognize FRONT REAR MICR: starts the recognition bridge (VelsaZa, with the config.txt beside
    /// VelsaZa.dll) against the stand-in engine, sends the check's images and MICR line
    /// synchronously, prints the RecognitionResult and shuts the bridge down.
    /// </summary>
    public static class RecognizeExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: recognize <front image> <rear image> \"<MICR line>\"");
                return 2;
            }
            MICRInfo micr = new CheckScanResult { MICRLine = args[2] }.MICRInfo;
            string request = new XElement("Request",
                new XElement("MicrBuffer",
                    new XElement("RT", micr.RoutingNumber), new XElement("TC", micr.CheckNumber),
                    new XElement("AUX", micr.AusOnUs), new XElement("AN", micr.AccountNumber),
                    new XElement("MagnMicr", args[2]))).ToString();
            VelsaZa bridge = new VelsaZa();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                string result = bridge.OrboSendSync("check-1", File.ReadAllBytes(args[0]), File.ReadAllBytes(args[1]), request);
                Console.WriteLine(result.Length > 0 ? XDocument.Parse(result).ToString() : "(no result)");
            }
            finally
            {
                bridge.OrboShutdown();
            }
            return 0;
        }
    }
}
