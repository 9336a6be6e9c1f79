// The mobile build (TwoaceM) runs in a Player process of its own (the engine stand-in holds one world a process):
// the commands go to its standard input, and what it printed comes back (its standard output, then its standard error).
using System;
using System.Diagnostics;
using System.IO;

namespace Tests.Mobile
{
    static class MobilePlayer
    {
        public const string LogIn = "wait 8\ntype InputFieldId alice\ntype InputFieldPassword alice123\nclick LoginButton\nwait 5\n";

        /// <summary>Runs the script with the Player's options (its own stand-in, unless they name a --server); settings (NAME=VALUE) go to the process's environment, the stand-in's as well.</summary>
        public static string Run(string script, string options = "", params string[] settings)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + (options.Contains("--server") ? "" : "--standin ") + "--version TwoaceM " + options)
                { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Directory.CreateTempSubdirectory("poker-mobile").FullName;
            foreach (var setting in settings) start.Environment[setting.Split('=')[0]] = setting.Split('=')[1];
            using (var p = Process.Start(start))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var errors = p.StandardError.ReadToEndAsync();
                p.StandardInput.Write(script + "quit\n");
                p.StandardInput.Close();
                if (!p.WaitForExit(240000)) p.Kill(true);
                return output.Result + errors.Result;
            }
        }

        /// <summary>The screen printed by the n-th show (from 0).</summary>
        public static string Screen(string output, int n)
        {
            return ("\n" + output).Split("\nscene ")[n + 1];
        }
    }
}
