/*
 * Runs one xUnit test that shows the main form, calls its async logging and automaton-loading
 * methods from a worker thread, then pumps the UI message loop and checks the log text and the
 * single loaded automaton's id, zeros and rules.
 */
using System.Threading;
using System.Windows.Forms;
using LCRA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LCRA.Tests {
    public class WindowTests {
        [Fact]
        public void WindowOpensAndLoadsAutomatonFromWorkerThread() {
            using (var form = new Form1()) {
                form.Show();
                // Processes pending window messages so the shown form is visible before the
                // assert.
                Application.DoEvents();
                Assert.True(form.Visible);
                var thread = new Thread(() => {
                    form.SayAsync("hello from a worker");
                    form.LoadAutomatonAsync("zeros: a0 b0;\n\n* * * \r\n * a * \r\n * * * -> a0;\n\n* [a,b] * \r\n * b * \r\n * * * -> b0;\n\n", "inference 0");
                });
                thread.Start();
                thread.Join();
                // Pumps messages again after the worker ends, so UI updates posted by the async
                // calls apply before the asserts.
                Application.DoEvents();
                Assert.Contains("hello from a worker", form.log.Text);
                var automaton = Assert.IsType<StringAutomaton>(Assert.Single(form.automataList.Items));
                Assert.Equal("inference 0", automaton.id);
                Assert.Equal("a0 b0", automaton.zeros);
                // Each rule's three text rows are expected back joined by " | ", in input order.
                Assert.Equal(new[] { "* * * | * a * | * * * -> a0", "* [a,b] * | * b * | * * * -> b0" },
                    automaton.stringRules.ConvertAll(r => r.ToString()));
            }
        }
    }
}
