// Stand-in for the job runtime, a host program that no registry serves: the job base class and the
// exceptions and event arguments that src/MyJob.cs uses, written from what MyJob calls and from its
// comments. It is not the runtime itself.
using System;
using System.Collections.Generic;
using WinAutomation.Shared.Runtime.Variants;

namespace WinAutomation.Actions.Runtime
{
    public abstract class CompiledJob
    {
        // The values that the runtime keeps for persistent variables, for as long as this host runs.
        static readonly Dictionary<string, Variant> PersistentValues = new Dictionary<string, Variant>();

        volatile bool stopRequested;

        protected static string WinAutomationProductVersion;
        protected string[] _PersistentVariableNames = Array.Empty<string>();
        protected bool _EncryptPersistent;
        protected int _PlaybackSpeed;
        protected readonly Dictionary<string, Variant> _Variables = new Dictionary<string, Variant>();
        protected readonly Dictionary<string, Action<bool>> JobFunctionsTable = new Dictionary<string, Action<bool>>();

        // The arguments that the runner was started with; GetCommandLineArguments reads them.
        public string[] CommandLineArguments { get; init; } = Array.Empty<string>();

        // Set when the job reports its completion; null while it runs or when it was stopped.
        public JobCompletion Completion { get; private set; }

        protected bool JobStopRequestReceived => stopRequested;

        public abstract void Execute();

        // The host's way to stop a running job: the job ends at its next step boundary.
        public void RequestStop() => stopRequested = true;

        protected void UpdateVariablesWithPersistentValues()
        {
            foreach (string name in _PersistentVariableNames)
            {
                if (PersistentValues.TryGetValue(name, out Variant value)) { _Variables[name] = value; }
            }
        }

        protected void OnEnteringStep(string function, int step, string actionName, bool isWaitAction)
        {
            Console.Error.WriteLine($"{function} {step}: {actionName}");
        }

        // The host releases what it holds for the job here; this stand-in holds nothing.
        protected virtual void OnJobStopping(JobStoppingEventArgs e) { }

        protected void OnJobCompleted(int errorCode, string errorMessage, string errorSource, int step, Exception exception)
        {
            foreach (string name in _PersistentVariableNames) { PersistentValues[name] = _Variables[name]; }
            Completion = new JobCompletion(errorCode, errorMessage, errorSource, step, exception);
        }
    }

    public record JobCompletion(int ErrorCode, string ErrorMessage, string ErrorSource, int Step, Exception Exception);

    public abstract class ActionRuntimeBase
    {
        // The running job, through which the actions reach it.
        public static CompiledJob Job { get; set; }
    }

    public class ActionException : Exception
    {
        public ActionException(int id, string message, Exception innerException = null) : base(message, innerException)
        {
            ID = id;
        }

        public int ID { get; }
    }

    public class JobStoppedAbruptlyException : Exception { }

    public class JobStoppingEventArgs : EventArgs { }
}
