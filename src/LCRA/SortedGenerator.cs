/*
 * Produces pairs of grids whose marked cells, printed as 'a', are closed toward the top-left: the
 * positive is a union of rectangles anchored at the top-left corner, and the negative flips one
 * cell so that a marked cell lies right of or below an unmarked one.
 */
using System;
using System.Linq;
using System.Text;

namespace LCRA
{
    class SortedGenerator : ExampleGenerator
    {
        public SortedGenerator(Collector<string> collector)
            : base(collector, "(L1) Sorted")
        { }

        public override void Run(int n)
        {
            for (int j = 0; j < n; j++)
            {
                int w = this.minsize + r.Next(this.maxsize - this.minsize);
                int h = this.minsize + r.Next(this.maxsize - this.minsize);
                bool[,] original = new bool[h, w];
                int count = r.Next((int)(1 + Math.Sqrt(w * h)));
                for (int i = 0; i < count; i++)
                {
                    // chosenX serves as the row bound and chosenY as the column bound; rows 0 to
                    // chosenX-1 and columns 0 to chosenY-1 are marked, keeping the union closed
                    // toward the top-left.
                    int chosenX = r.Next(h);
                    int chosenY = r.Next(w);
                    for (int x = 0; x < chosenX; x++)
                    {
                        for (int y = 0; y < chosenY; y++)
                        {
                            original[x, y] = true;
                        }
                    }
                }
                StringBuilder sb = new StringBuilder();
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        sb.Append(original[y, x] ? "a " : "b ");
                    }
                    sb.Append("\r\n");
                }
                this.CommitExample(sb.ToString(), true);

                int chosenY2, chosenX2;
                // Retries until flipping breaks the order: a marked cell with a marked cell right
                // of or below it, or an unmarked cell with an unmarked cell left of or above it.
                while (true)
                {
                    chosenX2 = r.Next(h);
                    chosenY2 = r.Next(w);
                    if (original[chosenX2, chosenY2] &&
                        ((chosenY2 < w - 1 && original[chosenX2, chosenY2 + 1]) ||
                         (chosenX2 < h - 1 && original[chosenX2 + 1, chosenY2])))
                    {
                        break;
                    }
                    else if (!original[chosenX2, chosenY2] && 
                        ((chosenY2 > 0 && !original[chosenX2, chosenY2 - 1])
                        ||(chosenX2>0 && !original[chosenX2-1, chosenY2])))
                    {
                        break;
                    }
                }
                // Rows are 2(w+1) characters with \r\n; a marked 'a' becomes 'b' and an unmarked
                // 'b' becomes 'a'.
                sb[chosenX2 * 2*(w + 1) + 2*chosenY2] = original[chosenX2, chosenY2] ? 'b' : 'a';
                this.CommitExample(sb.ToString(), false);
            }
        }

    }
}
