using System;
using System.Diagnostics;
using System.IO;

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
}
