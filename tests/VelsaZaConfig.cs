using System;
using System.IO;
using System.Linq;
using OrboMain;

namespace Tests
{
    /// <summary>
    /// Writes the config.txt that VelsaZa reads beside VelsaZa.dll: a local engine, a log and a
    /// profile folder of the test's own, short sleeps and stacks, plus the lines a test adds.
    /// The VelsaZa test classes share the "VelsaZa" collection, so one config is in force at a time.
    /// </summary>
    internal static class VelsaZaConfig
    {
        public static string Folder { get; } = Path.Combine(Path.GetTempPath(), "velsaza-tests-" + Guid.NewGuid().ToString("N"));

        public static string Profiles => Path.Combine(Folder, "profiles");

        public static void Write(params string[] lines)
        {
            Directory.CreateDirectory(Profiles);
            string[] defaults =
            {
                "Servername:localhost", "LogFile:" + Path.Combine(Folder, "velsaza.log"), "TraceLevel:5", "SleepOnShutdown:200",
                "StackSize:4194304", "IQUAProfiles:" + Profiles + Path.DirectorySeparatorChar, "PopUp_Fraud_Warning_To_Screen:false",
            };
            string dir = Path.GetDirectoryName(new Uri(typeof(VelsaZa).Assembly.CodeBase).LocalPath);
            File.WriteAllLines(Path.Combine(dir, "config.txt"), defaults.Concat(lines));
        }
    }
}
