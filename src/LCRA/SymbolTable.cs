/*
 * Matches symbols by their Row and Col tags against two flag windows, one for rows and one for
 * columns, each read from an offset into a possibly shared array. A tag of -1 skips that check, so
 * a symbol with both tags -1 matches any table; an in-range tag needs its flag set, and a tag at
 * or past the count fails. For example, Symbol.Border, tagged row 0 and column -1, matches when
 * row flag 0 is set. IsPossible requires at least one row flag and one column flag to be set.
 */
using System.Text;

namespace LCRA
{
    class SymbolTable : SymbolMatch
    {
        bool[] rows;
        bool[] cols;
        int rowsbegin;
        int colsbegin;
        int rowscnt;
        int colscnt;

        public SymbolTable(bool[] rows, int rowsbegin, int rowscnt, bool[] cols, int colsbegin, int colscnt)
        {
            this.cols = cols;
            this.rows = rows;
            this.colsbegin = colsbegin;
            this.rowsbegin = rowsbegin;
            this.colscnt = colscnt;
            this.rowscnt = rowscnt;
        }

        public override bool IsMatch(Symbol s)
        {
            return (s.Col == -1 || (s.Col < colscnt && cols[s.Col + colsbegin])) &&
                (s.Row == -1 || (s.Row < rowscnt && rows[s.Row + rowsbegin]));
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("r");
            for (int i = 0; i < rowscnt; i++)
                sb.Append(rows[ i+ rowsbegin]?"1":"0");

            sb.Append(":c");
            for (int i = 0; i < colscnt; i++)
                sb.Append(cols[ i+ colsbegin]?"1":"0");
            
            return sb.ToString();
       }

        public override bool IsPossible()
        {
 	         bool any = false;
            for(int i=0;i<rowscnt;i++)
                if (rows[i + rowsbegin])
                {
                    any = true;
                    break;
                }

            if (!any)
                return false;

            any = false;
            for (int i = 0; i < colscnt; i++)
                if (cols[i + colsbegin])
                {
                    any = true;
                    break;
                }

            return any;
        }
    }
}
