/*
 * Runs a list of program launches taken from the command line. Each entry is a program path,
 * optionally followed by a T$ marker with a wait value and then program arguments. Execute
 * registers two job functions, Main and RunApplication, in JobFunctionsTable and calls Main. Main
 * fills the commandlinearguments list and, when the list's Count passes a test against 1, calls
 * RunApplication. RunApplication splits each entry into program name, working folder, arguments
 * and wait, launches the program and then waits. The steps share state only through _Variables and
 * through Execute's locals, which record the current function and step for error reporting.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using WinAutomation.Actions.Runtime.Conditionals;
using WinAutomation.Actions.Runtime.DisplayActions;
using WinAutomation.Actions.Runtime.SystemActions;
using WinAutomation.Actions.Runtime.TextActions;
using WinAutomation.Actions.Runtime.VariablesActions;
using WinAutomation.Actions.Runtime.WaitActions;
using WinAutomation.Actions.Runtime.WinAutomationActions;
using WinAutomation.Shared.Runtime.Variants;
namespace WinAutomation.Actions.Runtime
{
    /// <summary>
    /// Job made of numbered steps; _Variables, JobFunctionsTable, OnEnteringStep and
    /// JobStopRequestReceived are inherited members that every step below relies on.
    /// </summary>
    public class MyJob : CompiledJob
    {
        /// <summary>
        /// Runs once for the type before first use and sets only the static product version string;
        /// no instance state is touched.
        /// </summary>
        static MyJob()
        {
            WinAutomationProductVersion = "5.0.3.3954";
        }

        /// <summary>
        /// Registers every job variable before any step runs, because each step reads and writes
        /// these entries by name; Execute therefore calls it before defining or running any job
        /// function.
        /// </summary>
        public void InitializeVariables() {
            _PersistentVariableNames = new string[0];
            _EncryptPersistent = false;
            _Variables.Add("hmlambient", new TextVariant());
            _Variables.Add("commandlinearguments", new TextVariant());
            _Variables.Add("application", new TextVariant());
            _Variables.Add("applicationtimewait", new TextVariant());
            _Variables.Add("applicationname", new TextVariant());
            _Variables.Add("workfolder", new TextVariant());
            // The only list variable; RunApplication fills it with the pieces of the program name
            // text, and its Count decides whether arguments are split off.
            _Variables.Add("applicationwithargument", new ListVariant<TextVariant>());
            _Variables.Add("argument", new TextVariant());
            // Runs after every Add so any stored value has a registered variable to update; with
            // the empty name list above, no variable is named as persistent.
            UpdateVariablesWithPersistentValues();
        }

        /// <summary>
        /// Builds both job functions as closures, runs Main, and turns the outcome into the
        /// completion report: action failures report the action's ID, other exceptions report -1,
        /// and a stop returns without reporting.
        /// </summary>
        public override void Execute() {
            // Set before any action runs, since the actions called below are static calls that
            // take no job argument.
            ActionRuntimeBase.Job = this;
            InitializeVariables();
            int tries = 0;
            // Both delegates capture these locals; each step assigns nameOfFunctionUnderExecution
            // and currentActionOfJobFunction inside its OnEnteringStep call, so when an exception
            // reaches the catch blocks at the end they still hold the function and step number
            // last entered.
            string nameOfFunctionUnderExecution = null;
            int currentActionOfJobFunction = 0;
            string errorSource = null;
            int errorStep = 0;
            // Keep their initial 0, empty and null values unless a catch block below assigns them,
            // and are passed to OnJobCompleted as they stand.
            int errorCode = 0;
            string errorMessage = string.Empty;
            Exception exception = null;
            _PlaybackSpeed = 0;
            // Stored in the table rather than called directly, so Main can invoke RunApplication
            // by name even though RunApplication is registered after it; the lookup happens only
            // when Main runs, by which time both entries exist.
            JobFunctionsTable["Main"] = delegate(bool invokedThroughJumpstart)
            {
                tries = 0;
                // The step name and number passed here become errorSource and errorStep if
                // anything fails before the next step is entered.
                OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 3, "Set Variable", false);
                // Stop is checked right after a step is reported and again after its action, so a
                // stop requested during a long action is noticed before the next step starts.
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                // The action receives the current value of its output variable by ref, and the
                // result is written back to _Variables under the same name; every action below
                // repeats this pattern. Here the assigned value is always the empty text.
                Variant variant = new TextVariant("");
                Variant variant2 = Variant.CreateVariant(_Variables["hmlambient"]);
                Variables.SetVariable(variant, ref variant2);
                _Variables["hmlambient"] = variant2;
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                tries = 0;
                OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 4, "If", false);
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                Variant variant4;
                Variant variant5;
                Variant variant6;
                Variant variant3;
                // hmlambient was just set to the empty text, so this comparison (mode 13, against
                // null) has the same outcome on every run; it picks either the built-in
                // single-entry list below or the real command line arguments.
                if (Conditionals.Conditionals.If(_Variables["hmlambient"], null, 13, false))
                {
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 5, "Create New List", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    variant4 = Variant.CreateVariant(_Variables["commandlinearguments"]);
                    // The new list is stored back into commandlinearguments before the one fixed
                    // entry is added to it.
                    Variables.CreateNewList(ref variant4);
                    _Variables["commandlinearguments"] = variant4;
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 6, "Add Item to List", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    variant5 = _Variables["commandlinearguments"];
                    // The fixed entry uses the format RunApplication parses: a program path, then
                    // T$, then text whose first token becomes the wait and whose remainder is left
                    // behind as program arguments.
                    variant6 = new TextVariant("C:\\Program Files (x86)\\Microsoft Visual Studio\\2019\\Professional\\Common7\\IDE\\devenv.exeT$2 1 23");
                    Variables.AddItemToList(variant5, variant6);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    // The Else and End If steps are only reported, not executed; they keep the
                    // step numbers and stop checks in line with the listed steps.
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 7, "Else", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                }
                else
                {
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 8, "Get Command Line Arguments", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    variant3 = Variant.CreateVariant(_Variables["commandlinearguments"]);
                    // Fills commandlinearguments with the job's command line arguments, which is
                    // the list RunApplication iterates.
                    WinAutomationActions.WinAutomationActions.GetCommandLineArguments(ref variant3);
                    _Variables["commandlinearguments"] = variant3;
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 9, "End If", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                }
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                tries = 0;
                OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 10, "If", false);
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                Variant variant7;
                Variant variant8;
                Variant variant9;
                // Compares the list's Count with 1 using mode 3; when the test holds, every entry
                // is processed; otherwise a dialog asks for a parameter, and Main ends without
                // launching anything.
                if (Conditionals.Conditionals.If(_Variables["commandlinearguments"].GetProperty("Count"), new NumericVariant(1m), 3, false))
                {
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 11, "Run Function", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    // Runs synchronously, and a stop or unhandled error inside RunApplication
                    // propagates out of Main to Execute; by then the captured step locals name the
                    // RunApplication step that failed.
                    JobFunctionsTable["RunApplication"](false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 12, "Else", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                }
                else
                {
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 13, "Display Message", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    try
                    {
                        variant7 = new TextVariant("To run this application, you need to send a parameter");
                        variant8 = new TextVariant("Some error occurrent...");
                        variant9 = null;
                        DisplayActions.DisplayActions.ShowDialog(variant7, variant8, ref variant9, 4, 0, 0, true, 60, true);
                    }
                    catch (ActionException ex)
                    {
                        // A stop request takes priority over the dialog's error. Of the other
                        // ActionExceptions, only IDs 1110101 and 1110102 are rethrown to Execute;
                        // any other ID is swallowed, so Main goes on to its End If step.
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        if (ex.ID == 1110101) { throw; }
                        if (ex.ID == 1110102) { throw; }
                    }
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    tries = 0;
                    OnEnteringStep(nameOfFunctionUnderExecution = "Main", currentActionOfJobFunction = 14, "End If", false);
                    if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                }
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
            };

            // Handles each entry in turn: derives the wait, program name, working folder and
            // arguments, launches the program, then waits before the next entry. Example for
            // C:\Tools\app.exeT$5 -v: the wait becomes 5, application becomes C:\Tools\app.exe -v,
            // applicationname becomes app.exe, workfolder becomes C:\Tools\ and argument becomes
            // -v.
            JobFunctionsTable["RunApplication"] = delegate(bool invokedThroughJumpstart)
            {
                tries = 0;
                OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 2, "For Each", false);
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                IEnumerator enumerator = _Variables["commandlinearguments"].GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        object current = enumerator.Current;
                        // The current entry is stored in application, and every later step of this
                        // iteration reads the entry from there, not from the enumerator.
                        _Variables["application"] = Variant.CreateVariant(current);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 4, "If", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant;
                        Variant variant2;
                        Variant variant3;
                        Variant variant4;
                        Variant variant5;
                        Variant variant6;
                        Variant variant7;
                        Variant variant8;
                        Variant variant9;
                        Variant variant10;
                        // Tests application against the T$ marker with mode 8; both branches
                        // assign applicationtimewait, so a wait from an earlier entry never
                        // carries over.
                        if (Conditionals.Conditionals.If(_Variables["application"], new TextVariant("T$"), 8, false))
                        {
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 5, "Split Text", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            variant = _Variables["application"];
                            variant2 = new TextVariant("T$");
                            variant3 = Variant.CreateVariant(_Variables["applicationtimewait"]);
                            // Splits the entry at T$ so the wait text is in the last piece; for
                            // C:\Tools\app.exeT$5 -v the pieces are C:\Tools\app.exe and 5 -v.
                            TextActions.TextActions.SplitText(variant, variant2, ref variant3, 2, 0, 1, false);
                            _Variables["applicationtimewait"] = variant3;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 7, "Set Variable", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            // Indexing at Count - 1 keeps only the last piece, e.g. index 1 of two
                            // pieces gives 5 -v; if T$ occurs more than once, only the text after
                            // the final marker is kept.
                            variant4 = _Variables["applicationtimewait"][_Variables["applicationtimewait"].GetProperty("Count") - new NumericVariant(1m)];
                            variant5 = Variant.CreateVariant(_Variables["applicationtimewait"]);
                            Variables.SetVariable(variant4, ref variant5);
                            _Variables["applicationtimewait"] = variant5;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 9, "Split Text", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            variant6 = _Variables["applicationtimewait"];
                            variant7 = null;
                            variant8 = Variant.CreateVariant(_Variables["applicationtimewait"]);
                            // Splits 5 -v again with no separator text and mode 1, and the next
                            // step keeps piece 0, so the wait is only the first part, 5, while -v
                            // stays in application.
                            TextActions.TextActions.SplitText(variant6, variant7, ref variant8, 1, 0, 1, false);
                            _Variables["applicationtimewait"] = variant8;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 10, "Set Variable", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            variant9 = _Variables["applicationtimewait"][new NumericVariant(0m)];
                            variant10 = Variant.CreateVariant(_Variables["applicationtimewait"]);
                            Variables.SetVariable(variant9, ref variant10);
                            _Variables["applicationtimewait"] = variant10;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 11, "Trim Text", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            Variant variant11 = _Variables["applicationtimewait"];
                            Variant variant12 = Variant.CreateVariant(_Variables["applicationtimewait"]);
                            // The wait is trimmed before the next step rebuilds the exact marker
                            // text from it to cut out of application.
                            TextActions.TextActions.TrimText(variant11, ref variant12, 2);
                            _Variables["applicationtimewait"] = variant12;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 12, "Replace Text", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            Variant variant13 = _Variables["application"];
                            // The text to remove is T$ followed by the trimmed wait, e.g. T$5;
                            // replacing it with empty text turns C:\Tools\app.exeT$5 -v into
                            // C:\Tools\app.exe -v and leaves any arguments after the wait in
                            // place.
                            Variant variant14 = new TextVariant("") + new TextVariant("T$") + _Variables["applicationtimewait"];
                            Variant variant15 = new TextVariant("");
                            Variant variant16 = Variant.CreateVariant(_Variables["application"]);
                            TextActions.TextActions.ReplaceText(variant13, variant14, variant15, ref variant16, false, false, false);
                            _Variables["application"] = variant16;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 13, "Else", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        }
                        else
                        {
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 14, "Set Variable", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            // Entries without the marker get a wait of 0, so the Wait step after
                            // the launch uses 0 rather than the previous entry's value.
                            Variant variant17 = new NumericVariant(0m);
                            Variant variant18 = Variant.CreateVariant(_Variables["applicationtimewait"]);
                            Variables.SetVariable(variant17, ref variant18);
                            _Variables["applicationtimewait"] = variant18;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 15, "End If", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        }
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 18, "Split Text", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant19 = _Variables["application"];
                        Variant variant20 = new TextVariant("\\");
                        Variant variant21 = Variant.CreateVariant(_Variables["applicationname"]);
                        // Splits the marker-free entry at each backslash; only the last piece is
                        // kept later, and it holds the file name plus any arguments.
                        TextActions.TextActions.SplitText(variant19, variant20, ref variant21, 2, 0, 1, false);
                        _Variables["applicationname"] = variant21;
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 20, "Set Variable", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        // Count - 1 picks the last piece; for C:\Tools\app.exe -v the pieces are
                        // C:, Tools and app.exe -v, so index 2 is taken.
                        Variant variant22 = _Variables["applicationname"][_Variables["applicationname"].GetProperty("Count") - new NumericVariant(1m)];
                        Variant variant23 = Variant.CreateVariant(_Variables["applicationname"]);
                        Variables.SetVariable(variant22, ref variant23);
                        _Variables["applicationname"] = variant23;
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 21, "Trim Text", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant24 = _Variables["applicationname"];
                        Variant variant25 = Variant.CreateVariant(_Variables["applicationname"]);
                        // The trimmed name-plus-arguments text is what the next Replace looks for
                        // in application, and it is also the text that is split into tokens
                        // further down.
                        TextActions.TextActions.TrimText(variant24, ref variant25, 2);
                        _Variables["applicationname"] = variant25;
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 25, "Replace Text", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant26 = _Variables["application"];
                        Variant variant27 = _Variables["applicationname"];
                        Variant variant28 = new TextVariant("");
                        Variant variant29 = Variant.CreateVariant(_Variables["workfolder"]);
                        // The working folder is what remains of application once the
                        // name-plus-arguments text is replaced with empty text, e.g. C:\Tools\. An
                        // entry such as app.exe with no backslash leaves an empty folder.
                        TextActions.TextActions.ReplaceText(variant26, variant27, variant28, ref variant29, false, false, false);
                        _Variables["workfolder"] = variant29;
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 26, "Trim Text", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant30 = _Variables["workfolder"];
                        Variant variant31 = Variant.CreateVariant(_Variables["workfolder"]);
                        TextActions.TextActions.TrimText(variant30, ref variant31, 2);
                        _Variables["workfolder"] = variant31;
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 29, "Split Text", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant32 = _Variables["applicationname"];
                        Variant variant33 = null;
                        Variant variant34 = Variant.CreateVariant(_Variables["applicationwithargument"]);
                        // Splits the name-plus-arguments text with no separator text and mode 1,
                        // e.g. into app.exe and -v; the If below uses its Count to decide whether
                        // anything follows the program name.
                        TextActions.TextActions.SplitText(variant32, variant33, ref variant34, 1, 0, 1, false);
                        _Variables["applicationwithargument"] = variant34;
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 30, "If", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant35;
                        Variant variant36;
                        Variant variant37;
                        Variant variant38;
                        Variant variant39;
                        Variant variant40;
                        Variant variant41;
                        Variant variant42;
                        Variant variant43;
                        Variant variant44;
                        // Mode 2 against 1 runs this branch when the split gave more than one
                        // token. Argument is emptied first, so when the branch is skipped the
                        // program runs without arguments, not with those of an earlier entry.
                        _Variables["argument"] = new TextVariant();
                        if (Conditionals.Conditionals.If(_Variables["applicationwithargument"].GetProperty("Count"), new NumericVariant(1m), 2, false))
                        {
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 33, "Replace Text", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            variant35 = _Variables["applicationname"];
                            // argument is the name-plus-arguments text with its first token
                            // replaced by empty text, e.g. app.exe -v becomes a leading space and
                            // -v, which the following Trim reduces to -v.
                            variant36 = _Variables["applicationwithargument"][new NumericVariant(0m)];
                            variant37 = new TextVariant("");
                            variant38 = Variant.CreateVariant(_Variables["argument"]);
                            TextActions.TextActions.ReplaceText(variant35, variant36, variant37, ref variant38, false, false, false);
                            _Variables["argument"] = variant38;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 34, "Trim Text", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            variant39 = _Variables["argument"];
                            variant40 = Variant.CreateVariant(_Variables["argument"]);
                            TextActions.TextActions.TrimText(variant39, ref variant40, 2);
                            _Variables["argument"] = variant40;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 37, "Set Variable", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            // applicationname is narrowed to the first token, e.g. app.exe, only
                            // after argument was taken from the longer text; in the reverse order
                            // there would be nothing left to strip the arguments from.
                            variant41 = _Variables["applicationwithargument"][new NumericVariant(0m)];
                            variant42 = Variant.CreateVariant(_Variables["applicationname"]);
                            Variables.SetVariable(variant41, ref variant42);
                            _Variables["applicationname"] = variant42;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 38, "Trim Text", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            variant43 = _Variables["applicationname"];
                            variant44 = Variant.CreateVariant(_Variables["applicationname"]);
                            TextActions.TextActions.TrimText(variant43, ref variant44, 2);
                            _Variables["applicationname"] = variant44;
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                            tries = 0;
                            OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 39, "End If", false);
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        }
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 41, "Run Application", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        try
                        {
                            Variant variant46 = _Variables["applicationname"];
                            Variant variant47 = _Variables["argument"];
                            Variant variant48 = _Variables["workfolder"];
                            Variant variant49 = null;
                            Variant variant50 = null;
                            Variant variant51 = null;
                            // Launches applicationname with argument and workfolder as built
                            // above; the three ref outputs are not stored back into any variable.
                            SystemActions.SystemActions.RunApplication(variant46, variant47, variant48, ref variant49, ref variant50, ref variant51, 0, 2, true, 10);
                        }
                        catch (ActionException)
                        {
                            // A failed launch is swallowed unless a stop was requested, so the
                            // loop still waits and goes on to the next entry instead of ending the
                            // job.
                            if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        }
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 42, "Wait", true);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        Variant variant52 = _Variables["applicationtimewait"];
                        // Waits for applicationtimewait before the next entry: the parsed value
                        // for entries with T$, and 0 for the others.
                        WaitActions.WaitActions.Wait(variant52);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                        tries = 0;
                        OnEnteringStep(nameOfFunctionUnderExecution = "RunApplication", currentActionOfJobFunction = 43, "End Loop", false);
                        if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
                    }
                }
                finally
                {
                    // Matches foreach disposal and runs both on normal completion and when a stop
                    // or error exception leaves the loop.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                if (JobStopRequestReceived) { throw new JobStoppedAbruptlyException(); }
            };

            // Main and RunApplication both run inside this call, so these handlers see every
            // exception that the steps do not catch themselves.
            try
            {
                JobFunctionsTable["Main"](false);
            }
            catch (JobStoppedAbruptlyException)
            {
                // A stop ends Execute here, without raising OnJobStopping or OnJobCompleted.
                return;
            }
            catch (ActionException ex)
            {
                // An action failure that arrives together with a stop request is treated as a stop
                // and also returns without completion events. Otherwise the action's ID, message
                // and inner exception are recorded against the last entered function and step.
                if (JobStopRequestReceived) { return; }
                errorCode = ex.ID;
                errorSource = nameOfFunctionUnderExecution;
                errorStep = currentActionOfJobFunction;
                errorMessage = ex.Message;
                exception = ex.InnerException;
            }
            catch (Exception ex)
            {
                // Any other exception is reported with code -1 and the exception itself, not its
                // inner exception, as the attached error.
                errorCode = -1;
                errorSource = nameOfFunctionUnderExecution;
                errorStep = currentActionOfJobFunction;
                errorMessage = ex.Message;
                exception = ex;
            }
            // Reached after a normal run or a recorded error; OnJobStopping fires before
            // OnJobCompleted receives the error details.
            OnJobStopping(new JobStoppingEventArgs());
            OnJobCompleted(errorCode, errorMessage, errorSource, errorStep, exception);
        }

    }
}
