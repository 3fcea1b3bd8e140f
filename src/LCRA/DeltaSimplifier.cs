/*
 * Simplifies a rule set while keeping its verdicts on the examples. Each rule is first copied into
 * a 3×3 pattern with wildcard corners and a per-symbol bitmap in each cross cell. Sweeps then
 * repeat until one changes nothing, replacing cross cells by wildcards or dropping single symbols
 * from bitmaps. A change is kept only if all positives stay accepted and every negative rejected
 * at the start stays rejected.
 */
using System.Collections.Generic;

namespace LCRA {
    class DeltaSimplifier : AbstractLearner {
        public List<RewritingRule> Simplify(Alphabet gamma, List<RewritingRule> rules) {
            this.rules = rules;
            var duplicate = new List<RewritingRule>(rules.Count);

            // Each negative's verdict under the original rules is recorded, so negatives that were
            // accepted are free to stay accepted.
            bool[] rejected = new bool[negative.Count];
            for (int i = 0; i < NegativeCount; i++)
                rejected[i] = NegativeRejected(i);

            var gamCt = gamma.Count;
            var any = new AnySymbol();

            foreach (var r in rules) {
                var newpat = new SymbolMatch[9];
                newpat[0] = newpat[2] = newpat[6] = newpat[8] = any;

                foreach (int i in inflate5) {
                    var orig = r.Pattern.At(i);
                    // map is indexed by symbol ID, so IDs must lie below gamma.Count. E.g. a cell
                    // matching only ID 2 in a 4-symbol alphabet gives {false,false,true,false}.
                    var map = new bool[gamCt];
                    foreach (var s in gamma) {
                        map[s.ID] = orig.IsMatch(s);
                    }
                    newpat[i] = new SymbolBitmap(map, 0, gamCt, 0);
                }

                duplicate.Add(new RewritingRule(newpat, r.Result));
            }

            // From here the working rules, the local list and duplicate are one list, so the
            // in-place edits below are what the acceptor checks see.
            this.rules = rules = duplicate;

            {
                bool improvement = true;
                while (improvement) {
                    improvement = false;
                    foreach (var r in duplicate) {
                        foreach (int i in inflate5) {
                            var dim = r.Pattern.At(i);
                            if (!(dim is AnySymbol)) {
                                // A trial edit made in place; when it fails the check, the earlier
                                // matcher is put back.
                                r.Pattern.SetItem(i, any);

                                if (ExamplesRejected(rejected)) {
                                    improvement = true;
                                    continue;
                                }
                                else {
                                    r.Pattern.SetItem(i, dim);
                                }
                            }
                        }
                    }
                    // Tries removing each symbol from a bitmap one at a time and restores it when
                    // the check fails.
                    foreach (var r in rules) {
                        foreach (int i in inflate5) {
                            var dim = r.Pattern.At(i) as SymbolBitmap;
                            if (dim != null) {
                                for (int s = 0; s < gamma.Count; s++) {
                                    if (dim.IsMatch(s)) {
                                        dim.SetMatch(s, false);
                                        if (ExamplesRejected(rejected)) {
                                            improvement = true;
                                            continue;
                                        }
                                        else {
                                            dim.SetMatch(s, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return duplicate;
        }

        /// <summary>
        /// Checks positives first, then stops at the first negative that was rejected at the start
        /// but is now accepted.
        /// </summary>
        bool ExamplesRejected(bool[] rejected) {
            var allOk = AllPositiveAccepted();
            if (allOk) {
                for (int i = 0; i < NegativeCount && allOk != false; i++) {
                    if (rejected[i] && !NegativeRejected(i))
                        allOk = false;
                }
            }
            return allOk;
        }
    }
}
