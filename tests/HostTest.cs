using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The program's singletons, the engine's loop and the console are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as a user does, in a folder of its own that is also the user's home.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory("sot-").FullName;
    protected readonly StringWriter log = new StringWriter();
    /// <summary>
    /// HOME, the working folder and both console writers are kept so Dispose can put them back for
    /// the next test.
    /// </summary>
    readonly string home = Environment.GetEnvironmentVariable("HOME");
    readonly string workingDirectory = Directory.GetCurrentDirectory();
    readonly TextWriter console = Console.Out, errors = Console.Error;

    protected HostTest()
    {
        Environment.SetEnvironmentVariable("HOME", folder);
        Directory.SetCurrentDirectory(folder);
        Console.SetOut(log);
        Console.SetError(log);
    }

    public void Dispose()
    {
        // The console and HOME are restored in the reverse order of the constructor. The working
        // folder leaves the temp folder before that folder is deleted.
        Console.SetOut(console);
        Console.SetError(errors);
        Directory.SetCurrentDirectory(workingDirectory);
        Environment.SetEnvironmentVariable("HOME", home);
        Directory.Delete(folder, true);
    }

    // A sway recording, one sample a line: each axis a sine of its own period, in samples.
    protected static Vector2[] Sway(float amplitude, float periodX = 47f, float periodY = 31f) =>
        Enumerable.Range(0, 200).Select(i => new Vector2(amplitude * MathF.Sin(2f * MathF.PI * i / periodX), amplitude * MathF.Cos(2f * MathF.PI * i / periodY))).ToArray();

    /// <summary>
    /// Starts the program with these settings, on the given recording (by default a sway of 0.1).
    /// </summary>
    protected Host Start(IEnumerable<Vector2> recording, params string[] settings)
    {
        // The count of files already in the folder names each recording of a test. The first is
        // input0.txt; a second, with nothing else written, is input1.txt.
        string input = Path.Combine(folder, "input" + Directory.GetFiles(folder).Length + ".txt");
        // With the invariant culture, decimals are written with a dot on any machine.
        File.WriteAllLines(input, recording.Select(v => v.x.ToString(CultureInfo.InvariantCulture) + " " + v.y.ToString(CultureInfo.InvariantCulture)));
        return Host.Start(settings.Append("Input=" + input).ToArray());
    }

    protected Host Start(params string[] settings) => Start(Sway(0.1f), settings);

    protected static string Run(Host host, params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
            host.Execute(command, output);
        return output.ToString();
    }

    // Every trial, each followed by its notification's Next, then the results.
    protected static void RunAssessment(Host host)
    {
        // Six conditions, each with TrialNumber trials. Waiting half a second past
        // ConditionDuration lets each trial end before the next.
        for (int i = 0; i < 6 * Variables.Instance.TrialNumber; i++)
            Run(host, "next", "wait " + (Variables.Instance.ConditionDuration + 0.5f).ToString(CultureInfo.InvariantCulture));
        // Twenty seconds outlasts the sixteen after which loading is aborted, so the results are
        // up either way.
        Run(host, "next", "wait 20");
    }
}
