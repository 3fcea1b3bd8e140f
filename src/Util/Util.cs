/*
 * Communication keeps named string settings that every thread shares behind a lock on the
 * dictionary, and passes messages to whichever MessageProcessor is installed. Its numeric getters
 * store the default for a missing or unparsable name, so that name then shows up in the variables
 * list. TextBoxLogger appends messages to a text box, and DevNull drops them. RandomVariable keeps
 * a count, a sum and a sum of squares, from which it derives mean, variance and standard
 * deviation, and merges two accumulators by adding those totals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LCRA;
using System.Windows.Forms;
using System.IO;

namespace Util {
    class Communication {
        protected static Dictionary<string, string> Variables = new Dictionary<string, string>();
        public static MessageProcessor Processor = null;

        public static void SetVariable(string name, string value) {
            lock (Variables) {
                Variables[name] = value;
            }
        }

        public static IEnumerable<string> VariableList {
            get {
                lock (Variables) {
                    // A copy of the keys is returned, so callers can enumerate it outside the
                    // lock.
                    return new List<string>(Variables.Keys);
                }
            }
        }

        /// <summary>
        /// Unlike the numeric getters, this read does not store the default.
        /// </summary>
        public static string GetVariable(string name, string def = "NA") {
            lock (Variables) {
                if (!Variables.ContainsKey(name)) {
                    return def;
                }
                return Variables[name];
            }
        }

        public static int GetInt(string name, int def = 0) {
            int val;
            lock (Variables) {
                // A missing name is stored with the default, and an unparsable value is
                // overwritten with it. For example, "x" holding "abc" and GetInt("x", 5) stores
                // "5" and returns 5.
                if (!Variables.ContainsKey(name)) {
                    Variables.Add(name, def.ToString());
                }
                if (int.TryParse(Variables[name], out val)) {
                    return val;
                }
                Variables[name] = def.ToString();
                return def;
            }
        }

        public static double GetDouble(string name, double def = 0.0) {
            double val;
            lock (Variables) {
                if (!Variables.ContainsKey(name)) {
                    Variables.Add(name, def.ToString());
                }
                // double.TryParse and def.ToString both use the current culture, so a stored
                // default parses back.
                if (double.TryParse(Variables[name], out val)) {
                    return val;
                }
                Variables[name] = def.ToString();
                return def;
            }
        }

        public static string ListVariables() {
            StringBuilder sb = new StringBuilder();
            lock (Variables) {
                foreach (var pair in Variables) {
                    sb.AppendLine(string.Format("{0} = {1}", pair.Key, pair.Value));
                }
            }
            // TrimEnd drops the newline after the last pair.
            return sb.ToString().TrimEnd();
        }

        public static void Say(string what) {
            // With no Processor installed, the message is dropped.
            if (Processor != null) {
                Processor.Process(what);
            }
        }

    }

    class DevNull : MessageProcessor {
        public void Process(string msg) {
            //do nothing
        }

        public void Process(int pc, string msg) {
        }
    }

    class TextBoxLogger : MessageProcessor {
        TextBox tb;
        public TextBoxLogger(TextBox tb, ToolStripLabel sbl = null, ToolStripProgressBar sbp = null) {
            this.tb = tb;
        }

        void MessageProcessor.Process(string msg) {
            if (tb != null) {
                // The whole text is rewritten and the caret moved to the end so the newest line
                // scrolls into view; the calls touch the control, so they belong on the UI thread,
                // as SayAsync ensures.
                tb.Text = tb.Text + msg + "\r\n";
                tb.SelectionStart = tb.Text.Length;
                tb.ScrollToCaret();
            }
        }

        #region MessageProcessor Members


        public void Process(int pc, string msg) {
        }

        #endregion
    }

    class RandomVariable {
        double x;
        double sqx;
        int n;

        public void AddObservation(double val) {
            ++n;
            x += val;
            sqx += val * val;
        }

        public double Mean {
            get {
                if (n != 0) {
                    return x / n;
                }
                return 0;
            }
        }

        public double Variance {
            get {
                if (n != 0) {
                    // Population variance, E[X²] − E[X]²: observations 2 and 4 give x = 6, sqx =
                    // 20, n = 2, so 10 − 9 = 1 and Std = 1.
                    return sqx / n - x / n * (x / n);
                }
                return 0;
            }
        }

        public double Std {
            get {
                return Math.Sqrt(Variance);
            }
        }

        public void WriteToFile(string filename) {
            try {
                // Any exception from opening or writing the file is caught and dropped.
                using (StreamWriter sw = new StreamWriter(filename))
                    sw.Write(this);
            }
            catch {
            }
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            // SX is the sum and EX the mean; the sum of squares is not printed.
            sb.AppendLine("SX:  " + x);
            sb.AppendLine("N:   " + n);
            sb.AppendLine("EX:  " + Mean);
            sb.AppendLine("std: " + Std);
            return sb.ToString();
        }

        static public RandomVariable Merge(RandomVariable v1, RandomVariable v2) {
            RandomVariable v = new RandomVariable();
            // Count, sum and sum of squares all add, so the merged object gives the mean and
            // variance of both sets of observations together.
            v.n = v1.n + v2.n;
            v.sqx = v1.sqx + v2.sqx;
            v.x = v1.x + v2.x;
            return v;
        }
    }
}
