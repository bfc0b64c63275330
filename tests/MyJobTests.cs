/*
 * Runs MyJob through JobRunner.Run with entries that point at a shell script in a fresh temporary
 * folder. Each test reads the script's log back to see which entries ran, in which folder and with
 * which arguments, and also checks the exit code, console output or the job's Completion.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using WinAutomation.Actions.Runtime;
using Xunit;

// Runs MyJob as the runner does, on a tool.sh in a new folder that logs its working folder and
// arguments. The tests share the console, so they stay in this one class and run one at a time.
public class MyJobTests : IDisposable
{
    /// <summary>
    /// A new folder for each test instance, so the log starts absent and holds only this test's
    /// launches.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly string log;

    public MyJobTests()
    {
        log = Path.Combine(folder, "log");
        string tool = Path.Combine(folder, "tool.sh");
        // Each run appends one line, working folder then '|' then the arguments (for example
        // "/tmp/x|one two"), to log beside the script.
        File.WriteAllText(tool, "#!/bin/sh\necho \"$(pwd)|$*\" >> \"$(dirname \"$0\")/log\"\n");
        // Without the execute bit, Process.Start could not run the script directly.
        File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    public void Dispose() => Directory.Delete(folder, true);

    // An entry as a user writes it, with '\' for the folder's separators.
    string Entry(string rest) => folder.Replace('/', '\\') + "\\" + rest;

    /// <summary>
    /// No log yet means no tool has run, which gives an empty array.
    /// </summary>
    string[] Runs() => File.Exists(log) ? File.ReadAllLines(log) : Array.Empty<string>();

    /// <summary>
    /// Calls Run rather than Main so the arguments are set here; the result is 0 when the
    /// completion is null or has error code 0, else 1.
    /// </summary>
    static int Run(params string[] args) => JobRunner.Run(new MyJob { CommandLineArguments = args });

    [Fact]
    public void Launch_runs_each_entry_in_its_folder_with_its_arguments()
    {
        Assert.Equal(0, Run(Entry("tool.sh one two"), Entry("tool.sh three"), Entry("tool.sh")));
        // The third entry has no arguments, so its line ends at the '|'.
        Assert.Equal(new[] { folder + "|one two", folder + "|three", folder + "|" }, Runs());
    }

    [Fact]
    public void Delay_marker_is_cut_from_the_entry_and_waited_after_it()
    {
        var clock = Stopwatch.StartNew();
        Assert.Equal(0, Run(Entry("tool.shT$1 one two"), Entry("tool.sh next")));
        // The stopwatch spans the whole job, so this shows only that the 1 second wait happened.
        Assert.True(clock.Elapsed >= TimeSpan.FromSeconds(1));
        Assert.Equal(new[] { folder + "|one two", folder + "|next" }, Runs());
    }

    [Fact]
    public void No_argument_shows_the_message_and_ends_without_error()
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Restored in finally, so a failing assertion does not leave later tests writing into this
        // StringWriter.
        Console.SetOut(output);
        try
        {
            Assert.Equal(0, Run());
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("Some error occurrent..." + Environment.NewLine + "To run this application, you need to send a parameter" + Environment.NewLine,
            output.ToString());
    }

    [Fact]
    public void A_program_that_cannot_start_is_passed_over()
    {
        // The first path names no runnable file, so it fails to start; the job still goes on to
        // the next entry and ends with 0.
        Assert.Equal(0, Run("C:\\missing\\app.exe", Entry("tool.sh good")));
        Assert.Equal(new[] { folder + "|good" }, Runs());
    }

    [Fact]
    public void A_program_missing_from_its_folder_runs_as_a_plain_command_there()
    {
        // The folder has no file named touch, so RunApplication falls back to the plain command,
        // with the folder as its working directory.
        Assert.Equal(0, Run(Entry("touch made")));
        Assert.True(File.Exists(Path.Combine(folder, "made")));
    }

    [Fact]
    public void An_action_error_is_reported_with_its_function_and_step()
    {
        var errors = new StringWriter();
        TextWriter console = Console.Error;
        Console.SetError(errors);
        int exitCode;
        try
        {
            // The delay marker holds no number: the tool still runs, then the job fails and the
            // runner returns 1 and reports to standard error.
            exitCode = Run(Entry("tool.shT$x a"));
        }
        finally
        {
            Console.SetError(console);
        }
        Assert.Equal(1, exitCode);
        Assert.Equal(new[] { folder + "|a" }, Runs());
        Assert.Contains("error -1 in RunApplication, step 42:", errors.ToString());
    }

    [Fact]
    public void A_stop_request_ends_the_job_at_the_next_step_without_a_report()
    {
        var job = new MyJob { CommandLineArguments = new[] { Entry("tool.shT$2 a"), Entry("tool.sh b") } };
        int exitCode = -1;
        // Starts at -1 so it reads 0 only if Run returned.
        var running = new Thread(() => exitCode = JobRunner.Run(job));
        running.Start();
        // Polls every 20 ms until the first tool has logged, so the job is in its 2 second wait,
        // or until the job has ended.
        while (Runs().Length == 0 && running.IsAlive) { Thread.Sleep(20); }
        job.RequestStop();
        running.Join();
        Assert.Equal(0, exitCode);
        // The second entry never ran, and the null Completion is what makes Run return 0.
        Assert.Equal(new[] { folder + "|a" }, Runs());
        Assert.Null(job.Completion);
    }
}
