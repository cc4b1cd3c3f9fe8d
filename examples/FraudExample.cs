using System;
using System.IO;
using System.Security;
using OrboMain;
using Vision.CheckImaging.Interface;

namespace Examples
{
    /// <summary>
    /// fraud FRONT MICR AMOUNT: starts the bridge (VelsaZa, with the fraud keys of config.txt beside
    /// it), sends the check's front image and MICR fields for a fraud check twice, the second time as
    /// a duplicate of the first, prints both FraudResults and shuts the bridge down.
    /// </summary>
    public static class FraudExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: fraud <front image file> \"<MICR line>\" <amount, such as 12.50>");
                return 2;
            }
            byte[] front = File.ReadAllBytes(args[0]);
            var micr = new MICRInfo(args[1]);
            string request = "<Request><SourceInformation><BankName>ExampleBank</BankName><TellerName>Teller1</TellerName></SourceInformation>"
                + "<MicrBuffer><RT>" + SecurityElement.Escape(micr.RoutingNumber) + "</RT><AN>" + SecurityElement.Escape(micr.AccountNumber)
                + "</AN><TC>" + SecurityElement.Escape(micr.CheckNumber) + "</TC><AUX>" + SecurityElement.Escape(micr.AusOnUs) + "</AUX></MicrBuffer>"
                + "<ImageInformation><DocumentType>Personal</DocumentType><Amount>" + SecurityElement.Escape(args[2]) + "</Amount></ImageInformation></Request>";

            var bridge = new VelsaZa();
            bridge.OrboStartup(eEnvironment.eCentralized);
            try
            {
                Console.WriteLine("First check:  " + bridge.OrboFraudSendSync("1", front, null, request));
                Console.WriteLine("Second check: " + bridge.OrboFraudSendSync("2", front, null, request));
            }
            finally
            {
                bridge.OrboShutdown();
            }
            return 0;
        }
    }
}
