/*
 * Replays a recorded sequence of rewriting steps over a symbol picture and draws any intermediate
 * state into one reused bitmap. Reset copies each cell's text and weight from the picture, AddStep
 * appends a step at a column and row and raises the largest weight seen, and GetState applies the
 * first n steps to copies of those grids before painting them. Cells are shaded grey by weight,
 * the cell rewritten by the last applied step is highlighted light blue, and a grid is drawn over
 * them. Disable clears the text grid so Initialized reports false; Reset or Initialize must run
 * before any step is added or drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace LCRA
{
    class ComputationVisualiser
    {
        /// <summary>
        /// Text of each cell before any step is applied, indexed [row, column].
        /// </summary>
        string[,] sigmapic;
        int[,] weights;
        int w;
        int h;
        int cellw;
        /// <summary>
        /// Sized one pixel past the grid so the closing border lines at w*cellw and h*cellw fall
        /// inside it; GetState returns this same instance on every call.
        /// </summary>
        Bitmap bitmappic;
        /// <summary>
        /// Largest weight in the picture or in any step result; it sets the size of the grey
        /// palette.
        /// </summary>
        int maxmu;
        List<ComputationStep> steps;

        public int Length
        {
            get
            {
                return steps.Count;
            }
        }

        public bool Initialized
        {
            get
            {
                return sigmapic != null;
            }
        }

        public ComputationVisualiser(int cellw)
        {
            this.cellw = cellw;
        }

        /// <summary>
        /// Reset creates an empty step list, which is then replaced by the caller's list itself.
        /// </summary>
        public void Initialize(Symbol[,] pic, List<ComputationStep> steps)
        {
            Reset(pic);
            this.steps = steps;
        }


        public void Reset(Symbol[,] pic)
        {

            steps = new List<ComputationStep>();
            // Dimension 1 is the column count and dimension 0 the row count, so pictures are
            // indexed [row, column].
            w = pic.GetLength(1);
            h = pic.GetLength(0);
            sigmapic = new string[h, w];
            weights = new int[h, w];
            bitmappic = new Bitmap(w * cellw + 1, h * cellw + 1);
            maxmu = 0;


            for (int i = 0; i < h; i++)
                for (int k = 0; k < w; k++)
                {
                    sigmapic[i, k] = pic[i, k].ToString();
                    weights[i, k] = pic[i, k].Weight;
                    maxmu = Math.Max(maxmu, pic[i, k].Weight);
                }
        }


        public void Disable()
        {
            sigmapic = null;
        }

        public void AddStep(int x, int y, RewritingRule rule)
        {
            steps.Add(new ComputationStep(x, y, rule));
            maxmu = Math.Max(maxmu, rule.Result.Weight);
        }


        public string GetStep(int step)
        {

            if (step == 0)
                return "";
            // Step numbers are one-based, and 0 means the initial picture; the position is printed
            // one-based as (row, column).
            return string.Format("At ({0},{1}), used rule \r\n{2}", steps[step - 1].Y+1, steps[step - 1].X+1, steps[step - 1].Rule);

        }

        public Bitmap GetState(int step)
        {

            // Works on clones, so replaying steps leaves the stored initial state unchanged for
            // later calls.
            var csemic = sigmapic.Clone() as string[,];
            var cweights = weights.Clone() as int[,];

            // Applies steps in recorded order, so a later step on the same cell overwrites an
            // earlier one; step must not exceed Length.
            for (int i = 0; i < step; i++)
            {
                var example = steps[i];
                csemic[example.Y,example.X] = example.Result;
                cweights[example.Y, example.X] = example.Weight;
            }

            var graphics = Graphics.FromImage(bitmappic);
            graphics.FillRectangle(Brushes.White, 0, 0, bitmappic.Width, bitmappic.Height);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            Font f = new Font(FontFamily.GenericSansSerif, cellw / 2.0f);

            if (step != 0)
                graphics.FillRectangle(Brushes.LightBlue, cellw * steps[step - 1].X, cellw * steps[step - 1].Y, cellw, cellw);

            // Needs every weight in 0..maxmu; AddStep raises maxmu to each result's weight, and a
            // negative weight is out of range for this array.
            Brush[] greybrushes = new Brush[maxmu+1];

            for (int i = 0; i <= maxmu; i++)
            {
                // Example: maxmu 4 and weight 2 give grey 191; a picture of weight 0 only is grey 127.
                int grey = 127+(i * 128/ Math.Max(1, maxmu));
                greybrushes[i] = new SolidBrush(Color.FromArgb(grey, grey, grey));
            }

            for (int i = 0; i < h; i++)
                for (int k = 0; k < w; k++)
                {
                    RectangleF rect = new RectangleF(k * cellw, i * cellw, cellw, cellw);
                    if (step != 0 && steps[step - 1].X == k && steps[step - 1].Y == i)
                        graphics.FillRectangle(Brushes.LightBlue, rect);
                    else
                        graphics.FillRectangle(greybrushes[cweights[i,k]], rect);
                    // The text is centred in its cell by the centre alignments set above.
                    graphics.DrawString(csemic[i , k], f, Brushes.Black, k * cellw + cellw / 2, i * cellw + cellw / 2, sf);
                }

            for (int i = 0; i <= w; i++)
            {
                graphics.DrawLine(Pens.Black, i * cellw, 0, i * cellw, h * cellw);
            }

            for (int i = 0; i <= h; i++)
            {
                graphics.DrawLine(Pens.Black, 0, i * cellw, w * cellw, i * cellw);
            }

            // The drawing tools are disposed, but the bitmap is not, because it is shared between
            // calls: an image returned earlier is redrawn by the next GetState.
            graphics.Dispose(); sf.Dispose(); f.Dispose();
            foreach (var brush in greybrushes) brush.Dispose();


            return bitmappic;
        }
    }

    /// <summary>
    /// One applied rule with its cell position; X is the column and Y the row, matching how
    /// GetState indexes the grids.
    /// </summary>
    class ComputationStep
    {
        public int X;
        public int Y;
        public RewritingRule Rule;

        public ComputationStep(int X, int Y, RewritingRule Rule)
        {
            this.X = X;
            this.Y = Y;
            this.Rule = Rule;
        }

        /// <summary>
        /// The result text and weight are read from the rule's result symbol on each access, not
        /// stored.
        /// </summary>
        public string Result
        {
            get
            {
                return Rule.Result.ToString();
            }
        }

        public int Weight
        {
            get
            {
                return Rule.Result.Weight;
            }
        }

    };
}
