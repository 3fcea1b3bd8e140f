/*
 * Builds a rule family over a copy of an input alphabet, returning rules whose pattern tables all
 * read from one shared bitmap. Each non-border symbol becomes a row label with weight 1, and param
 * new symbols per label, named by the label plus an index and given weight 0, are added in later
 * columns, with Row and Col tags recording their place. One rule is made for each new symbol:
 * pattern indices 0, 2, 6 and 8 are wildcards, index 4 must be the base label, and indices 1, 3, 5
 * and 7 are SymbolTables over their own chunks of the bitmap. The bitmap, rules, alphabet and
 * chunk list are returned together.
 */
using System;
using System.Collections.Generic;

namespace LCRA
{
    class TwoDRulesGenerator : RuleBitmapGenerator
    {
        public override string ToString()
        {
            return "(Arch 3) Categories";
        }

        public override MappedRules GenerateRules(Alphabet sigma, int param)
        {
            Alphabet sigmax = sigma.Clone();
            RuleBitmapGenerator.SetWeight(sigmax, 1);

            // The border is left out of the labels, so the alphabet must contain it for the row
            // count to fit; for example, #, a and b give two label rows.
            int labelfactor = sigmax.Count - 1;
            Symbol[,] labels = new Symbol[labelfactor, param + 1];

            int counter = 0;
            foreach (var s in sigmax)
            {
                if (!s.Equals(Symbol.Border))
                {
                    // Label rows are tagged from 1, and base labels sit in column 0, which leaves
                    // row tag 0 to Border.
                    s.Row = counter + 1;
                    s.Col = 0;
                    labels[counter, 0] = s;
                    s.Weight=1;
                    counter++;
                }
            }

            for (int i = 0; i < labelfactor; i++)
                for (int q = 0; q < param; q++)
                {
                    // For example, label 'a' in row 1 with param 2 adds 'a0' and 'a1' in columns 1
                    // and 2.
                    var ns = sigmax.AddSymbol(labels[i, 0].Name + q, Symbol.UndefinedWeight);
                    ns.Row = i + 1;
                    ns.Col = q + 1;
                    ns.Weight = 0;
                    labels[i, q+1] = ns;
                }

            // Each chunk holds labelfactor + 1 row flags followed by param + 1 column flags; with
            // two labels and param 2 that is 6 flags per chunk, 4*2*2 = 16 chunks and 96 flags in
            // all.
            int w = param + 1 + labelfactor + 1;
            int chunkCount = 4 * param * labelfactor;
            int bitmapSize = chunkCount * w;
            bool[] bitmap = new bool[bitmapSize];
            Chunk[] chunks = new Chunk[chunkCount];

            var rules = new List<RewritingRule>();
            int tableStart=0;
            int chunkCounter= -1;
                    for (int i = 0; i < labelfactor; i++)
                for (int q = 0; q < param; q++)
                {
                    Symbol sym = labels[i, q + 1];
                    
                    var ml = new SymbolMatch[9];
                    // The four wildcard positions share a single AnySymbol instance.
                    ml[0] = ml[2] = ml[6] = ml[8] = new AnySymbol();

                    // Every table reads its flags from the shared bitmap array, so later writes
                    // to that array change what these rules accept.
                    ml[1] = new SymbolTable(bitmap, tableStart, labelfactor + 1, bitmap, tableStart + labelfactor + 1, param + 1);
                    // Each table takes the next w flags, with its rows at tableStart and its
                    // columns right after, and the matching Chunk records that span.
                    chunks[++chunkCounter] = new Chunk(tableStart, w);
                    tableStart += w;
                    ml[3] = new SymbolTable(bitmap, tableStart, labelfactor + 1, bitmap, tableStart + labelfactor + 1, param + 1);
                    chunks[++chunkCounter] = new Chunk(tableStart, w);
                    tableStart += w;
                    ml[5] = new SymbolTable(bitmap, tableStart, labelfactor + 1, bitmap, tableStart + labelfactor + 1, param + 1);
                    chunks[++chunkCounter] = new Chunk(tableStart, w);
                    tableStart += w;
                    ml[7] = new SymbolTable(bitmap, tableStart, labelfactor + 1, bitmap, tableStart + labelfactor + 1, param + 1);
                    chunks[++chunkCounter] = new Chunk(tableStart, w);
                    tableStart += w;
                    // The rule rewrites base label i into its q-th derived symbol.
                    ml[4] = new OneSymbol(labels[i, 0]);
                    rules.Add(new RewritingRule(ml, sym));
                }

            // Every flag starts false, so each table's IsPossible is false until the bitmap is
            // written.
            return new MappedRules(bitmap, rules, sigmax, chunks);
        }
    }
}
