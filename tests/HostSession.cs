using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One run of the built host (Host.dll beside this assembly): commands on standard input, one per
/// ';'-separated part, a data folder of its own unless one is given; what it printed comes back.
/// </summary>
public sealed class HostSession
{
    public string Output { get; }

    HostSession(string output) { Output = output; }

    public static string NewDataFolder() => Directory.CreateTempSubdirectory("dash-jobs-").FullName;

    public static HostSession Run(string commands, string dataFolder = null, string[] args = null, bool allowMisses = false)
    {
        var dir = Path.GetDirectoryName(typeof(HostSession).Assembly.Location);
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        start.ArgumentList.Add(Path.Combine(dir, "Host.dll"));
        foreach (var a in args ?? Array.Empty<string>()) start.ArgumentList.Add(a);
        start.Environment["PERSISTENT_DATA_PATH"] = dataFolder ?? NewDataFolder();
        using var process = Process.Start(start);
        var stdout = process.StandardOutput.ReadToEndAsync();
        var stderr = process.StandardError.ReadToEndAsync();
        foreach (var line in commands.Split(';')) process.StandardInput.WriteLine(line.Trim());
        process.StandardInput.Close();
        if (!process.WaitForExit(60_000)) { process.Kill(true); throw new TimeoutException("host did not end: " + commands); }
        var output = stdout.Result;
        Assert.True(process.ExitCode == 0, "host exit " + process.ExitCode + ": " + stderr.Result);
        // The engine stand-in prints what a script throws as "Exception: ..."; no job may throw.
        Assert.DoesNotContain("Exception: ", output);
        if (!allowMisses)
            Assert.DoesNotMatch(new Regex("^(no active |unknown command |unknown key |bad command)", RegexOptions.Multiline), output);
        return new HostSession(output);
    }

    /// <summary>What each `show` printed, in order.</summary>
    public List<string> Shows
    {
        get
        {
            var shows = new List<string>();
            bool inShow = false;
            foreach (var line in Output.Split('\n').Select(l => l.TrimEnd('\r')))
            {
                if (line.StartsWith("> ")) { inShow = line == "> show"; if (inShow) shows.Add(""); }
                else if (inShow) shows[^1] += line + "\n";
            }
            return shows;
        }
    }

    /// <summary>The player's and camera's place and the camera size of the Nth show.</summary>
    public (float px, float py, float cx, float cy, float size) Place(int show)
    {
        var m = Regex.Match(Shows[show], @"player \((\S+), (\S+)\) camera \((\S+), (\S+)\) size (\S+)");
        Assert.True(m.Success, Shows[show]);
        float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
        return (F(1), F(2), F(3), F(4), F(5));
    }

    /// <summary>The line right after the Nth line that starts with the given text, in a show.</summary>
    public static string LineAfter(string show, string start, int nth = 1)
    {
        var lines = show.Split('\n');
        var at = Enumerable.Range(0, lines.Length).Where(i => lines[i].StartsWith(start)).Skip(nth - 1).First();
        return lines[at + 1];
    }

    public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;
}
