// Stand-in for the job runtime's host: it creates the job with this program's arguments, runs it,
// and reports a completion with an error. Ctrl+C asks the job to stop at its next step.
using System;

namespace WinAutomation.Actions.Runtime
{
    public static class JobRunner
    {
        public static int Main(string[] args)
        {
            var job = new MyJob { CommandLineArguments = args };
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                job.RequestStop();
            };
            return Run(job);
        }

        public static int Run(CompiledJob job)
        {
            job.Execute();
            JobCompletion completion = job.Completion;
            if (completion == null || completion.ErrorCode == 0) { return 0; }
            Console.Error.WriteLine($"Job failed: error {completion.ErrorCode} in {completion.ErrorSource}, step {completion.Step}: {completion.ErrorMessage}");
            return 1;
        }
    }
}
