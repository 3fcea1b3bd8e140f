/*
 * Produces pairs of grid examples built from straight segments. For each grid Run makes w+h
 * attempts at segments under DrawLine's spacing checks and commits the result as a positive, then
 * adds unchecked segments until picValid finds a set cell with set neighbours both across and
 * along, and commits that grid as a negative. Cells hold 0 when empty, 1 for a segment along x and
 * 2 for one along y; the text keeps only empty versus set.
 */
using System.Linq;
using System.Text;

namespace LCRA
{
    class LineGenerator: ExampleGenerator
    {
        public LineGenerator(Collector<string> collector)
            : base(collector, "(L3) Lines")
        { }

        /// <summary>
        /// Rows are the first dimension; cells outside the grid return border, 0 by default, so
        /// edges count as empty.
        /// </summary>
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

        /// <summary>
        /// dx=1 makes a segment along x with cells 1+dy=1, dx=0 one along y with cells 2. Without
        /// commitBad, the start must be empty, the cell before it and each next cell must not hold
        /// the other direction's code 1+dx, and both side neighbours of each cell must be empty.
        /// Cells are written until a check fails, so a cut-short segment can remain; with commitBad
        /// every cell is written.
        /// </summary>
        private bool DrawLine(int[,] pic, bool commitBad)
        {
            int H = pic.GetLength(0), W = pic.GetLength(1);
            int dx = r.Next(2), dy = 1 - dx;
            int l = r.Next(dx * (W - 2) + dy * (H - 2)) + 2;
            int x = r.Next(W - l * dx), y = r.Next(H - l * dy);

            bool works = true;
            if (!commitBad && pic[y, x] != 0) works = false;
            if (!commitBad && GetPixel(pic, x - dx, y - dy, 0) == 1 + dx) works = false;
            int j = 0;

            for (; (works || commitBad) && j < l; j++)
            {
                int x2 = x + j * dx;
                int y2 = y + j * dy;
                // These two cells lie beside the segment: below and above for dx=1, right and left
                // for dx=0.
                if (GetPixel(pic, x2 + 1 - dx, y2 + 1 - dy, 0) != 0) works = false;
                if (GetPixel(pic, x2 - 1 + dx, y2 - 1 + dy, 0) != 0) works = false;
                if (GetPixel(pic, x2 + dx, y2 + dy, 0) == 1 + dx) works = false;
                if (works || commitBad)
                {
                    pic[y2, x2] = 1 + dy;
                }
            }
            // A stop at the second cell leaves j at 2 and one drawn cell, which is cleared, so no
            // segment of length one is left behind.
            if (!works && !commitBad && j == 2)
            {
                pic[y, x] = 0;
                return true;
            }
            return works;
        }

        public override void Run(int n)
        {
            for (int i = 0; i < n; i++)
            {
                int w = this.minsize + r.Next(this.maxsize - this.minsize);
                int h = this.minsize + r.Next(this.maxsize - this.minsize);

                int[,] pic = new int[h, w];

                int l = w + h;
                for (int j = 0; j < l; j++)
                {
                    this.DrawLine(pic, false);
                }
                StringBuilder sb = new StringBuilder();
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        sb.Append(pic[y, x] == 0 ? "a " : "b ");
                    }
                    sb.AppendLine();
                }
                this.CommitExample(sb.ToString(), true);

                // Unchecked segments are added until a set cell has set neighbours both sideways
                // and vertically, which the negative then contains.
                while (this.picValid(pic))
                {
                    this.DrawLine(pic, true);
                }
                sb = new StringBuilder();
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        sb.Append(pic[y, x] == 0 ? "a " : "b ");
                    }
                    sb.AppendLine();
                }
                this.CommitExample(sb.ToString(), false);
            }
        }

        /// <summary>
        /// Fails at the first set cell with a set left or right neighbour and a set upper or lower
        /// one, as at a corner or crossing.
        /// </summary>
        private bool picValid(int[,] pic)
        {
            for (int y = 0; y < pic.GetLength(0); y++)
            {
                for (int x = 0; x < pic.GetLength(1); x++)
                {
                    bool current = pic[y, x] != 0;
                    bool h = this.GetPixel(pic, x - 1, y) != 0 || this.GetPixel(pic, x + 1, y) != 0;
                    bool v = this.GetPixel(pic, x, y - 1) != 0 || this.GetPixel(pic, x, y + 1) != 0;
                    if (current && h && v) return false;
                }
            }
            return true;
        }
    }    
}
