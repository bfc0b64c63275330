// Stand-in for the job runtime's actions, written from what src/MyJob.cs calls and from its comments.
// Each does the real work on its inputs for the modes MyJob passes; another mode throws, and the
// options that MyJob always passes the same way are accepted and not acted on. It is not the runtime.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using WinAutomation.Shared.Runtime.Variants;

namespace WinAutomation.Actions.Runtime.Conditionals
{
    public static class Conditionals
    {
        public static bool If(Variant left, Variant right, int mode, bool ignoreCase) => mode switch
        {
            2 => left.ToDecimal() > right.ToDecimal(),
            3 => left.ToDecimal() >= right.ToDecimal(),
            8 => left.ToString().Contains(right.ToString()),
            13 => left.ToString().Length != 0,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, "Unknown comparison"),
        };
    }
}

namespace WinAutomation.Actions.Runtime.VariablesActions
{
    public static class Variables
    {
        public static void SetVariable(Variant value, ref Variant variable) => variable = value;

        public static void CreateNewList(ref Variant list) => list = new ListVariant<Variant>();

        public static void AddItemToList(Variant list, Variant item) => list.Add(item);
    }
}

namespace WinAutomation.Actions.Runtime.WinAutomationActions
{
    public class WinAutomationActions : ActionRuntimeBase
    {
        public static void GetCommandLineArguments(ref Variant list) =>
            list = new ListVariant<TextVariant>(Job.CommandLineArguments.Select(argument => new TextVariant(argument)));
    }
}

namespace WinAutomation.Actions.Runtime.TextActions
{
    public static class TextActions
    {
        public static void SplitText(Variant text, Variant separator, ref Variant result, int separatorType, int standardSeparator, int times, bool isRegex)
        {
            string splitOn = separatorType switch
            {
                1 when standardSeparator == 0 => new string(' ', times),
                2 => separator.ToString(),
                _ => throw new ArgumentOutOfRangeException(nameof(separatorType), separatorType, "Unknown separator"),
            };
            result = new ListVariant<TextVariant>(text.ToString().Split(splitOn).Select(piece => new TextVariant(piece)));
        }

        public static void TrimText(Variant text, ref Variant result, int trimFrom) =>
            result = new TextVariant(trimFrom == 2 ? text.ToString().Trim() : throw new ArgumentOutOfRangeException(nameof(trimFrom)));

        public static void ReplaceText(Variant text, Variant find, Variant replaceWith, ref Variant result, bool ignoreCase, bool isRegex, bool useEscapeSequences) =>
            result = new TextVariant(text.ToString().Replace(find.ToString(), replaceWith.ToString()));
    }
}

namespace WinAutomation.Actions.Runtime.SystemActions
{
    public static class SystemActions
    {
        const int ApplicationNotStarted = 1;
        const int WaitForCompletion = 2;

        // Entries are written with '\' as on Windows: the folder's '\' is this machine's separator.
        // The program is looked for in the working folder first, then as a plain command.
        public static void RunApplication(Variant path, Variant arguments, Variant workingFolder, ref Variant processId, ref Variant windowHandle,
            ref Variant exitCode, int windowStyle, int afterLaunch, bool useTimeout, int timeoutSeconds)
        {
            string folder = workingFolder.ToString().Replace('\\', Path.DirectorySeparatorChar);
            string inFolder = Path.Combine(folder, path.ToString());
            var startInfo = new ProcessStartInfo(File.Exists(inFolder) ? inFolder : path.ToString(), arguments.ToString())
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
            };
            Process process;
            try
            {
                process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                throw new ActionException(ApplicationNotStarted, $"Failed to start {path}: {ex.Message}", ex);
            }
            using (process)
            {
                processId = new NumericVariant(process.Id);
                if (afterLaunch == WaitForCompletion && process.WaitForExit(TimeSpan.FromSeconds(timeoutSeconds)))
                {
                    exitCode = new NumericVariant(process.ExitCode);
                }
            }
        }
    }
}

namespace WinAutomation.Actions.Runtime.WaitActions
{
    public static class WaitActions
    {
        public static void Wait(Variant seconds) => Thread.Sleep(TimeSpan.FromSeconds((double)seconds.ToDecimal()));
    }
}

namespace WinAutomation.Actions.Runtime.DisplayActions
{
    public static class DisplayActions
    {
        // A console stand-in for the runtime's message box: it prints the title and the message.
        public static void ShowDialog(Variant message, Variant title, ref Variant buttonPressed, int icon, int buttons, int defaultButton,
            bool keepOnTop, int timeoutSeconds, bool closeOnTimeout)
        {
            Console.WriteLine(title);
            Console.WriteLine(message);
        }
    }
}
