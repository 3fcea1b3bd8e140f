/*
 * Builds param rewriting rules whose conditions are SymbolBitmap windows into one shared bool
 * array, so changing bits in that array changes which symbols each rule accepts. Each Chunk
 * records the start and size of one window. Every generator works on a clone of the input alphabet
 * and adds result symbols of weight 0. Corner cells always match any symbol; the four cells listed
 * in AbstractLearner.inflate4 and the centre are read from the bitmap.
 */
using System;
using System.Collections.Generic;

namespace LCRA {
    abstract class RuleBitmapGenerator {

        public abstract MappedRules GenerateRules(Alphabet sigma, int param);

        protected static void SetWeight(Alphabet sigma, int w) {
            // Border is left out, so its weight stays as it was.
            foreach (Symbol s in sigma) {
                if (!s.Equals(Symbol.Border)) {
                    s.Weight = w;
                }
            }
        }
    }

    struct MappedRules {
        public bool[] Bitmap;
        public List<RewritingRule> Rules;
        public Alphabet Gamma;
        public Chunk[] Chunks;

        public MappedRules(bool[] bitmap, List<RewritingRule> rules, Alphabet gamma, Chunk[] chunks) {
            Bitmap = bitmap;
            Rules = rules;
            Gamma = gamma;
            Chunks = chunks;
        }
    }

    class OrderedRulesGenerator : RuleBitmapGenerator {

        public override MappedRules GenerateRules(Alphabet sigma, int param) {
            Alphabet gamma = sigma.Clone();
            int alphabetSize = gamma.Count;


            // There are param centre windows of alphabetSize-1 bits, plus four windows of
            // alphabetSize+i+1 bits for rule i. With alphabetSize 3 and param 2, that is 4 +
            // 4*(4+5) = 40 bits, which matches 4*(6+3) + 2*2.
            int bitmapSize = 4 * (param * alphabetSize + param * (param + 1) / 2) + param * (alphabetSize - 1);

            // Five chunks per rule: all centre chunks come first, then four neighbour chunks for
            // each rule in turn.
            Chunk[] chunks = new Chunk[5 * param];
            bool[] bitmap = new bool[bitmapSize];
            List<RewritingRule> output = new List<RewritingRule>();

            int currentByte = 0;
            int currentChunk = -1;
            for (int i = 0; i < param; ++i) {
                chunks[++currentChunk] = new Chunk(currentByte, alphabetSize - 1);
                currentByte += alphabetSize - 1;
            }

            for (int i = 0; i < param; ++i) {
                // The alphabet grows by one symbol per rule before that rule's windows are sized,
                // so rule i's neighbour windows also cover the symbols added for rules 0..i.
                Symbol tsym = gamma.AddSymbol("_" + i, 0);
                SymbolMatch[] sm = new SymbolMatch[9];
                sm[0] = sm[2] = sm[6] = sm[8] = new AnySymbol();
                int chunkLength = alphabetSize + i + 1;
                foreach (int ip in AbstractLearner.inflate4) {
                    chunks[++currentChunk] = new Chunk(currentByte, chunkLength);
                    sm[ip] = new SymbolBitmap(bitmap, currentByte, chunkLength, 0);
                    currentByte += chunkLength;
                }
                // The centre of rule i reuses the i-th chunk reserved at the front of the bitmap.
                sm[4] = new SymbolBitmap(bitmap, chunks[i].Begin, chunks[i].Size, 1);
                output.Add(new RewritingRule(sm, tsym));
            }
            return new MappedRules(bitmap, output, gamma, chunks);
        }

        public override string ToString() {
            return "Ordered";
        }
    }

    class CompleteRulesGenerator : RuleBitmapGenerator {
        public override string ToString() {
            return "(Arch 1) Complete";
        }

        public override MappedRules GenerateRules(Alphabet sigma, int param) {
            Alphabet gamma = sigma.Clone();

            // Input symbols get weight 1, while each added result symbol gets weight 0.
            SetWeight(gamma, 1);

            int noborder = gamma.Count - 1;
            // Every neighbour window covers the whole alphabet plus all param result symbols,
            // whatever the rule's position.
            int sz = gamma.Count + param;
            int csz = param * 5;
            Chunk[] chunks = new Chunk[csz];

            // Example: Count 3 (two symbols plus Border) and param 2 give sz 5, so rule 0 uses
            // bits 0..19 for neighbours and 20..21 for the centre, rule 1 uses 22..43, and the
            // total is 44.
            int bitmapSize = noborder * param + 4 * param * sz;

            bool[] bitmap = new bool[bitmapSize];
            List<RewritingRule> output = new List<RewritingRule>();

            int current = 0;
            int currentlen = -1;
            for (int i = 0; i < param; ++i) {
                Symbol tsym = gamma.AddSymbol("_" + i, 0);
                SymbolMatch[] pattern = new SymbolMatch[9];

                pattern[0] = pattern[2] = pattern[6] = pattern[8] = new AnySymbol();

                foreach (int idx in AbstractLearner.inflate4) {
                    pattern[idx] = new SymbolBitmap(bitmap, current, sz, 0);
                    chunks[++currentlen] = new Chunk(current, sz);
                    current += sz;
                }
                pattern[4] = new SymbolBitmap(bitmap, current, noborder, 1);
                chunks[++currentlen] = new Chunk(current, noborder);
                current += noborder;

                output.Add(new RewritingRule(pattern, tsym));
            }
            return new MappedRules(bitmap, output, gamma, chunks);
        }
    }

    class SingleZeroRulesGenerator : RuleBitmapGenerator {
        public override string ToString() {
            return "(Arch 2) Single Zero";
        }

        public override MappedRules GenerateRules(Alphabet sigma, int param) {
            Alphabet gamma = sigma.Clone();

            SetWeight(gamma, 1);

            int noborder = gamma.Count - 1;
            // Only one result symbol is added, so each neighbour window is the alphabet plus one.
            int sz = gamma.Count + 1;
            int csz = param * 5;
            Chunk[] chunks = new Chunk[csz];

            int bitmapSize = noborder * param + 4 * param * sz;

            bool[] bitmap = new bool[bitmapSize];
            List<RewritingRule> output = new List<RewritingRule>();

            int current = 0;
            int currentlen = -1;

            // All rules share this single result symbol.
            Symbol tsym = gamma.AddSymbol("_0", 0);
            for (int i = 0; i < param; ++i) {
                SymbolMatch[] pattern = new SymbolMatch[9];

                pattern[0] = pattern[2] = pattern[6] = pattern[8] = new AnySymbol();

                foreach (int idx in AbstractLearner.inflate4) {
                    pattern[idx] = new SymbolBitmap(bitmap, current, sz, 0);
                    chunks[++currentlen] = new Chunk(current, sz);
                    current += sz;
                }
                pattern[4] = new SymbolBitmap(bitmap, current, noborder, 1);
                chunks[++currentlen] = new Chunk(current, noborder);
                current += noborder;

                output.Add(new RewritingRule(pattern, tsym));
            }
            return new MappedRules(bitmap, output, gamma, chunks);
        }
    }
}
