/*
 * Produces pairs of grids of whole rows alternating between all 'a' and all 'b'. A negative either
 * repeats a row, breaking the alternation, or flips one cell or every cell from some column
 * rightward, so rows stop being uniform; the positive committed with it is the unbroken
 * alternating text.
 */
using System.Linq;
using System.Text;

namespace LCRA
{
    class StripeGenerator : ExampleGenerator
    {
        public StripeGenerator(Collector<string> collector)
            : base(collector, "(L2) Stripes")
        { }

        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                int w = this.minsize + r.Next(this.maxsize - this.minsize);
                int h = this.minsize + r.Next(this.maxsize - this.minsize);

                StringBuilder l1 = new StringBuilder(), l2 = new StringBuilder();
                int i;
                for (i = 0; i < w; i++)
                {
                    l1.Append("a ");
                    l2.Append("b ");
                }
                // Decides whether the first row is the 'b' row rather than the 'a' row.
                if (r.Next(2)==0) { StringBuilder t = l1; l1 = l2; l2 = t; }
                string[] lines = new string[] { l1.ToString(), l2.ToString() };
                StringBuilder sb = new StringBuilder();
                bool anom=false;
                for (i = 0; i < h; i++)
                {
                    // At most once, from the third row on, the rows so far are committed as a
                    // positive and i is bumped, so the next row repeats the previous one; e.g.
                    // after a, b, a at i=3 comes a again, and the finished grid has h-1 rows.
                    if (!anom && i>1 && r.NextDouble() < (1.0/h)/2)
                    {
                        this.CommitExample(sb.ToString(), true);
                        anom = true;
                        i++;
                    }
                    sb.Append(lines[i % 2]).Append("\r\n");
                }
                if (!anom)//exemple are anomalii, deci schimb bitul
                {
                    this.CommitExample(sb.ToString(), true);
                    if (r.Next(2) == 0)
                    {
                        int chosenX = r.Next(w);
                        int chosenY = r.Next(h);
                        // Each row takes 2(w+1) characters with \r\n, so this is the letter of
                        // cell (chosenX, chosenY).
                        int index = chosenY * 2*(w+1) + 2*chosenX;
                        sb[index] = sb[index] == 'a' ? 'b' : 'a';
                    }
                    else
                    {
                        // Every row has its cells from chosenMinCol onward toggled, so each row
                        // mixes both letters whenever chosenMinCol is above 0.
                        int chosenMinCol = r.Next(w-2)+1;
                        for (int chosenY = 0; chosenY < h; chosenY++)
                        {
                            for (int chosenX = chosenMinCol; chosenX < w; chosenX++)
                            {
                                int index = chosenY * 2*(w + 1) + 2*chosenX;
                                sb[index] = sb[index] == 'a' ? 'b' : 'a';
                            }
                        }
                    }
                }
                this.CommitExample(sb.ToString(), false);
            }
        }
    }
}
