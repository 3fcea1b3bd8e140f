/*
 * Handles the whole interactive workflow: picture samples and automata are edited as text, then
 * simulated or learned from. Samples stay as raw strings in the two StringDataSets, which are
 * bound through BindingLists to the positive and negative lists. Automata stay as StringAutomaton
 * text until Simulate or Learn parses them with an InputParser, sets symbol weights with
 * WeightGenerator and hands the parsed data to a background job. RunInBackground starts at most
 * one job; the job reaches the window only through the BeginInvoke-based members, and
 * RunWorkerCompleted then refreshes the variables list and the step slider from the Visualiser.
 * The form also passes itself to the example generators and, as a Collector<string>, files new
 * items as positive and existing ones as negative in the chosen set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LCRA;
using CSP;
using Util;
using Threading;

namespace LCRA {
    /// <summary>
    /// The main window: sample sets, automata and their simulation, and learning. Long jobs run on
    /// the one BackgroundWorker; the *Async members may be called from any thread.
    /// </summary>
    partial class Form1 : Form, Collector<string> {
        /// <summary>
        /// Each set holds picture texts, not parsed pictures; CurrentSet decides which one the
        /// sample lists show and which one AddSample and the generators write to.
        /// </summary>
        internal StringDataSet Training = new StringDataSet(), Test = new StringDataSet();
        /// <summary>
        /// Simulate passes this to every LCRASimulator run, and after each job its Length becomes
        /// the maximum of the step slider.
        /// </summary>
        internal ComputationVisualiser Visualiser = new ComputationVisualiser(24);
        /// <summary>
        /// Appended after the ForemanMode names in methodCombo; Learn compares the chosen text with
        /// it to pick DFSLearner instead of LearningMaster.
        /// </summary>
        const string DFS = "DFS";
        /// <summary>
        /// newline splits sample texts into rows for display; space splits an automaton's
        /// zero-symbol list.
        /// </summary>
        static char[] newline = { '\r', '\n' }, space = { ' ' };
        /// <summary>
        /// The list box the user last picked a sample in, so the remove button knows which list to
        /// delete from; it stays null until the first pick.
        /// </summary>
        ListBox sampleList;

        public Form1() {
            InitializeComponent();
            // The logger is installed first so that any message raised while the combos are filled
            // already reaches the log box.
            Communication.Processor = new TextBoxLogger(log, statusLabel, progressBar);
            setChooser.Items.AddRange(new object[] { "Training", "Test" });
            generatorCombo.Items.AddRange(ExampleGenerator.GetGenerators(this).ToArray());
            typeCombo.Items.AddRange(Enum.GetValues(typeof(AutomatonType)).Cast<object>().ToArray());
            operationCombo.Items.AddRange(new object[] { new BooleanSingleSelected(), new BooleanAnd(), new BooleanOr() });
            ruleGeneratorCombo.Items.AddRange(new object[] { new OrderedRulesGenerator(), new CompleteRulesGenerator(),
                new SingleZeroRulesGenerator(), new TwoDRulesGenerator() });
            acceptorCombo.Items.AddRange(new object[] { new LCRAPNAcceptor(), new CPLCRAPNAcceptor(), new DLCRAPNAcceptor() });
            // The method combo holds the enum names as strings; Learn turns the chosen name back
            // into a ForemanMode with Enum.Parse.
            methodCombo.Items.AddRange(Enum.GetNames(typeof(LearningMaster.ForemanMode)));
            methodCombo.Items.Add(DFS);
            // Selecting index 0 everywhere means that no later cast of SelectedItem, as in
            // Simulate or Learn, meets a null choice.
            foreach (var combo in new[] { setChooser, generatorCombo, typeCombo, operationCombo, ruleGeneratorCombo, acceptorCombo, methodCombo }) {
                combo.SelectedIndex = 0;
            }
            ShowVariables();
        }

        internal StringDataSet CurrentSet {
            // Index 1 is Test; every other index, including -1 for no choice, falls back to
            // Training.
            get { return setChooser.SelectedIndex == 1 ? Test : Training; }
        }

        StringAutomaton SelectedAutomaton {
            // Null when nothing is selected or the item is not a StringAutomaton, and most
            // automaton actions check for that.
            get { return automataList.SelectedItem as StringAutomaton; }
        }

        #region Members called from worker threads
        public void SayAsync(string msg) {
            // BeginInvoke queues the call on the UI thread and returns at once, so a worker thread
            // never waits for the window.
            BeginInvoke((Action)(() => Communication.Say(msg)));
        }

        public void SetStatusAsync(int pc, string status) {
            BeginInvoke((Action)(() => {
                statusLabel.Text = status;
                ShowProgress(pc);
            }));
        }

        /// <summary>
        /// pc is -1 when there is no percentage to show, as for a search without a time limit.
        /// </summary>
        void ShowProgress(int pc) {
            // A negative pc gives a moving marquee, and the value is clamped to 0..100 so the bar
            // never gets a value outside that range: -1 becomes 0 and 130 becomes 100.
            progressBar.Style = pc < 0 ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
            progressBar.Value = Math.Max(0, Math.Min(100, pc));
        }

        public void RemoveAllAutomataAsync() {
            BeginInvoke((Action)(() => automataList.Items.Clear()));
        }

        /// <summary>
        /// text is what AbstractLearner.OutputRules writes: "zeros: a b;" and then rules, each ended
        /// by ';'.
        /// </summary>
        public void LoadAutomatonAsync(string text, string id) {
            // Parsing happens on the UI thread, so a refusal message from AddAutomaton is written
            // from there as well.
            BeginInvoke((Action)(() => AddAutomaton(text, id)));
        }

        /// <summary>
        /// Refuses, with a message, text that does not start with "zeros:" or holds a rule that
        /// StringRule.Parse refuses.
        /// </summary>
        void AddAutomaton(string text, string id) {
            var automaton = new StringAutomaton(id);
            // The text before the first ';' is the zeros part and every later part is one rule;
            // blank parts, such as the one after the last ';' or the blank lines SaveAutomaton
            // writes, are skipped.
            string[] parts = text.Split(';');
            var rules = parts.Skip(1).Where(p => p.Trim().Length > 0).Select(StringRule.Parse).ToList();
            // The automaton is added only when every part is valid. For example, "zeros: 0 1;"
            // followed by one nine-token rule ending in ';' gives zeros "0 1" and a list with that
            // single rule.
            if (!parts[0].Trim().StartsWith("zeros:") || rules.Contains(null)) {
                Communication.Say(id + " is not an automaton: it needs \"zeros: ...;\" and then rules, each ended by ';'.");
                return;
            }
            automaton.zeros = parts[0].Trim().Substring("zeros:".Length).Trim();
            automaton.stringRules.AddRange(rules);
            automataList.Items.Add(automaton);
        }
        #endregion

        void RunInBackground(Action<BackgroundWorkerSupervisor> job) {
            // RunWorkerAsync throws while a job is running, so a second request is refused with a
            // message instead.
            if (backgroundWorker.IsBusy) {
                Communication.Say("A job is still running; cancel it or wait for it to end.");
                return;
            }
            backgroundWorker.RunWorkerAsync(job);
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
            ((Action<BackgroundWorkerSupervisor>)e.Argument)(new BackgroundWorkerSupervisor(backgroundWorker, this));
            // Marking the result as cancelled when a cancel was requested makes RunWorkerCompleted
            // report "Cancelled" instead of "Done".
            e.Cancel = backgroundWorker.CancellationPending;
        }

        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            ShowProgress(e.ProgressPercentage);
        }

        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Any exception thrown by the job arrives here as e.Error, on the UI thread.
            if (e.Error != null) {
                Communication.Say("Error: " + e.Error.Message);
            }
            ShowProgress(0);
            statusLabel.Text = e.Cancelled ? "Cancelled" : "Done";
            // The job may have read or stored variables through Communication, so the list is
            // rebuilt before the slider is reset to step 0 of the new visualisation.
            ShowVariables();
            stepTrack.Maximum = Visualiser.Initialized ? Visualiser.Length : 0;
            stepTrack.Value = 0;
            ShowStep();
        }

        void cancelButton_Click(object sender, EventArgs e) {
            // This only raises CancellationPending; the running job stops only where it checks its
            // supervisor.
            backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Returns null, and says why, for an empty picture or one whose rows differ in length.
        /// </summary>
        static Symbol[,] ParsePicture(InputParser parser, string text) {
            // Blank or whitespace-only text is refused without calling the parser.
            var picture = string.IsNullOrWhiteSpace(text) ? null : parser.ParsePicture(text);
            if (picture == null) {
                Communication.Say("Not a picture: it needs at least one row, and the same number of symbols in every row.");
            }
            return picture;
        }

        #region Samples
        void setChooser_SelectedIndexChanged(object sender, EventArgs e) {
            // Rebinding to the chosen set's BindingLists makes later adds and removals show at
            // once.
            positiveList.DataSource = CurrentSet.Positive;
            negativeList.DataSource = CurrentSet.Negative;
        }

        void sampleList_Format(object sender, ListControlConvertEventArgs e) {
            // Shows a multi-row picture on one line. For example, "a b\r\n c d" becomes "a b | c
            // d".
            e.Value = string.Join(" | ", ((string)e.ListItem).Split(newline, StringSplitOptions.RemoveEmptyEntries).Select(row => row.Trim()));
        }

        void sampleList_SelectedIndexChanged(object sender, EventArgs e) {
            var list = (ListBox)sender;
            // Only a choice of the user's; binding and adding also move the selection.
            if (list.Focused && list.SelectedItem != null) {
                // Remembering the list lets the remove button delete from the list the user picked
                // in.
                sampleList = list;
                pictureText.Text = (string)list.SelectedItem;
            }
        }

        internal void AddSample(bool positive) {
            // The trimmed text is stored as it is; it is parsed only to check it, with a parser
            // that is then thrown away.
            string text = pictureText.Text.Trim();
            if (ParsePicture(new InputParser(), text) != null) {
                (positive ? CurrentSet.Positive : CurrentSet.Negative).Add(text);
            }
        }

        void removeSampleButton_Click(object sender, EventArgs e) {
            if (sampleList != null && sampleList.SelectedIndex >= 0) {
                ((BindingList<string>)sampleList.DataSource).RemoveAt(sampleList.SelectedIndex);
            }
        }

        void clearSamplesButton_Click(object sender, EventArgs e) {
            CurrentSet.Positive.Clear();
            CurrentSet.Negative.Clear();
        }

        void generatorCombo_SelectedIndexChanged(object sender, EventArgs e) {
            generatorParameters.Text = ((ExampleGenerator)generatorCombo.SelectedItem).Parameters;
        }

        internal void Generate() {
            var generator = (ExampleGenerator)generatorCombo.SelectedItem;
            // The text is set and then read back, so the box shows the parameters as the generator
            // kept them.
            generator.Parameters = generatorParameters.Text;
            generatorParameters.Text = generator.Parameters;
            // The generator runs on the UI thread, and its items arrive through CollectNew and
            // CollectExisting.
            generator.Run((int)countUpDown.Value);
        }

        public void CollectNew(string item) {
            // Items a generator reports as new become positive samples of the current set.
            CurrentSet.Positive.Add(item);
        }

        public void CollectExisting(string item) {
            // Items a generator reports as existing become negative samples of the current set.
            CurrentSet.Negative.Add(item);
        }
        #endregion

        #region Automata and simulation
        void newAutomatonButton_Click(object sender, EventArgs e) {
            // Add returns the new index, so the new automaton is selected and its empty rule list
            // is shown.
            automataList.SelectedIndex = automataList.Items.Add(new StringAutomaton(automatonId.Text.Trim()));
        }

        void removeAutomatonButton_Click(object sender, EventArgs e) {
            automataList.Items.Remove(SelectedAutomaton);
        }

        /// <summary>
        /// Writes the selected automaton in the form that AbstractLearner.OutputRules writes.
        /// </summary>
        internal void SaveAutomaton(string path) {
            if (SelectedAutomaton == null) {
                Communication.Say("Select or create an automaton first.");
                return;
            }
            var sb = new StringBuilder();
            // The output has the layout AddAutomaton reads back: the zeros line ends in ';', and
            // each rule follows a blank line and ends in ';'.
            sb.AppendLine("zeros: " + SelectedAutomaton.zeros + ";");
            foreach (var rule in SelectedAutomaton.stringRules) {
                sb.AppendLine();
                sb.AppendLine(rule.ToOutputString() + ";");
            }
            File.WriteAllText(path, sb.ToString());
        }

        internal void LoadAutomaton(string path) {
            AddAutomaton(File.ReadAllText(path), Path.GetFileNameWithoutExtension(path));
        }

        void saveAutomatonButton_Click(object sender, EventArgs e) {
            // With no selection, no dialog is opened and SaveAutomaton(null) only reports that an
            // automaton must be selected; with a selection, it saves only when the dialog is
            // confirmed.
            string path = SelectedAutomaton == null ? null : PickFile(new SaveFileDialog { FileName = SelectedAutomaton.id });
            if (SelectedAutomaton == null || path != null) {
                SaveAutomaton(path);
            }
        }

        void loadAutomatonButton_Click(object sender, EventArgs e) {
            string path = PickFile(new OpenFileDialog());
            if (path != null) {
                LoadAutomaton(path);
            }
        }

        static string PickFile(FileDialog dialog) {
            // The dialog is disposed when it closes; null means the user cancelled.
            using (dialog) {
                dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        void automataList_SelectedIndexChanged(object sender, EventArgs e) {
            rulesList.Items.Clear();
            // Setting the text also fires zerosText_TextChanged, which writes the same value back
            // to the automaton.
            zerosText.Text = SelectedAutomaton == null ? "" : SelectedAutomaton.zeros;
            if (SelectedAutomaton != null) {
                rulesList.Items.AddRange(SelectedAutomaton.stringRules.ToArray());
            }
        }

        void zerosText_TextChanged(object sender, EventArgs e) {
            // Edits go straight into the selected automaton, so the next save or simulation uses
            // them.
            if (SelectedAutomaton != null) {
                SelectedAutomaton.zeros = zerosText.Text;
            }
        }

        internal void AddRule() {
            // The rule is parsed before the checks so both failure messages can be chosen in one
            // place.
            var rule = StringRule.Parse(ruleText.Text);
            if (SelectedAutomaton == null) {
                Communication.Say("Select or create an automaton first.");
            }
            else if (rule == null) {
                Communication.Say("Malformed rule: nine pattern tokens, then -> and the result, e.g. * * * * a * * * * -> 0");
            }
            else {
                SelectedAutomaton.stringRules.Add(rule);
                rulesList.Items.Add(rule);
            }
        }

        void removeRuleButton_Click(object sender, EventArgs e) {
            if (SelectedAutomaton != null && rulesList.SelectedItem != null) {
                // StringRule does not override Equals, so this removes the selected instance
                // itself.
                SelectedAutomaton.stringRules.Remove((StringRule)rulesList.SelectedItem);
                rulesList.Items.Remove(rulesList.SelectedItem);
            }
        }

        /// <summary>
        /// Each automaton gets its own parser: zero symbols first, then rules and picture, then the
        /// weights of every symbol met.
        /// </summary>
        internal void Simulate() {
            var operation = (BooleanOperation)operationCombo.SelectedItem;
            var type = (AutomatonType)typeCombo.SelectedItem;
            bool verbose = verboseCheck.Checked;
            var automata = automataList.Items.Cast<StringAutomaton>().ToList();
            var single = operation as BooleanSingleSelected;
            // With BooleanSingleSelected, only the selected automaton is run; with nothing
            // selected, the list ends up empty and the run is refused below.
            if (single != null) {
                single.SelectedResult = SelectedAutomaton;
                automata = automata.Where(a => a == SelectedAutomaton).ToList();
            }
            if (automata.Count == 0) {
                Communication.Say("No automaton to run.");
                return;
            }
            // Everything is parsed on the UI thread, so the job captures only prepared pictures
            // and rules. A picture that fails to parse stops the whole simulation before any job
            // starts.
            var runs = new List<Tuple<StringAutomaton, Symbol[,], List<RewritingRule>>>();
            foreach (var automaton in automata) {
                var parser = new InputParser();
                parser.SetZeroSymbols(automaton.zeros.Split(space, StringSplitOptions.RemoveEmptyEntries));
                var rules = automaton.stringRules.Select(parser.ParseRule).ToList();
                var picture = ParsePicture(parser, pictureText.Text);
                if (picture == null) {
                    return;
                }
                // An automaton whose rules fail the weight check is skipped with a message, while
                // the other automata still run.
                if (WeightGenerator.SetWeights(parser.InputAlphabet, rules)) {
                    runs.Add(Tuple.Create(automaton, picture, rules));
                }
                else {
                    Communication.Say(automaton + ": the rules rewrite in a cycle, so the automaton is not run.");
                }
            }
            RunInBackground(supervisor => {
                // The operation is reset first so that results of an earlier simulation do not
                // carry over; once Join returns true, the remaining automata are not run.
                operation.Reset();
                foreach (var run in runs) {
                    bool accepted = new LCRASimulator(supervisor).Run(run.Item2, run.Item3, type, verbose, Visualiser);
                    supervisor.Say(string.Format("{0} ({1}): {2}", run.Item1, type, accepted ? "accepted" : "rejected"));
                    if (operation.Join(accepted)) {
                        break;
                    }
                }
                supervisor.Say(string.Format("{0}: picture {1}", operation, operation.Result ? "ACCEPTED" : "REJECTED"));
            });
        }

        void ShowStep() {
            // The slider position picks the state image and the step text; both stay empty until a
            // simulation has filled the visualiser.
            statePicture.Image = Visualiser.Initialized ? Visualiser.GetState(stepTrack.Value) : null;
            stepLabel.Text = Visualiser.Initialized ? Visualiser.GetStep(stepTrack.Value) : "";
            statePicture.Refresh();
        }
        #endregion

        #region Learning
        void ShowVariables() {
            variablesList.Items.Clear();
            foreach (var name in Communication.VariableList) {
                variablesList.Items.Add(name + " = " + Communication.GetVariable(name));
            }
        }

        void variablesList_SelectedIndexChanged(object sender, EventArgs e) {
            if (variablesList.SelectedItem != null) {
                // The split stops at the first " = ", so a value that itself holds " = " stays
                // whole: "a = b = c" gives name "a" and value "b = c".
                string[] pair = variablesList.SelectedItem.ToString().Split(new[] { " = " }, 2, StringSplitOptions.None);
                variableName.Text = pair[0];
                variableValue.Text = pair[1];
            }
        }

        internal void SetVariable() {
            Communication.SetVariable(variableName.Text.Trim(), variableValue.Text.Trim());
            ShowVariables();
        }

        /// <summary>
        /// Training and Test pictures share one parser, so one symbol has one ID in both; the
        /// parsed symbols get their weights as after every parse.
        /// </summary>
        internal void Learn() {
            if (Training.Positive.Count + Training.Negative.Count == 0) {
                Communication.Say("The Training set is empty: add or generate pictures first.");
                return;
            }
            var parser = new InputParser();
            Func<IEnumerable<string>, Symbol[][,]> parse = pictures => pictures.Select(parser.ParsePicture).ToArray();
            var positive = parse(Training.Positive);
            var negative = parse(Training.Negative);
            var testPositive = parse(Test.Positive);
            var testNegative = parse(Test.Negative);
            // No rules are given here, so the weights depend only on the parsed alphabet.
            WeightGenerator.SetWeights(parser.InputAlphabet, new List<RewritingRule>());
            // Control values are read here on the UI thread, because the job below runs on the
            // worker thread.
            int k = (int)rulesUpDown.Value;
            var generator = (RuleBitmapGenerator)ruleGeneratorCombo.SelectedItem;
            var acceptor = (PNAcceptor)acceptorCombo.SelectedItem;
            string method = (string)methodCombo.SelectedItem;
            var master = new LearningMaster();
            master.IntersectionSize = (int)intersectionUpDown.Value;
            master.Split = (int)splitUpDown.Value;
            master.TimeLimit = (int)timeLimitUpDown.Value;
            RunInBackground(supervisor => {
                // The DFS path gets only the Training pictures; the Test pictures go only to
                // LearningMaster.
                if (method == DFS) {
                    var learner = new DFSLearner(k, supervisor);
                    learner.SetExamples(parser.InputAlphabet, positive, negative);
                    learner.Acceptor = acceptor;
                    learner.RuleGenerator = generator;
                    learner.Run(k);
                    return;
                }
                master.Mode = (LearningMaster.ForemanMode)Enum.Parse(typeof(LearningMaster.ForemanMode), method);
                master.RuleGenerator = generator;
                master.Acceptor = acceptor;
                master.SetExamples(parser.InputAlphabet, positive, negative);
                master.SetTest(testPositive, testNegative);
                master.RunDiggers(k, supervisor, this);
            });
        }
        #endregion
    }

    internal class StringDataSet {
        /// <summary>
        /// BindingList raises change events, so the list boxes bound to these lists update on every
        /// add and remove.
        /// </summary>
        public BindingList<string> Positive = new BindingList<string>();
        public BindingList<string> Negative = new BindingList<string>();
    }

    /// <summary>
    /// The pattern is stored as three rows of three tokens joined by CRLF, with the result as a
    /// separate token.
    /// </summary>
    public class StringRule {
        public string pat;
        public string res;

        public StringRule(string p, string r) {
            pat = p;
            res = r;
        }

        public override string ToString() {
            // A one-line form for list boxes, with rows joined by " | ".
            return pat.Replace("\r\n", " | ") + " -> " + res;
        }

        public string ToOutputString() {
            // Keeps the CRLF rows, for the file that SaveAutomaton writes.
            return pat + " -> " + res;
        }

        static char[] delim = { ' ', '\n', '\r' };

        public static StringRule Parse(string str) {
            // Spaces and line breaks both separate tokens, so a rule may be written on one line or
            // on three.
            string[] args = str.Split(delim, StringSplitOptions.RemoveEmptyEntries);
            // Exactly eleven tokens are needed, and the tenth must be "->". For example, "a b c d
            // e f g h i -> x" gives pattern "a b c\r\nd e f\r\ng h i" and result "x".
            if (args.Length != 11 || !args[9].Equals("->")) {
                return null;
            }
            return new StringRule(string.Format("{0} {1} {2}\r\n{3} {4} {5}\r\n{6} {7} {8}", args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]), args[10]);
        }
    }

    internal class StringAutomaton {
        public string id;
        public List<StringRule> stringRules = new List<StringRule>();
        /// <summary>
        /// A space-separated list of zero symbols, which Simulate splits and passes to the parser;
        /// new automata start with "0".
        /// </summary>
        public string zeros = "0";

        public StringAutomaton(string id) {
            this.id = id;
        }

        public override string ToString() {
            return id;
        }
    }
}
