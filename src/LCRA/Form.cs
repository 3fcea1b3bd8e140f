using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using LCRA;
using CSP;
using Util;
using Threading;

namespace LCRA {
    internal class StringDataSet {
        public BindingList<string> Positive = new BindingList<string>();
        public BindingList<string> Negative = new BindingList<string>();
    }

    public class StringRule {
        public string pat;
        public string res;

        public StringRule(string p, string r) {
            pat = p;
            res = r;
        }

        public override string ToString() {
            return pat.Replace("\r\n", " | ") + " -> " + res;
        }

        public string ToOutputString() {
            return pat + " -> " + res;
        }

        static char[] delim = { ' ', '\n', '\r' };

        /// <summary>
        /// Expects nine pattern tokens, "-&gt;", then one result token, e.g. "a b c d e f g h i
        /// -&gt; r"; any other shape returns null.
        /// </summary>
        public static StringRule Parse(string str) {
            string[] args = str.Split(delim, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length != 11 || !args[9].Equals("->")) {
                return null;
            }
            // The nine tokens are laid out as three rows of three, joined by CRLF.
            return new StringRule(string.Format("{0} {1} {2}\r\n{3} {4} {5}\r\n{6} {7} {8}", args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]), args[10]);
        }
    }

    internal class StringAutomaton {
        public string id;
        public List<StringRule> stringRules = new List<StringRule>();
        public string zeros = "0";

        public StringAutomaton(string id) {
            this.id = id;
        }

        public override string ToString() {
            return id;
        }
    }
}
