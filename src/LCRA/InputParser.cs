/*
 * Turns text into symbols, pictures and rewriting rules, adding every symbol name it reads to one
 * alphabet, which is exposed as InputAlphabet. A picture is lines of space-separated names, and a
 * rule is a nine-entry pattern plus a result name. Symbols added through StrToSym get an undefined
 * weight, while SetZeroSymbols adds them with weight zero.
 */
using System;

namespace LCRA
{
    class InputParser
    {
        public Alphabet InputAlphabet
        {
            get
            {
                return alphabet;
            }
        }

        public InputParser()
        {
        }
        protected Alphabet alphabet = new Alphabet();

        /// <summary>
        /// pattern splitting char array
        /// </summary>
        static char[] posdelim = new char[]{' ','\r','\n'};

        /// <summary>
        /// space splitting char array
        /// </summary>
        static char[] delim = new char[]{' '};

        /// <summary>
        /// symbol splitting char array
        /// </summary>
        static char[] symdelim = new char[]{',','[',']'};

        /// <summary>
        /// line splitting char array
        /// </summary>
        static char[] newline = new char[]{'\r','\n'};

        public Symbol StrToSym(string s)
        {
            // An undefined weight is left for WeightGenerator to fill in.
            return alphabet.AddSymbol(s, Symbol.UndefinedWeight);
        }


        public Symbol CreateSymbol()
        {
            return alphabet.AddSymbol(null, Symbol.UndefinedWeight);
        }


        public void SetZeroSymbols(string[] sa)
        {
            foreach(var s in sa)
            {
                alphabet.AddSymbol( s, 0);
                
            }
        }

        public Symbol[,] ParsePicture(string sp)
        {
            // Rows are split on line breaks with empty entries dropped, so CRLF pairs and blank
            // lines add no rows; the first row fixes the column count. Input that is empty or only
            // whitespace leaves no lines, and lines[0] then throws.
            string[] lines = sp.Trim().Split(newline, StringSplitOptions.RemoveEmptyEntries);
            int rowcount = lines.Length;
            int colcount = lines[0].Split(delim, StringSplitOptions.RemoveEmptyEntries).Length;
            Symbol[,] result = new Symbol[rowcount, colcount];
 
            for(int r=0;r<rowcount;r++)
            {
                string[] syms = lines[r].Split(delim, StringSplitOptions.RemoveEmptyEntries);
                // If any row's symbol count differs from the first row's, the whole picture is
                // null; for example, rows 'a b' then 'a b c'. Symbols from earlier rows stay in
                // the alphabet.
                if (syms.Length != colcount)
                    return null;
                for (int c = 0; c < colcount;c++ )
                    result[r, c] = StrToSym(syms[c]);
                
            }
            return result;
        }
      
        public RewritingRule ParseRule(StringRule sr)
        {
            // The pattern is split on spaces and line breaks, and its first nine tokens fill
            // indices 0 to 8; fewer than nine tokens throws, and any extra tokens are ignored.
            string[] pattern = sr.pat.Split(posdelim, StringSplitOptions.RemoveEmptyEntries);
            string result = sr.res.Trim();
            SymbolMatch[] resultmatch = new SymbolMatch[9];

            for (int i = 0; i < 9; i++)
            {
                resultmatch[i] =  StrToMatch(pattern[i]);
            }
            return new RewritingRule(resultmatch, StrToSym( result));
        }

        /// <summary>
        /// Chooses by the first character: '*' is the wildcard, '[' a set whose names are split on
        /// commas and brackets, '^' a negation of the rest parsed recursively, and anything else a
        /// single named symbol. For example, '^[a,b]' gives a negation of the set of a and b.
        /// </summary>
        protected SymbolMatch StrToMatch(string desc)
        {
            switch(desc[0])
            {
                case '*': return new AnySymbol();
                case '[':
                    var syms = desc.Split(symdelim,StringSplitOptions.RemoveEmptyEntries);
                    Symbol[] ss = new Symbol[syms.Length];
                    for (int i = 0; i < syms.Length; i++)
                        ss[i] = StrToSym(syms[i]);
                    return new SymbolSet(ss);
                case '^':return new Negation(StrToMatch(desc.Substring(1)));
                default:return new OneSymbol(StrToSym(desc));
            }
        }

    }
}
