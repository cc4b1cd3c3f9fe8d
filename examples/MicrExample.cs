/*
 * Parses a MICR line given on the command line through CheckScanResult and prints its fields and
 * ACH truncation eligibility. Returns 2 without arguments, otherwise 0.
 */
using System;
using Vision.CheckImaging.Interface;

namespace Examples
{
    /// <summary>
    /// micr LINE [DIMENSIONS]: the fields of a MICR line and, with the check's dimensions
    /// ("6.0 x 2.75"), its truncation eligibility.
    /// </summary>
    public static class MicrExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: micr \"<MICR line>\" [\"<width> x <height>\"]");
                return 2;
            }
            // Without a second argument CheckDimensions stays null, and the eligibility printed
            // below is whatever CheckScanResult reports when no dimensions are set.
            var result = new CheckScanResult { MICRLine = args[0], CheckDimensions = args.Length > 1 ? args[1] : null };
            MICRInfo info = result.MICRInfo;
            Console.WriteLine("Routing:      " + info.RoutingNumber);
            Console.WriteLine("Account:      " + info.AccountNumber);
            Console.WriteLine("Check number: " + info.CheckNumber);
            Console.WriteLine("On-us:        " + info.OnUs);
            Console.WriteLine("Aux on-us:    " + info.AusOnUs);
            Console.WriteLine("Eligible for ACH truncation: " + result.IsEligibleForACHTruncation);
            return 0;
        }
    }
}
