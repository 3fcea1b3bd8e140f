/*
 * Assigns weights to symbols by a depth-first walk: before a symbol is numbered, the results of
 * all rules whose IsMatch(0, 0, sym) holds are numbered first, so they get smaller weights.
 * Symbols that already have a weight are left unchanged and end that branch. State is held in
 * static fields, so SetWeights calls must not overlap.
 */
using System.Collections.Generic;

namespace LCRA
{
    /// <summary>
    /// simple toposort implementation
    /// </summary>
    class WeightGenerator
    {
        protected static HashSet<Symbol> ExploredSymbols;
        protected static IEnumerable<RewritingRule> Rules;
        protected static bool cycle;

        private WeightGenerator()
        {
        }

                protected static void toponum(Symbol sym, ref int counter)
        {
            // ExploredSymbols holds the current path, so meeting a symbol already on it marks a
            // cycle; once the flag is set, no further symbol is numbered.
            cycle = cycle || !ExploredSymbols.Add(sym);
            if (!cycle && sym.Weight == Symbol.UndefinedWeight)
            {
                    foreach (var rule in Rules)
                {
                    if (rule.IsMatch(0, 0, sym))
                    {
                        toponum(rule.Result, ref counter);
                        
                    }
                }

                // Pre-increment makes weights start at 1; for example, if a rule matching a has
                // result b, b gets 1 and a gets 2.
                sym.Weight = (++counter);
            }
            ExploredSymbols.Remove(sym);
        }

        /// <summary>
        /// automatically assign all symbols a weight that conforms to rewriting possibilities
        /// if there is a cycle, return false
        /// </summary>
        public static bool SetWeights(Alphabet symbols, IEnumerable<RewritingRule> rules)
        {
            Rules = rules;
            cycle = false;
            int counter=0;

            ExploredSymbols = new HashSet<Symbol>();
            foreach (var sym in symbols)
            {
                toponum(sym, ref counter);
            }

                
            return !cycle;
        }
    }



}
