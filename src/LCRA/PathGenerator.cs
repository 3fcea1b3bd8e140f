/*
 * Produces pairs of grids for a path stepping right and down from the top-left cell to the
 * bottom-right one: the positive shows path cells as 'b' on 'a', and the negative is the same text
 * with one path cell turned to 'a', breaking the path.
 */
using System.Linq;
using System.Text;

namespace LCRA
{
    class PathGenerator : ExampleGenerator
    {
        public PathGenerator(Collector<string> collector)
            : base(collector, "(L5) C2C Path")
        { }

        private int GetPixel(int[,] pic, int x, int y, int border = 0)
        {
            if (x < 0 || x >= pic.GetLength(1) || y < 0 || y >= pic.GetLength(0))
            {
                return border;
            }
            else
            {
                return pic[y, x];
            }
        }

        public override void Run(int n)
        {
            for (int i = 0; i < n; i++)
            {
                int w = this.minsize + r.Next(this.maxsize - this.minsize);
                int h = this.minsize + r.Next(this.maxsize - this.minsize);
                int enough = r.Next(w + h - 1);
                bool[,] pic = new bool[h, w];
                int px = 0, py = 0;
                int rx = 0, ry = 0;
                // w+h-1 cells are marked; a move only goes down from the last column and only
                // right from the last row, so the last mark is the bottom-right cell and the move
                // after it is never used.
                for (int j = 0; j < w + h - 1; j++)
                {
                    // If the counter never reaches 0, rx and ry stay (0, 0), the first path cell,
                    // so the changed cell is always on the path.
                    if (enough == 0)
                    {
                        rx = px;
                        ry = py;
                    }
                    pic[py, px] = true;
                    if (px == w - 1)
                    {
                        py++;
                    }
                    else
                    {
                        if (py == h - 1 || r.Next(2) == 0)
                        {
                            px++;
                        }
                        else
                        {
                            py++;
                        }
                    }
                    enough--;
                }
                StringBuilder sb = new StringBuilder();
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        sb.Append(pic[y, x] ? "b " : "a ");
                    }
                    sb.Append("\r\n");
                }
                this.CommitExample(sb.ToString(), true);
                // Rows are w two-character cells plus \r\n, 2(w+1) characters, so e.g. w=4, rx=1,
                // ry=2 gives index 22.
                sb[2 * (w + 1) * ry + 2 * rx] = 'a';
                this.CommitExample(sb.ToString(), false);
            }
        }

        
    }
}
