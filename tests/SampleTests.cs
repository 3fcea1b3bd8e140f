/*
 * Tests of sample handling: generating into the chosen set, refusing ragged pictures, and the SAT
 * generator's parameter round trip and picture sizes. ListCollector stands in for the form's
 * sample store, so the generators run without a window.
 */
using System.Collections.Generic;
using System.Linq;
using LCRA;
using Xunit;

namespace LCRA.Tests {
    public class SampleTests {
        class ListCollector : Collector<string> {
            public List<string> Positive = new List<string>(), Negative = new List<string>();
            /// <summary>
            /// New items go to Positive and existing ones to Negative; the tests below only need
            /// every picture gathered, not which list it landed in.
            /// </summary>
            public void CollectNew(string item) { Positive.Add(item); }
            public void CollectExisting(string item) { Negative.Add(item); }
        }

        [Fact]
        public void GenerateFillsTheChosenSetOnly() {
            using (var form = new Form1()) {
                // Index 1 selects the Test set, as the assertions show; Training must stay empty.
                form.setChooser.SelectedIndex = 1;
                form.generatorCombo.SelectedIndex = 2;
                form.countUpDown.Value = 3;
                form.Generate();
                // n = 3 gave 3 positives and 3 negatives, so the count applies to each kind.
                Assert.Equal(3, form.Test.Positive.Count);
                Assert.Equal(3, form.Test.Negative.Count);
                Assert.Empty(form.Training.Positive);
            }
        }

        [Fact]
        public void EveryGeneratorMakesRectangularPictures() {
            var collector = new ListCollector();
            foreach (var generator in ExampleGenerator.GetGenerators(collector)) {
                // The SAT generator takes vars and clauses ranges; the others take a size range.
                generator.Parameters = generator is SATGenerator ? "vars 3-5 clauses 4-6" : "size 4-6";
                generator.Run(100);
                foreach (var picture in collector.Positive.Concat(collector.Negative)) {
                    var parsed = new InputParser().ParsePicture(picture);
                    // A null or empty parse counts as ragged, and the message shows the offending
                    // picture.
                    Assert.True(parsed != null && parsed.Length > 0, generator + " made a ragged picture:\n" + picture);
                }
                // Cleared after each generator, so a failure names the generator that made the
                // picture.
                collector.Positive.Clear();
                collector.Negative.Clear();
            }
        }

        [Fact]
        public void RaggedPictureIsRefused() {
            using (var form = new Form1()) {
                form.pictureText.Text = "a b\na";
                form.AddSample(true);
                Assert.Empty(form.Training.Positive);
                Assert.Contains("Not a picture", form.log.Text);
            }
        }

        [Fact]
        public void SatRangeIsTheOneGeneratedAndReadBack() {
            var collector = new ListCollector();
            var sat = new SATGenerator(collector);
            Assert.Equal("vars 3-15 clauses 5-20", sat.Parameters);
            sat.Parameters = "vars 3-5 clauses 4-6";
            // Writing back what was read must keep the text, so the getter formats exactly what
            // the setter parses.
            sat.Parameters = sat.Parameters;
            Assert.Equal("vars 3-5 clauses 4-6", sat.Parameters);
            sat.Run(200);
            var sizes = collector.Positive.Concat(collector.Negative).Select(p => new InputParser().ParsePicture(p));
            // Columns follow the vars range and rows the clauses range: 4 clauses over 3 vars give
            // a picture 4 rows by 3 columns.
            Assert.All(sizes, p => Assert.InRange(p.GetLength(1), 3, 5));
            Assert.All(sizes, p => Assert.InRange(p.GetLength(0), 4, 6));
        }
    }
}
