/*
 * Starts the game's Program assembly as a child dotnet process. It points GAME_DATA at a temporary
 * folder chosen once per instance and adds each Settings entry as an environment variable. It then
 * writes every command and a final quit to standard input, and returns standard output followed by
 * standard error. Runs on one instance share the folder, so a later run loads what an earlier one
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

// Runs the start (host/) as a player would: a fresh process with its own GAME_DATA, fed typed commands, and gives
// back everything it printed.
public class HostRun
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

    public string Run(params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_DATA"] = Data;
        foreach (var s in Settings) start.Environment[s.Key] = s.Value;
        using (Process p = Process.Start(start))
        {
            // Both streams are drained asynchronously before any command is written, so a full
            // output pipe cannot stall the child.
            var output = p.StandardOutput.ReadToEndAsync();
            var errors = p.StandardError.ReadToEndAsync();
            foreach (string c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.WriteLine("quit");
            // After 180 s the whole process tree is killed, and whatever was printed so far is
            // still returned.
            if (!p.WaitForExit(180000)) p.Kill(true);
            return output.Result + errors.Result;
        }
    }

    public string File(string name) { return Path.Combine(Data, name); }
}
