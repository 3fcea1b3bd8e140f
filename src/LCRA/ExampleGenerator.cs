using System;
using System.Collections.Generic;
using System.Text;

namespace LCRA
{
    /// <summary>
    /// This class provides methods that help to implement different example 
    /// generators. It provides methods to set parameters of the problem to be 
    /// generated and utility methods for generation.
    /// </summary>
    internal abstract class ExampleGenerator
    {
        /// <summary>
        /// The chracters that separate the parameters for setting example generation parameters.
        /// </summary>
        protected char[] space = new char[] { ' ' };
        /// <summary>
        /// Most generators provide this parameter to set the size of the example. The two classes are called minsize and maxsize. The lower limit of the range is included, the upper limit is excluded!
        /// </summary>
        protected int minsize = 5;
        /// <summary>
        /// Most generators provide this parameter to set the size of the example. The two classes are called minsize and maxsize. The lower limit of the range is included, the upper limit is excluded!
        /// </summary>
        protected int maxsize = 11;
        /// <summary>
        /// Problem generation is random. This random generator is available for use.
        /// </summary>
        protected Random r = new Random();
        /// <summary>
        /// This string identifies the type of the generator.
        /// </summary>
        private string name;
        /// <summary>
        /// Positive examples go to CollectNew and negative ones to CollectExisting.
        /// </summary>
        private Collector<string> collector;
        /// <summary>
        /// A generator can generate an arbitrary number of random instances.
        /// </summary>
        /// <param name="n">The number of random instances to generate. In general, half of the examples are yes examples and all others are no examples, unless modified by generator parameter settings.</param>
        public abstract void Run(int n);
        /// <summary>
        /// This class can be used to obtain a list of all available example generators.
        /// </summary>
        /// <param name="collector">The string collector where generators send their example data.</param>
        /// <returns>A list of all example generator instances.</returns>
        public static List<ExampleGenerator> GetGenerators(Collector<string> collector)
        {
            List<ExampleGenerator> all = new List<ExampleGenerator>();
            all.Add(new SortedGenerator(collector));
            all.Add(new StripeGenerator(collector));
            all.Add(new LineGenerator(collector));
            all.Add(new NumberGenerator(collector));
            all.Add(new PathGenerator(collector));
            all.Add(new FCLCGenerator(collector));
            all.Add(new PermutationGenerator(collector));
            all.Add(new SATGenerator(collector));
            all.Add(new ForestGenerator(collector));
            all.Add(new ForestGeneratorB(collector));
            return all;
        }
        /// <summary>
        /// Create one instance to generate examples of exactly this kind.
        /// </summary>
        /// <param name="collector">Specify the collector that collects all examples that will be created.</param>
        /// <param name="name">The name identifies the kind of generator created and is used for identifying the example generator.</param>
        protected ExampleGenerator(Collector<string> collector, string name)
        {
            this.name = name;
            this.collector = collector;
        }
        /// <summary>
        /// This method is used internally by the generator methods to add their generated examples to the collector.
        /// </summary>
        /// <param name="picture">the actual picture that is created</param>
        /// <param name="positive">tells whether the picture is a yes or no instance</param>
        protected void CommitExample(string picture, bool positive)
        {
            if (positive) collector.CollectNew(picture);
            else collector.CollectExisting(picture);
        }
        /// <summary>
        /// This method creates a random permutation.
        /// </summary>
        /// <param name="size">the size of the permutation to be returned</param>
        /// <returns>a random permutation of the numbers 0..size-1</returns>
        protected int[] Permutation(int size)
        {
            int[] p = new int[size];
            for (int k = 0; k < size; k++) p[k] = k;
            for (int k = 0; k < size; k++)
            {
                // Each position swaps with any index, not only later ones, so permutations are not
                // equally likely.
                int pos = r.Next(size);
                int t = p[pos];
                p[pos] = p[k];
                p[k] = t;
            }
            return p;
        }
        /// <summary>
        /// Utility function that sets a range from a string separated by '-'.
        /// </summary>
        /// <param name="txt">The text string to examine.</param>
        /// <param name="min">The lower limit of the range is returned.</param>
        /// <param name="max">The upper limit of the range is returned. Unlike in Python, this limit is included in the range.</param>
        protected void SetRange(string txt, out int min, out int max)
        {
            string[] parts = txt.Split('-');
            min = int.Parse(parts[0]);
            // max becomes exclusive and at least min + 1; "5-3" yields min 5, max 6. A text
            // without '-' throws.
            max = Math.Max(int.Parse(parts[1]), min) + 1;
        }
        /// <summary>
        /// Sub-generators can overwrite this method in order to extend the parameter list it returns.
        /// </summary>
        /// <returns>A string that lists all examples generation parameters.</returns>
        protected virtual string getParameterList()
        {
            return string.Format("size {0}-{1}", minsize, maxsize - 1);
        }
        /// <summary>
        /// Generators override this method to set all their standard parameters.
        /// If this generator knows this parameter, it sets it internally to the value 
        /// and returns 'true'. Else it passes the call up to the parent method. If no 
        /// parent object can use the parameter, they will return 'false'.
        /// </summary>
        /// <param name="name">the name of the parameter to set</param>
        /// <param name="value">the value it is set to</param>
        /// <returns>'true' iff this parameter can be set for all objects in the generator hierarchy</returns>
        protected virtual bool setParameter(string name, string value)
        {
            if (name.Equals("size"))
            {
                SetRange(value, out minsize, out maxsize);
                // Sizes are held at 3 or more; ForestGeneratorB indexes gridsize - 1 and needs
                // that.
                minsize = Math.Max(minsize, 3);
                maxsize = Math.Max(minsize + 1, maxsize);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Generators can override this method in order to add feature key words.
        /// </summary>
        /// <param name="name">the key word</param>
        /// <returns>'true' iff this key word can be used in all objects of the generator hierarchy</returns>
        protected virtual bool setFeature(string name)
        {
            return false;
        }
        /// <summary>
        /// Overriding this property allows to set and get the parameters.
        /// When getting this property, the parameter list as needed for setting 
        /// this parameter string is returned.
        /// When setting this property, the string in the format returned when 
        /// getting it are parsed and computed.
        /// </summary>
        public virtual string Parameters
        {
            get
            {
                return getParameterList();
            }
            set
            {
                try
                {
                    string[] parts = value.Split(space, StringSplitOptions.RemoveEmptyEntries);
                    for (int k = 0; k < parts.Length; k++)
                        if (k < parts.Length - 1 && setParameter(parts[k], parts[k + 1]))
                            k++;
                        else setFeature(parts[k]);
                }
                catch (Exception ex)
                {
                    Util.Communication.Say("Invalid parameters:\r\n" + ex.Message + "\r\n");
                }
            }
        }
        /// <summary>
        /// This method returns the full name of the problem. So far, this straightforwardly relied on what was set as name in the call to the constructor.
        /// </summary>
        /// <returns>this method returns the full name of a generator and its configuration.</returns>
        public override string ToString()
        {
            return name;
        }
    }

    class ExampleExampleGenerator : ExampleGenerator
    {
        private bool feature;
        private int param;

        public ExampleExampleGenerator(Collector<string> collector)
            : base(collector, "Example")
        {
        }

        /// <summary>
        /// Standard generator that creates yes and no instances of the example problem.
        /// </summary>
        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("a b a b a");
                sb.AppendLine("a a a a a");
                sb.AppendLine("a b b b a");
                CommitExample(sb.ToString(), true);
                sb.Clear();

                // Width is in [minsize, maxsize), since maxsize is exclusive.
                int width = r.Next(maxsize - minsize) + minsize;
                int height = r.Next(maxsize - minsize) + minsize;
                for (int i = 0; i < height; i++)
                {
                    for (int h = 0; h < width; h++) sb.Append("a ");
                    sb.AppendLine();
                }
                CommitExample(sb.ToString(), false);
            }
        }

        protected override string getParameterList()
        {
            return string.Format("{0} {1}param {2}",
                base.getParameterList(), (feature ? "feature " : ""), param);
        }

        protected override bool setFeature(string name)
        {
            if (base.setFeature(name)) return true;
            if (name.Equals("feature")) { feature = true; return true; }
            return false;
        }

        protected override bool setParameter(string name, string value)
        {
            if (base.setParameter(name, value)) return true;
            if (name.Equals("param"))
            {
                int i; if (int.TryParse(value, out i)) param = i;
                return true;
            }
            return false;
        }
    }

    class PermutationGenerator : ExampleGenerator
    {
        public PermutationGenerator(Collector<string> collector)
            : base(collector, "Permutations")
        {
        }
        /// <summary>
        /// Permutation problem generator for 'b' being permutation matrices, and some variations of that pattern.
        /// </summary>
        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                int width = r.Next(maxsize - minsize) + minsize;
                // Each row is width cells of two chars plus a CRLF written as such, so row length
                // is 2 * (width + 1) whatever the platform's newline.
                StringBuilder sb = new StringBuilder(2 * width * (width + 1));
                int[] p = Permutation(width);
                for (int i = 0; i < width; i++)
                {
                    for (int h = 0; h < width; h++)
                        sb.AppendFormat("{0} ", h == p[i] ? 'b' : 'a');
                    sb.Append("\r\n");
                }
                CommitExample(sb.ToString(), true);
                //make sub-permutation or whatever for alternate picture
                int mode = r.Next(4);
                int row = r.Next(width);
                switch (mode)
                {
                    case 0:
                        // Row offset plus 2 per column gives the cell's symbol; example: width 5,
                        // row 1, column 3 is index 12 + 6 = 18.
                        sb[row * 2 * (width + 1) + 2 * (p[row])] = 'a';
                        break;
                    case 1:
                        int col1;
                        do
                        {
                            col1 = r.Next(width);
                        } while (col1 == p[row]);
                        sb[row * 2 * (width + 1) + 2 * (col1)] = 'b';
                        break;
                    case 2:
                        int col2;
                        do
                        {
                            col2 = r.Next(width);
                        } while (col2 == p[row]);
                        sb[row * 2 * (width + 1) + 2 * (col2)] = 'b';
                        sb[row * 2 * (width + 1) + 2 * (p[row])] = 'a';
                        break;
                    case 3:
                        int row2;
                        do
                        {
                            row2 = r.Next(width);
                        } while (row == row2);
                        // Swaps the b positions of two rows, which keeps a permutation in rows and
                        // columns but is written to the negative output.
                        sb[row * 2 * (width + 1) + 2 * (p[row2])] = 'b';
                        sb[row * 2 * (width + 1) + 2 * (p[row])] = 'a';
                        sb[row2 * 2 * (width + 1) + 2 * (p[row])] = 'b';
                        sb[row2 * 2 * (width + 1) + 2 * (p[row2])] = 'a';
                        break;
                }
                //End
                int alter2 = r.Next(6);
                if (alter2 < 2)
                {
                    if (alter2 == 0)
                        sb.Remove((width - 1) * 2 * (width + 1), 2 * (width + 1));
                    else
                        for (int i = width - 1; i >= 0; i--)
                            sb.Remove(i * 2 * (width + 1), 2);
                }
                CommitExample(sb.ToString(), false);
            }
        }
    }

    class NumberGenerator : ExampleGenerator
    {
        public NumberGenerator(Collector<string> collector)
            : base(collector, "(L4) Numbers")
        {
        }
        /// <summary>
        /// Number problem generator.
        /// </summary>
        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                int width = minsize + r.Next(maxsize - minsize);
                int height = minsize + r.Next(maxsize - minsize);
                StringBuilder sb = new StringBuilder(2 * height * (width + 1));
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                        sb.AppendFormat("{0} ", 'a');
                    sb.Append("\r\n");
                }
                //insert number
                for (int h = 0; h < height; h++)
                {
                    int ns = r.Next(width);
                    // Each row gets exactly one b in the positive example.
                    sb[h * 2 * (width + 1) + (2 * ns)] = 'b';
                }
                CommitExample(sb.ToString(), true);
                int mod = 1;
                for (int i = 0; i < mod; i++)
                {
                    int row = r.Next(height), col = r.Next(width);
                    char c = sb[row * 2 * (width + 1) + 2 * col];
                    // Adding 2 turns a into c and b into d; the loop below swaps them back,
                    // flipping one cell.
                    if (c == 'a' || c == 'b') sb[row * 2 * (width + 1) + 2 * col] += (char)2;
                }
                for (int i = 0; i < sb.Length; i++)
                {
                    if (sb[i] == 'c') sb[i] = 'b';
                    else if (sb[i] == 'd') sb[i] = 'a';
                }
                CommitExample(sb.ToString(), false);
            }
        }
    }

    class SATGenerator : ExampleGenerator
    {
        const int TRUE = 1, FALSE = 2, NOTHING = 0;
        char[] symbols = new char[] { 'N', 'T', 'F' };
        int minw = 3, maxw = 15;
        int minh = 5, maxh = 20;

        public SATGenerator(Collector<string> collector)
            : base(collector, "SAT")
        {
        }

        protected override string getParameterList()
        {
            return string.Format("vars {0}-{1} clauses {2}-{3}",
                minw, maxw, minh, maxh);
        }

        protected override bool setParameter(string name, string value)
        {
            if (name.Equals("vars"))
            {
                SetRange(value, out minw, out maxw);
                maxw--;
                return true;
            }
            if (name.Equals("clauses"))
            {
                SetRange(value, out minh, out maxh);
                maxh--;
                return true;
            }
            return false;
        }

        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                // These bounds are inclusive, unlike the size range elsewhere; setParameter takes
                // back the 1 that SetRange adds to the max, so the stored max itself is reachable.
                int height = r.Next(maxh + 1 - minh) + minh;
                int width = r.Next(maxw + 1 - minw) + minw;
                int[,] clauses = new int[height, width];
                for (int j = 0; j < height; j++)
                    for (int i = 0; i < width; i++)
                        clauses[j, i] = r.Next(3);
                // Tries every assignment; the tests shift a long, so width must stay below 63.
                long assignments = 1L << width;
                bool sat = false;
                for (long assignment = 0; assignment < assignments; assignment++)
                {
                    bool satisfies = true;
                    for (int clause = 0; clause < height; clause++)
                    {
                        bool serviceable = false;
                        for (int var = 0; var < width && !serviceable; var++)
                            if ((clauses[clause, var] == TRUE && ((assignment & (1L << var)) != 0)) ||
                                (clauses[clause, var] == FALSE && ((assignment & (1L << var)) == 0)))
                                serviceable = true;
                        if (!serviceable)
                        {
                            satisfies = false;
                            break;
                        }
                    }
                    if (satisfies)
                    {
                        sat = true;
                        break;
                    }
                }

                StringBuilder sb = new StringBuilder(2 * height * (width + 1));
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                        sb.AppendFormat("{0} ", symbols[clauses[j, i]]);
                    sb.AppendLine();
                }

                // The same picture is positive when satisfiable and negative otherwise, so the
                // ratio is not fixed.
                CommitExample(sb.ToString(), sat);
            }
        }
    }

    class ForestGenerator : ExampleGenerator
    {
        public ForestGenerator(Collector<string> collector)
            : base(collector, "Forest 1")
        {
        }
        /// <summary>
        /// Create trees, one yes and up to n-1 different no versions.
        /// </summary>
        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                int size = r.Next(maxsize - minsize) + minsize;
                int treenumber = 1;
                int[,] tree = new int[size, size];
                // cntr chooses a random step at which the partial forest is saved as a positive
                // example.
                int cntr = r.Next(size * size);
                foreach (int leaf in Permutation(size * size))
                {
                    if (0 == (--cntr)) CommitExample(TreeToPicture(tree), true);
                    tree[leaf / size, leaf % size] = treenumber++;
                    // Each step uses a fresh id pair, so marks from earlier searches never count
                    // as visited.
                    if (dfs(tree, leaf, -1, treenumber))
                    {
                        CommitExample(TreeToPicture(tree), false);
                        tree[leaf / size, leaf % size] = 0;
                        // When cntr is already spent, the positive example was emitted, so the
                        // loop ends after the negative one.
                        if (cntr <= 0) break;
                        else CommitExample(TreeToPicture(tree), true);
                        break;
                    }
                    treenumber += 2;
                }
            }
        }

        protected static string TreeToPicture(int[,] tree)
        {
            StringBuilder sb = new StringBuilder();
            for (int y = 0; y < tree.GetLength(0); y++)
            {
                for (int i = 0; i < tree.GetLength(1); i++)
                    sb.Append(tree[y, i] == 0 ? "a " : "b ");
                sb.AppendLine();
            }
            return sb.ToString();
        }

        protected bool dfs(int[,] tree, int pos, int from, int dfsid)
        {
            int size = tree.GetLength(0);
            int y = pos / size, x = pos % size;
            // dfsid + 1 marks cells fully explored without finding a cycle.
            if (tree[y, x] == 0 || tree[y, x] == dfsid + 1)
                return false;
            // Reaching a cell already on the path, other than the one we came from, means a cycle.
            if (tree[y, x] == dfsid) return true;
            tree[y, x] = dfsid;
            if (x > 0 && pos - 1 != from && dfs(tree, pos - 1, pos, dfsid)) return true;
            if (y > 0 && pos - size != from && dfs(tree, pos - size, pos, dfsid)) return true;
            if (x < size - 1 && pos + 1 != from && dfs(tree, pos + 1, pos, dfsid)) return true;
            if (y < size - 1 && pos + size != from && dfs(tree, pos + size, pos, dfsid)) return true;
            tree[y, x] = dfsid + 1;
            return false;
        }
    }

    class ForestGeneratorB : ExampleGenerator
    {
        public ForestGeneratorB(Collector<string> collector)
            : base(collector, "Forest 2")
        {
        }
        /// <summary>
        /// Create trees, for now at least up to n-1 different no versions.
        /// </summary>
        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                int size = r.Next(maxsize - minsize) + minsize;
                int treenumber = 2;
                // Fixed b cells sit at even coordinates; example: size 7 gives a 4 by 4 grid.
                int gridsize = (size + 1) / 2;
                int[,] tree = new int[size, size];
                for (int i = 0; i < gridsize; i++)
                    for (int j = 0; j < gridsize; j++)
                        tree[i * 2, j * 2] = 1;
                int remove = -1;
                // Number of horizontal connectors; the same number of vertical ones follows, which
                // the permutation covers.
                int rmdown = (gridsize - 1) * gridsize;
                foreach (int leaf in Permutation(2 * rmdown))
                {
                    int x, y, n2 = leaf - rmdown;
                    if (n2 < 0)
                    {
                        y = 2 * (leaf / (gridsize - 1));
                        x = 1 + 2 * (leaf % (gridsize - 1));
                    }
                    else
                    {
                        y = 1 + 2 * (n2 % (gridsize - 1));
                        x = 2 * (n2 / (gridsize - 1));
                    }
                    tree[y, x] = treenumber++;
                    n2 = y * size + x;
                    if (dfs(tree, n2, -1, treenumber))
                    {
                        // Connectors closing a cycle are removed; the last one removed becomes the
                        // cycle in the negative example.
                        remove = n2;
                        tree[y, x] = 0;
                    }
                    treenumber += 2;
                }
                CommitExample(TreeToPicture(tree), true);
                tree[remove / size, remove % size] = 1;
                CommitExample(TreeToPicture(tree), false);
            }
        }

        protected static string TreeToPicture(int[,] tree)
        {
            StringBuilder sb = new StringBuilder();
            for (int y = 0; y < tree.GetLength(0); y++)
            {
                for (int i = 0; i < tree.GetLength(1); i++)
                    sb.Append(tree[y, i] == 0 ? "a " : "b ");
                sb.AppendLine();
            }
            return sb.ToString();
        }

        protected bool dfs(int[,] tree, int pos, int from, int dfsid)
        {
            int size = tree.GetLength(0);
            int y = pos / size, x = pos % size;
            if (tree[y, x] == 0 || tree[y, x] == dfsid + 1)
                return false;
            if (tree[y, x] == dfsid) return true;
            tree[y, x] = dfsid;
            if (x > 0 && pos - 1 != from && dfs(tree, pos - 1, pos, dfsid)) return true;
            if (y > 0 && pos - size != from && dfs(tree, pos - size, pos, dfsid)) return true;
            if (x < size - 1 && pos + 1 != from && dfs(tree, pos + 1, pos, dfsid)) return true;
            if (y < size - 1 && pos + size != from && dfs(tree, pos + size, pos, dfsid)) return true;
            tree[y, x] = dfsid + 1;
            return false;
        }
    }

    class FCLCGenerator : ExampleGenerator
    {
        public FCLCGenerator(Collector<string> collector)
            : base(collector, "(L6) First columnt equals last")
        {
        }
        /// <summary>
        /// Create pictures with three columns, one being yes, and the other being no.
        /// </summary>
        public override void Run(int n)
        {
            for (int k = 0; k < n; k++)
            {
                int height = minsize + r.Next(maxsize - minsize);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < height; i++)
                {
                    bool b = r.Next(2) == 1;
                    sb.Append(b ? "b " : "a ");
                    sb.Append(r.Next(2) == 1 ? "b " : "a ");
                    sb.Append(b ? "b " : "a ").Append("\r\n");
                }
                CommitExample(sb.ToString(), true);
                int row = r.Next(height);
                // Each row is three two-char cells plus a CRLF written as such, so row r starts at
                // index 8r.
                row *= 8;
                // Flips only the first column, so first and last columns differ in that row.
                sb[row] = sb[row] == 'a' ? 'b' : 'a';
                CommitExample(sb.ToString(), false);
            }
        }
    }
}
