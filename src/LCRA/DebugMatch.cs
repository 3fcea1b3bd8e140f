/*
 * Checks two matchers against each other: each symbol is passed to both, a disagreement throws an
 * exception, and agreement returns the shared answer.
 */
using System;

namespace LCRA
{
    class DebugMatch : SymbolMatch
    {
        SymbolMatch m1;
        SymbolMatch m2;

        public DebugMatch(SymbolMatch m1, SymbolMatch m2)
        {
            this.m1 = m1;
            this.m2 = m2;
        }
        public override bool IsMatch(Symbol s)
        {
            bool r1 = m1.IsMatch(s);
            bool r2 = m2.IsMatch(s);
            if (r1 != r2)
                throw new Exception("ineq");
            return r1;
        }
    }
}
