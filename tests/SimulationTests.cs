/*
 * Tests of the Automata tab: rule entry, simulation in each acceptor type and under Intersection,
 * Union and single-automaton modes, replay of an accepting run, saving and loading, and refusal of
 * cyclic rules. Window and WaitForJob are shared with LearningTests. Window fills automataList
 * directly. WaitForJob pumps the message loop until the background worker stops, because the
 * worker's events post the results to the log on this thread.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LCRA;
using Xunit;

namespace LCRA.Tests {
    public class SimulationTests {
        /// <summary>
        /// Shows a window holding automata given as (id, zeros, rules) and the picture.
        /// </summary>
        internal static Form1 Window(string picture, params string[][] automata) {
            // Set before any job starts, so BackgroundWorker posts ProgressChanged and
            // RunWorkerCompleted to this thread, where WaitForJob's DoEvents runs them.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new Form1();
            form.Show();
            foreach (var a in automata) {
                // Each array holds id, zeros, then rule lines parsed by StringRule.Parse.
                var automaton = new StringAutomaton(a[0]) { zeros = a[1] };
                automaton.stringRules.AddRange(a.Skip(2).Select(StringRule.Parse));
                form.automataList.Items.Add(automaton);
            }
            form.pictureText.Text = picture;
            return form;
        }

        internal static string WaitForJob(Form1 form) {
            // A do-while pumps messages at least once, then polls every 5 ms until the worker
            // stops.
            do {
                Application.DoEvents();
                Thread.Sleep(5);
            } while (form.backgroundWorker.IsBusy);
            // One last pump handles any messages still queued after the worker stops.
            Application.DoEvents();
            return form.log.Text.Trim();
        }

        /// <summary>
        /// Rules are 3x3 neighbourhoods read row by row, as the saved form "* * * | * a * | * * *"
        /// below shows. OnlyA rewrites a centre a to 0; AOrB rewrites a centre a or b.
        /// </summary>
        static readonly string[] OnlyA = { "A", "0", "* * * * a * * * * -> 0" };
        static readonly string[] AOrB = { "B", "0", "* * * * [a,b] * * * * -> 0" };

        static string Simulate(Form1 form, object type, string operation) {
            form.log.Clear();
            form.typeCombo.SelectedItem = type;
            // Operations are picked by display text, like the generators in LearningTests.
            form.operationCombo.SelectedItem = form.operationCombo.Items.Cast<object>().First(o => o.ToString() == operation);
            form.Simulate();
            return WaitForJob(form);
        }

        [Fact]
        public void MalformedRuleIsRefused() {
            using (var form = Window("a", OnlyA)) {
                form.automataList.SelectedIndex = 0;
                // Only four symbols stand before the arrow instead of nine, so parsing fails and
                // the list keeps its single rule.
                form.ruleText.Text = "* * * a -> 0";
                form.AddRule();
                Assert.Single(((StringAutomaton)form.automataList.Items[0]).stringRules);
                Assert.Contains("Malformed rule", form.log.Text);
            }
        }

        /// <summary>
        /// Keeps the debug assertions that fail, which a Windows debug build would stop at.
        /// </summary>
        class FailedAsserts : TraceListener {
            public List<string> Messages = new List<string>();
            /// <summary>
            /// Only Fail is recorded; ordinary trace output is dropped.
            /// </summary>
            public override void Fail(string message, string detailMessage) { Messages.Add(message); }
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
        }

        [Fact]
        public void AutomatonAcceptsItsLanguageOnlyInEachMode() {
            var asserts = new FailedAsserts();
            // The listener collection is global, so it is added here and removed after the form is
            // disposed; any failed assertion raised during the runs then fails the Empty check.
            Trace.Listeners.Add(asserts);
            using (var form = Window("", OnlyA)) {
                form.automataList.SelectedIndex = 0;
                foreach (var type in form.typeCombo.Items) {
                    // An all-a 2x3 picture is accepted; the same picture with a b in the middle is
                    // rejected.
                    form.pictureText.Text = "a a a\na a a";
                    Assert.EndsWith("picture ACCEPTED", Simulate(form, type, "Selected automaton only"));
                    form.pictureText.Text = "a a a\na b a";
                    Assert.EndsWith("picture REJECTED", Simulate(form, type, "Selected automaton only"));
                }
            }
            Trace.Listeners.Remove(asserts);
            Assert.Empty(asserts.Messages);
        }

        [Fact]
        public void CombinationsJoinTheAutomata() {
            using (var form = Window("a b\na a", OnlyA, AOrB)) {
                // Picture "a b\na a": A accepts only a, so the intersection rejects, while B
                // accepts a or b, so the union accepts.
                Assert.EndsWith("Intersection: picture REJECTED", Simulate(form, form.typeCombo.Items[2], "Intersection"));
                Assert.EndsWith("Union: picture ACCEPTED", Simulate(form, form.typeCombo.Items[2], "Union"));
                form.automataList.SelectedIndex = 1;
                string log = Simulate(form, form.typeCombo.Items[2], "Selected automaton only");
                // With only B selected, no line for A appears in the log.
                Assert.DoesNotContain("A (DLCRA)", log);
                Assert.EndsWith("Selected automaton only: picture ACCEPTED", log);
            }
        }

        [Fact]
        public void ReplayStepsThroughAnAcceptingComputation() {
            using (var form = Window("a a\na a", OnlyA)) {
                form.automataList.SelectedIndex = 0;
                Simulate(form, form.typeCombo.Items[0], "Selected automaton only");
                Assert.True(form.Visualiser.Initialized);
                // The 2x2 all-a picture has four a cells, each rewritten once: 4 steps, states 0
                // to 4, and a trackbar maximum to match.
                Assert.Equal(4, form.Visualiser.Length);
                Assert.Equal(4, form.stepTrack.Maximum);
                for (int step = 0; step <= 4; step++) {
                    Assert.NotNull(form.Visualiser.GetState(step));
                }
                // Moving the trackbar calls ShowStep through ValueChanged, which fills the step
                // label.
                form.stepTrack.Value = 4;
                Assert.Contains("used rule", form.stepLabel.Text);
            }
            // Automaton Z has no rules and the picture is already all zeros, so it is accepted
            // with no steps, yet state 0 must still exist in every type.
            using (var form = Window("0 0", new[] { "Z", "0" })) {
                form.automataList.SelectedIndex = 0;
                foreach (var type in form.typeCombo.Items) {
                    Assert.EndsWith("picture ACCEPTED", Simulate(form, type, "Selected automaton only"));
                    Assert.NotNull(form.Visualiser.GetState(0));
                }
            }
        }

        [Fact]
        public void SavedAutomatonLoadsBackAndOtherTextIsRefused() {
            // The file name saved.txt becomes the loaded automaton's id "saved".
            string path = Path.Combine(Path.GetTempPath(), "saved.txt"), other = Path.GetTempFileName();
            using (var form = Window("", new[] { "A", "a0 b0", "* * * * a * * * * -> a0", "* [a,b] * * b * * * * -> b0" })) {
                form.automataList.SelectedIndex = 0;
                form.SaveAutomaton(path);
                form.LoadAutomaton(path);
                var loaded = (StringAutomaton)form.automataList.Items[1];
                Assert.Equal("saved", loaded.id);
                Assert.Equal("a0 b0", loaded.zeros);
                // Rules come back in row form, with | between the three rows.
                Assert.Equal(new[] { "* * * | * a * | * * * -> a0", "* [a,b] * | * b * | * * * -> b0" },
                    loaded.stringRules.ConvertAll(r => r.ToString()));
                File.WriteAllText(other, "a a a\na b a\n");
                // A plain picture is not an automaton, so the list keeps two entries.
                form.LoadAutomaton(other);
                Assert.Equal(2, form.automataList.Items.Count);
                Assert.Contains("is not an automaton", form.log.Text);
            }
            File.Delete(path);
            File.Delete(other);
        }

        [Fact]
        public void CyclicRulesAreReportedAndNotRun() {
            // a becomes b and b becomes a, so the rules loop; even in Union mode C is reported and
            // never simulated.
            using (var form = Window("a", new[] { "C", "0", "* * * * a * * * * -> b", "* * * * b * * * * -> a" })) {
                string log = Simulate(form, form.typeCombo.Items[2], "Union");
                Assert.Contains("C: the rules rewrite in a cycle", log);
                Assert.DoesNotContain("C (DLCRA)", log);
            }
        }
    }
}
