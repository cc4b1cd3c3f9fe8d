/*
 * Dispatches on the first argument to one example's Run, passes it the remaining arguments, and
 * returns its result as the process exit code.
 */
using System;

namespace Examples
{
    /// <summary>
    /// One short example a part: the first argument names the part, the rest is its input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string part = args.Length > 0 ? args[0] : string.Empty;
            // For example, micr followed by a MICR line leaves rest holding just the line. With no
            // arguments, part is empty and the default case prints usage and returns 2.
            string[] rest = args.Length > 0 ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(args, 1)) : args;
            switch (part)
            {
                case "micr": return MicrExample.Run(rest);
                case "pagerduty": return PagerDutyExample.Run(rest);
                case "coreai": return CoreAIExample.Run(rest);
                case "scan": return ScanExample.Run(rest);
                case "ixvivik": return IxvivikExample.Run(rest);
                case "fraud": return FraudExample.Run(rest);
                case "recognize": return RecognizeExample.Run(rest);
                case "usb": return UsbExample.Run(rest);
                default:
                    Console.Error.WriteLine("usage: Examples.exe micr|pagerduty|coreai|scan|ixvivik|fraud|recognize|usb ARGS");
                    return 2;
            }
        }
    }
}
