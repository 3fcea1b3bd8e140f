/*
 * Keeps a name-keyed set of symbols, seeded with the border symbol under "#", and hands out
 * numeric IDs in creation order from a counter. AddSymbol reuses the symbol already stored under a
 * known name. Clone copies every symbol into a fresh dictionary and carries the counter over, so
 * later additions continue the numbering.
 */
using System.Collections.Generic;

namespace LCRA {
    class Alphabet : IEnumerable<Symbol> {
        int sid = 0;
        protected Dictionary<string, Symbol> symbols = new Dictionary<string, Symbol>();

        public Alphabet() {
            var b = Symbol.Border;
            symbols.Add("#", b);
        }

        private Alphabet(Dictionary<string, Symbol> ss) {
            foreach (var s in ss)
                symbols.Add(s.Key, new Symbol(s.Value.ID, s.Value.Weight, s.Value.Name, s.Value.Row, s.Value.Col));
        }

        public IEnumerator<Symbol> GetEnumerator() {
            return symbols.Values.GetEnumerator();
        }

        /// <summary>
        /// The counter advances only when a symbol is created. An unnamed symbol gets a name built
        /// from the new counter value, e.g. the third created symbol becomes "S03". A generated
        /// name that is already a key makes Dictionary.Add throw.
        /// </summary>
        public Symbol AddSymbol(string name = null, int weight = Symbol.UndefinedWeight) {
            if (name != null && symbols.ContainsKey(name))
                return symbols[name];

            sid++;
            if (name == null)
                name = string.Format("S{0:00}", sid);

            var a = new Symbol(sid, weight, name);
            symbols.Add(name, a);
            return a;
        }

        public Symbol GetSymbol(string name) {
            return symbols[name];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return symbols.Values.GetEnumerator();
        }

        public int Count {
            get { return symbols.Count; }
        }

        public Alphabet Clone() {
            var clone = new Alphabet(symbols);
            clone.sid = sid;
            return clone;
        }
    }
}
