using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Runs the game as a user does: the built host in its own process (fresh static fields, as a new
/// play in Unity), the given commands on its standard input; returns what it printed.
/// </summary>
static class Host
{
    public static string Run(params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using Process process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", commands) + "\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    /// <summary>Single player from the title menu, landed on the starting island, then the commands.</summary>
    public static string Play(params string[] commands) => Run(["wait 30", "click Start", "click Play", "click Single Player", "wait 120", .. commands]);

    /// <summary>The (x, y, z) of each line that starts with name (indent included), in the order printed.</summary>
    public static float[][] Positions(string output, string name) => Regex.Matches(output, "^" + name + @" \((\S+), (\S+), (\S+)\)", RegexOptions.Multiline)
        .Select(m => new[] { 1, 2, 3 }.Select(i => float.Parse(m.Groups[i].Value)).ToArray()).ToArray();
}
