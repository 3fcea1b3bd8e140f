namespace LCRA
{
	/// <summary>
	/// Identity is the id alone; the name, weight and position are not part of equality.
	/// </summary>
	class Symbol
	{
		public const int UndefinedWeight = -1;

		public int Rank;


        /// <summary>
        /// unique identifier of the symbol
        /// </summary>
	    int id;

		public string Name
		{
			get
			{
				return name;
			}
		}

		public int ID
		{
			get
			{
				return id;
			}
		}

		public int Weight
		{
			get
			{
				return weight;
			}
            set
            {
                weight = value;
            }
		}

		/// <summary>
		/// weight of the symbol
		/// </summary>
		int weight;

		string name;

		/// <summary>
		/// The weight is left undefined.
		/// </summary>
		public Symbol(int id, string name)
		{
			this.id = id;
			this.weight = UndefinedWeight;
			this.name = name;
		}

		public Symbol(int id, int weight, string name,int row=-1,int col=-1)
		{
            this.id = id;
			this.weight=weight;
			this.name=name;
            Row = row;
            Col = col;
		}

		/// <summary>
		/// Throws when obj is not a Symbol, and a null obj throws as well.
		/// </summary>
		public override bool Equals(object obj)
		{
			return (((Symbol)obj).id == id);
		}

		public override int GetHashCode()
		{
			return id.GetHashCode();
		}

		public override string ToString()
		{
            if (name != null)
                return name;
            return "_" + id.ToString();
		}

		/// <summary>
		/// tag for communication with PicturePlotter
		/// </summary>
		public int Col = -1;


		/// <summary>
		/// tag for communication with PicturePlotter
		/// </summary>
		public int Row = -1;


		/// <summary>
		/// Shared border symbol with id 0 and weight 0. Row 0 with Col -1 leaves SymbolTable
		/// columns unconstrained for it.
		/// </summary>
		public static Symbol
			Border = new Symbol(0, 0, "#",0,-1);
	}
}
