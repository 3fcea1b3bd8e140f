/*
 * Matches symbols by ID through a window of count flags that starts at begin in a possibly shared
 * boolean array. A symbol's ID minus offset gives its flag index, and any ID outside 0 to count-1
 * after that shift never matches; for example, with offset 1, begin 10 and count 3, ID 2 reads
 * accepted[11]. SetMatch writes into the same array, IsPossible needs one set flag, and ToString
 * prints the window as 1s and 0s.
 */
using System.Text;

namespace LCRA
{
    class SymbolBitmap : SymbolMatch
    {
        bool[] accepted;
        int begin;
        int count;
        int offset;

        public SymbolBitmap(bool[] bitmap, int start, int alphabetsize, int sidOffset=0)
        {
            accepted = bitmap;
            begin = start;
            count = alphabetsize;
            offset = sidOffset;
        }

        public override bool IsMatch(Symbol s)
        {
            return s.ID-offset >= 0 && s.ID-offset < count && accepted[s.ID + begin-offset];
        }

            public override bool IsPossible()
        {
            for (int i = 0; i < count; i++)
                if (accepted[begin + i])
                    return true;
            return false;
        }

         public override string ToString()
        {
            var sb = new StringBuilder();
             for (int i = 0; i < count; i++)
                sb.Append(accepted[begin + i]?"1":"0");
            return sb.ToString();;
        }

        internal bool IsMatch(int i)
        {
            return i-offset >= 0 && i-offset < count && accepted[i + begin-offset];
        }

        internal void SetMatch(int i, bool p)
        {
            if(i-offset >= 0 && i-offset < count)
                    accepted[i+begin-offset] = p;
        }
    }
}
