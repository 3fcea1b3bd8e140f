/*
 * Tests of the Learning tab run end to end. Each test builds a window with the same fixed samples
 * in both sets, picks a method, rule generator and acceptor, starts learning and waits for the
 * background job. It then checks the log text and the files written to the working directory. Each
 * test instance gets a fresh temporary directory as its current directory, so the relative file
 * names asserted on resolve there; Dispose restores the old directory and deletes the new one. One
 * test drives a LearningSlave subclass directly instead of the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LCRA;
using Util;
using Xunit;

namespace LCRA.Tests {
    public class LearningTests : IDisposable {
        /// <summary>
        /// Saved so Dispose can restore the working directory, which is process-wide and shared
        /// with every other test.
        /// </summary>
        readonly string home = Environment.CurrentDirectory;
        /// <summary>
        /// A GUID name keeps the directories of separate instances and runs apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "lcra-" + Guid.NewGuid().ToString("N"));

        public LearningTests() {
            Directory.CreateDirectory(dir);
            // The File.Exists and File.ReadAllText checks use bare names, so they look in this
            // fresh directory.
            Environment.CurrentDirectory = dir;
        }

        public void Dispose() {
            Environment.CurrentDirectory = home;
            // Recursive delete also removes every file the learning run left behind.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Each negative has the shape of a positive with one a turned into b: the 2x2 and 2x3
        /// negatives match the first two positives, the two 3x2 ones match the third. So only the
        /// symbol b can tell the sets apart.
        /// </summary>
        static readonly string[] Positive = { "a a\na a", "a a a\na a a", "a a\na a\na a" };
        static readonly string[] Negative = { "a b\na a", "b a a\na a a", "a a\nb a\na a", "a a\na a\na b" };

        /// <summary>
        /// A window with all-a positives and negatives holding a b, in Training and in Test.
        /// </summary>
        static Form1 Window(string method, string generator, int timeLimit) {
            var form = SimulationTests.Window("");
            // Both sets get the same samples, so the measures on the test set match the training
            // set.
            foreach (var set in new[] { form.Training, form.Test }) {
                foreach (var p in Positive) set.Positive.Add(p);
                foreach (var n in Negative) set.Negative.Add(n);
            }
            form.methodCombo.SelectedItem = method;
            // Generators are picked by display text, because the items are objects whose ToString
            // gives the name.
            form.ruleGeneratorCombo.SelectedItem = form.ruleGeneratorCombo.Items.Cast<object>().First(g => g.ToString() == generator);
            form.rulesUpDown.Value = 1;
            form.timeLimitUpDown.Value = timeLimit;
            return form;
        }

        static string Learn(Form1 form) {
            // Cleared so the returned text holds only this run's log.
            form.log.Clear();
            form.Learn();
            return SimulationTests.WaitForJob(form);
        }

        [Fact]
        public void SingleSolutionSearchLoadsAutomataThatAcceptThePositives() {
            foreach (var generator in new[] { "Ordered", "(Arch 1) Complete", "(Arch 2) Single Zero", "(Arch 3) Categories" }) {
                using (var form = Window("SingleSolutionSearch", generator, 20)) {
                    // The same index is used for typeCombo below, so the test relies on both
                    // combos listing acceptor kinds in the same order.
                    for (int acceptor = 0; acceptor < 3; acceptor++) {
                        form.acceptorCombo.SelectedIndex = acceptor;
                        string log = Learn(form);
                        Assert.Contains("Solution performance: 1.000", log);
                        Assert.True(File.Exists("0_inference0_rAll_simplified.txt"), log);
                        form.automataList.SelectedIndex = 0;
                        foreach (var picture in Positive) {
                            form.pictureText.Text = picture;
                            form.log.Clear();
                            form.operationCombo.SelectedIndex = 0;
                            form.typeCombo.SelectedIndex = acceptor;
                            form.Simulate();
                            Assert.EndsWith("picture ACCEPTED", SimulationTests.WaitForJob(form));
                        }
                    }
                }
            }
        }

        [Fact]
        public void SearchStoppedByItsTimeLimitNamesFilesByTheRejectedCount() {
            using (var form = Window("SingleSolutionSearch", "(Arch 1) Complete", 1)) {
                // With this picture added there are five training negatives, one identical to a
                // positive. While that positive is accepted at most four can be rejected, so the
                // one-second search ends short of full performance and the file carries r4.
                form.Training.Negative.Add(Positive[0]);
                form.acceptorCombo.SelectedIndex = 2;
                Learn(form);
                // The message lists the directory's files, to show what was written instead.
                Assert.True(File.Exists("0_inference0_r4.txt"), string.Join(" ", Directory.GetFiles(".")));
            }
        }

        [Fact]
        public void SuccessCountCountsSolutionsUntilTheTimeLimit() {
            using (var form = Window("SuccessCount", "(Arch 1) Complete", 2)) {
                form.acceptorCombo.SelectedIndex = 2;
                // The count is read from the log line "Solutions found: N"; if the line is
                // missing, the group is empty and int.Parse throws, failing the test.
                int found = int.Parse(Regex.Match(Learn(form), @"Solutions found: (\d+)").Groups[1].Value);
                Assert.True(found > 0);
                Assert.True(File.Exists("successTime.txt"));
            }
        }

        [Fact]
        public void MultipleDataTestingMeasuresOnTheTestSet() {
            using (var form = Window("MultipleDataTesting", "(Arch 1) Complete", 10)) {
                form.acceptorCombo.SelectedIndex = 0;
                // The expected file name carries the split 1 and the test set's 3 positives and 4
                // negatives.
                form.splitUpDown.Value = 1;
                Assert.Contains("Ex=1.000", Learn(form));
                Assert.True(File.Exists("TestResults_1x(3+4).txt"));
            }
        }

        [Fact]
        public void DfsWritesTheRulesItFinds() {
            using (var form = Window("DFS", "(Arch 3) Categories", 0)) {
                form.acceptorCombo.SelectedIndex = 2;
                Assert.Contains("runtime", Learn(form));
                Assert.StartsWith("zeros: a0 b0;", File.ReadAllText("inference0.txt"));
            }
        }

        [Fact]
        public void SettingsEditorReachesTheLearners() {
            using (var form = Window("SuccessCount", "(Arch 1) Complete", 1)) {
                // SetVariable reads these two boxes; the list shows each setting as "name =
                // value".
                form.variableName.Text = "StepWidth";
                form.variableValue.Text = "3";
                form.SetVariable();
                Assert.Contains("StepWidth = 3", form.variablesList.Items.Cast<string>());
                string log = Learn(form);
                Assert.Contains("StepWidth = 3", log);
                // Settings that were not edited also appear, with the value
                // Communication.GetVariable returns.
                Assert.Contains("AllowedFailures = " + Communication.GetVariable("AllowedFailures"), form.variablesList.Items.Cast<string>());
            }
        }

        /// <summary>
        /// With one rule, clearing even the first bit of the fresh order keeps the positives from
        /// being accepted, so the branch keeps no prefix.
        /// </summary>
        class Slave : LearningSlave {
            public Slave() : base(1) {
                var parser = new InputParser();
                // ToList parses every picture now, so InputAlphabet holds all symbols of both sets
                // when it is passed on below.
                var positive = Positive.Select(parser.ParsePicture).ToList();
                var negative = Negative.Select(parser.ParsePicture).ToList();
                WeightGenerator.SetWeights(parser.InputAlphabet, new System.Collections.Generic.List<RewritingRule>());
                SetExamples(parser.InputAlphabet, positive, negative);
                Acceptor = new LCRAPNAcceptor();
                RuleGenerator = new CompleteRulesGenerator();
                InitializeRules();
            }

            public int ScoreOfSearchedBranch() {
                var branch = BitPermutation.Start(Dimension);
                ExploreBranch(branch);
                return branch.CSPSimplicity;
            }
        }

        [Fact]
        public void BranchWithNoAcceptedPrefixScoresLowest() {
            // int.MinValue is the score expected when the branch keeps nothing.
            Assert.Equal(int.MinValue, new Slave().ScoreOfSearchedBranch());
        }

        [Fact]
        public void EmptyTrainingSetIsRefused() {
            // No automata and no training samples; only the test set gets a picture.
            using (var form = SimulationTests.Window("")) {
                form.Test.Positive.Add("a");
                Assert.Contains("Training set is empty", Learn(form));
            }
        }
    }
}
