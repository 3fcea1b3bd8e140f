/*
 * Inverts another matcher: a symbol matches exactly when the wrapped matcher rejects it, and it
 * prints with a leading caret.
 */
namespace LCRA
{
    class Negation : SymbolMatch
    {
        SymbolMatch contrary;

        public Negation(SymbolMatch of)
        {
            this.contrary = of;
        }

        public override bool IsMatch(Symbol s)
        {
            return !contrary.IsMatch(s);
        }
        public override string ToString()
        {
            return "^"+contrary.ToString();
        }
    }
}
