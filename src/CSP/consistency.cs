using System;
using System.Collections.Generic;
using System.Linq;
using LCRA;


namespace CSP
{
    /// <summary>
    /// A constraint satisfaction problem solved by backtracking with arc consistency, always
    /// picking the unassigned variable with fewest enabled values.
    /// </summary>
    class Problem
    {
        public Problem(Threading.ThreadSupervisor supervisor)
        {
            this.supervisor = supervisor;
        }

        /// <param name="varlist"> The list of all the problem variables </param>
        public void SetVariables(IEnumerable<Variable> varlist)
        {
            variables = new List<Variable>();
            foreach (Variable v in varlist)
                variables.Add(v);
        }

        /// <param name="constraint"> The constraint that allows us to check variable consistency </param>
        public void SetConstraint(ConstraintProvider constraint)
        {
            this.constraint = constraint;
        }

        /// <returns> Returns the problem variables </returns>
        public List<Variable> Variables
        {
            get { return variables; }
            set { variables = value; }
        }

        /// <summary> Restores variables to their original state, if the problem is not run again the next time this is called
        /// with the same variables, their state will be what it is now </summary>
        public void CleanVariables()
        {
            foreach (Variable v in variables)
            {
                // Cleared before resetting flags so that the Assigned and Enabled setters below do
                // not touch counter lists of a previous run.
                v.myProblem = null;
                v.Assigned = false;
                v.AssignedValue = null;
                v.Preferred = false;
                foreach (Value val in v.values)
                    if(!val.Dead)
                        val.Enabled = true;
            }
            preferredVariables.Clear();
        }

        /// <summary> Initializes all variables correctly, required before calling their FindSolution </summary>
        protected void PrepareVariables()
        {
            int highestappearances = 0;                                                 //highest enabled value count found
            for (int i = 0; i < variables.Count; i++)
            {
                List<Value> values = variables[i].values;
                int count = 0;
                foreach (Value val in values)
                {
                    val.myVariable = variables[i];                                      //give the value a back-reference to its variable
                    if (val.Enabled) count++;                                           //count the enabled values (ones that havent been removed)
                    // cast stays null for values that are not PartialReduction; the verifier reads
                    // it without a check.
                    val.cast = val as PartialReduction;
                }
                variables[i].EnabledValuesCount = count;                                //set the count that we counted to the variable
                highestappearances = System.Math.Max(highestappearances, count);        //find the max number of enabled values among all variables
            }
            // Example: if the largest count is 4, the array needs 5 slots to index counts 0..4.
            highestappearances++;                  //increase by one so that the highest count is a valid index
            possibilityCounters = new LinkedList<Variable>[highestappearances];                   //"possibilityCounters" is an array where we store which variables have how many values left
            for (int k = 0; k < highestappearances; k++)                                //initialize this. We use a LinkedList for constant time removal.
                possibilityCounters[k] = new LinkedList<Variable>();

            foreach (Variable v in variables)                                //and classify each variable by how many valid values it has
            {
                v.myProblem = this;
                // myProblem is set first so later count changes move the variable between lists.
                AddCount(v);
            }
        }

        /// <returns> Returns true if a solution exists </returns>
        public bool FindSolution(CSP.SolutionAcceptor acceptor = null)
        {
            int x;
            return FindSolution(out x, acceptor);
        }


        public bool FindSolution(out int stepsTaken, CSP.SolutionAcceptor acceptor = null)
        {
            return FindSolution(0, out stepsTaken, acceptor) == SolverResult.HasSolution;
        }

        public SolverResult FindSolution(int steplimit, CSP.SolutionAcceptor acceptor = null)
        {
            int dummy;
            return FindSolution(steplimit, out dummy, acceptor);
        }

        /// <returns> Returns a result enum indicating whether there is a solution or if it ran out of the given time</returns>
        public SolverResult FindSolution(int steplimit, out int stepsTaken, CSP.SolutionAcceptor acceptor = null)
        {
            // Clean must precede Prepare, since Prepare counts only values that are enabled at
            // that point.
            CleanVariables();
            PrepareVariables();
            this.acceptor = acceptor;
            // Depth 0 is below every assignment depth, which starts at 1, so values removed here
            // are never re-enabled by backtracking.
            EnsureArcConsistency(0);                     //first ensure the initial arc consistency
            SolverResult result = AssignVariables(steplimit, out stepsTaken);  //then actually assign the variables
            return result;
        }

        /// <summary> Used inside EnsureArcConsistency, takes all variables neighboring the one given, and enques edges leading from them to the one given </summary>
        protected void EnqueueEdgesLeadingTo(CSP.Variable v, Queue<KeyValuePair<Variable, Variable>> queue)
        {
            foreach (Variable n in constraint.NeighborVariables(v))
                if(!n.Assigned)
                    queue.Enqueue(new KeyValuePair<Variable, Variable>(n, v));
        }

        /// <summary> runs the arc consistency algorithm AC7, deleting inconsistent values </summary>
        /// <param name="depth"> the current depth of the resolution tree, values are classified based on this </param>
        /// <param name="invoker"> This method can optionally only check around one variable, useful when used with AssignVariable </param>
        /// <param name="disableCollector"> Having this collector allows the variable consistency check to collect all values it disables </param>
        public void EnsureArcConsistency(int depth, Variable invoker = null, LCRA.Collector<Value> disableCollector = null)
        {
            Queue<KeyValuePair<Variable, Variable>> queue = new Queue<KeyValuePair<Variable, Variable>>();  //construct the queue
            if (invoker != null)
                EnqueueEdgesLeadingTo(invoker, queue);                                               //if invoked around only one variable
            else                                                                                            //enque edges leading to it
                foreach (Variable v in variables)                                                      //otherwise, do it for all variables
                    EnqueueEdgesLeadingTo(v, queue);

            while (queue.Count > 0)                                                                         //while there are edges left
            {
                KeyValuePair<Variable, Variable> edge = queue.Dequeue();                                    //take an edge
                bool culled = constraint.CullVariable(edge.Key, edge.Value, depth, disableCollector);               //check variable consistency
                if (culled)
                    EnqueueEdgesLeadingTo(edge.Key, queue);                                                 //if variable was culled, add edges asociated to it
            }
        }

        /// <summary> Base method for choosing the next variable to consider </summary>
        protected Variable ChooseVariable()
        {
            // Hinted variables are always taken before the fewest-values heuristic.
            if (preferredVariables.Count > 0)                       //if we have better variable hints (remaining from backtracking)
            {
                return preferredVariables.Pop();                    //we choose a variable looking at it first
            }

            // The lowest non-empty count list holds the most constrained variables; a variable
            // with zero values is picked first so its failure shows at once.
            for (int i = 0; i < possibilityCounters.Length; i++)
                if (possibilityCounters[i].Count > 0)
                    return possibilityCounters[i].First.Value;

            return null;
        }

        public void HintFirstVariable(Variable v)
        {
            v.Preferred = true;
            preferredVariables.Push(v);
        }

        /// <returns> Return true if a solution is found </returns>
        protected CSP.SolverResult AssignVariables(int timelimit, out int stepsTaken)
        {
            stepsTaken = 0;
            if (variables.Count == 0)                                       //If asked for zero variables, there is trivially 
                return CSP.SolverResult.HasSolution;                              //a solution (an empty variable assignment)
            Stack<AssignmentProgress> assignedVariables = new Stack<AssignmentProgress>();          //lets start building the solution
            Variable v = ChooseVariable();                                  //just chose the first variable to assign

            if (v == null)                                                  //just in case
                return CSP.SolverResult.NoSolution;

            // Depth 1 keeps assignment depths apart from depth 0 used by the initial consistency
            // pass.
            assignedVariables.Push(new AssignmentProgress(v, 1));     //put it in the stack as first

            while (assignedVariables.Count > 0)                             //while there are variables we can opt from
            {
                if (supervisor != null && supervisor.CancelRequested())
                    return CSP.SolverResult.Timeout;

                AssignmentProgress current = assignedVariables.Pop();           //see what is the next one
                // When AssignNext fails, current is not pushed back, which returns to the previous
                // variable's next value.
                if (current.AssignNext())                                   //try to assign it
                {
                    assignedVariables.Push(current);                        //if successful, push back and continue
                    EnsureArcConsistency(current.Depth, current.Variable, current);        //run arc consistency here

                    if ((v = ChooseVariable()) == null)          //decide which is the next one to assign
                    {
                        // A rejected full solution does not end the search; the loop continues and
                        // the last variable tries its next value.
                        if (null == acceptor || acceptor.Accept(variables))
                            return CSP.SolverResult.HasSolution;
                    }
                    else
                        assignedVariables.Push(new AssignmentProgress(v, current.Depth + 1));

                    // A steplimit of 0 is never reached because stepsTaken is already 1, so 0
                    // means no limit.
                    if (++stepsTaken == timelimit) return CSP.SolverResult.Timeout;


                }
                //else, we remove it from the stack and declare it unassigned
            }
            return CSP.SolverResult.NoSolution;

        }

        /// <summary> Puts a variable in the count list corresponding to its current enabled values count for efficient access to the most conflictive variable </summary>
        public void AddCount(Variable v)
        {
            // Storing the list node lets RemoveCount unlink it in constant time.
            possibilityCounters[v.EnabledValuesCount].AddFirst(v);
            v.myCounter = possibilityCounters[v.EnabledValuesCount].First;
        }

        /// <summary> Removes the variable from its current count list </summary>
        public void RemoveCount(Variable v)
        {
            possibilityCounters[v.EnabledValuesCount].Remove(v.myCounter);
            v.myCounter = null;
        }

        private List<Variable> variables;                                         //containing our variables, in case we need their count

        protected Stack<Variable> preferredVariables = new Stack<Variable>();
        protected ConstraintProvider constraint;
        protected SolutionAcceptor acceptor;

        private Threading.ThreadSupervisor supervisor;
        
        private LinkedList<Variable>[] possibilityCounters;                                    //for each i, possibilityCounters[i] contains the unassigned variables with i enabled values
    }                                         


    class Value
    {
        /// <summary>
        /// Depths are small non-negative integers, so these two sentinels cannot collide with a
        /// real depth.
        /// </summary>
        const int ValueEnabled = Int32.MaxValue;
        const int ValueDisabled = Int32.MaxValue - 1;

        /// <summary> Returns true if the value has been disabled forever </summary>
        public bool Dead
        {
            get
            {
                return disabledInDepth == ValueDisabled;
            }
        }

        /// <summary> Returns true if the value currently enabled </summary>
        public bool Enabled
        {
            get
            {
                return disabledInDepth == ValueEnabled;
            }
            set
            {
                // Setting false marks the value Dead rather than disabling it at a depth.
                disabledInDepth = value ? ValueEnabled : ValueDisabled;
                if (this.myVariable != null)
                    this.myVariable.EnabledValuesCount += (value ? +1 : -1);
            }
        }

        /// <summary> Disable the value in a certain depth of the resolution tree </summary>
        /// <param name="depth"> the depth of the resolution tree at which the value is disabled </param>
        public void DisableInDepth(int depth)
        {
            // Only an enabled value is disabled; one already disabled keeps its original depth so
            // it returns at that depth's undo.
            if (this.disabledInDepth == Value.ValueEnabled)
            {
                this.disabledInDepth = depth;
                this.myVariable.EnabledValuesCount--;
            }
        }

        /// <summary> Restores the value in a certain depth of the resolution tree </summary>
        /// <param name="depth"></param>
        public void EnableInDepth(int depth)
        {
            // Restores only values disabled at exactly this depth, so undo at one level never
            // revives removals from shallower levels.
            if (this.disabledInDepth == depth)
            {
                this.disabledInDepth = Value.ValueEnabled;
                this.myVariable.EnabledValuesCount++;
            }
        }

        /// <summary> Returns whether the value has been disabled at this depth </summary>
        public bool IsDisabledInDepth(int depth)
        {
            return depth == this.disabledInDepth;
        }

        int disabledInDepth = ValueEnabled;							                //If it is not disabled, disabledInDepth = ValueEnabled

        public Variable myVariable;                                                 //back-reference to the variable having this value
        public LCRA.PartialReduction cast;                                          //cast of this to PartialReduction
    }

    class Variable
    {
        public LinkedListNode<Variable> myCounter;                              //Reference to myself inside the most conflictive vars linked list
        public List<Value> values = new List<Value>();						    //The list of local values.

        /// <summary> Return whether the variable is assigned, and sets it to its being assigned </summary>
        public bool Assigned
        {
            get
            {
                return this.assigned;
            }
            set
            {
                if (assigned && !value)
                {
                    if (this.myProblem != null)
                        this.myProblem.AddCount(this);
                    this.assigned = false;
                }
                else if (!assigned && value)
                {
                    if(this.myProblem != null)
                        this.myProblem.RemoveCount(this);
                    this.assigned = true;
                }
            }
        }

        /// <summary> Return the variable's count of enabled values, and updates its position
        /// relative to other variables accordingly </summary>
        public int EnabledValuesCount
        {
            get
            {
                return this.enabledValuesCount;
            }
            set
            {
                bool needresort = (this.Assigned == false && this.myProblem != null);
                // -1 marks a variable never counted, which is in no list and must not be removed.
                if (needresort && this.enabledValuesCount != -1)
                    myProblem.RemoveCount(this);
                this.enabledValuesCount = value;
                if (needresort && this.enabledValuesCount != -1)
                    myProblem.AddCount(this);
            }
        }

        /// <summary> Counts the number of enabled values (significantly slower than EnabledValuesCount) </summary>
        public int OptionsCount()
        {
            int res = 0;
            foreach (Value v in this.values)
                if (v.Enabled)
                    res++;
            return res;
        }


       
        bool assigned = false;							                       //Variable not taking any value

        //AssignedValue is the value currently assigned to the variable

        private int enabledValuesCount = -1;
        public bool Preferred;
        public Problem myProblem;
        public Value AssignedValue;
        public Variable()
        {

        }
    }


    /// <summary> This class stores the current state of a variable's processing </summary>
    class AssignmentProgress : LCRA.Collector<Value>
    {
        /// <summary> the variable contained </summary>
        internal Variable Variable
        {
            get
            {
                return variable;
            }
        }
        /// <summary> the recursion depth of the variable inside the archy being assembled </summary>
        public int Depth
        {
            get
            {
                return depth;
            }
        }

        /// <summary> This method gets the next consistent value to be assigned (which does not invalidate other variables) together with those
        /// values that cannot be assigned further ahead </summary>
        /// <returns> whether there are any values remaining </returns>
        public bool AssignNext()
        {
            // Undoes pruning caused by the previous value before trying the next one.
            foreach (Value v in causedDisables)                         //re-enable anything which took that value's place
                v.EnableInDepth(depth);
            causedDisables.Clear();                                     //disable previous value if there is one
            if (lastUsed >= 0)
                variable.values[lastUsed].DisableInDepth(depth);

            while (++lastUsed < variable.values.Count)                  //go over all values in the varible, starting from where we actually are
            {
                Value nextval = variable.values[lastUsed];          
                // Only values disabled at this depth by the constructor are candidates; values
                // pruned at shallower depths stay excluded.
                if (nextval.IsDisabledInDepth(depth))                   //if its disabled by something that came after us,
                {
                    // Re-enabling also bumps the variable's count, which the Assigned flag keeps
                    // out of the counter lists.
                    nextval.Enabled = true;                             //we still can use it
                    variable.AssignedValue = nextval;                   //assign it to the variable
                    return true;
                }
            }
            // Must be unassigned before values are re-enabled, so the variable reenters the
            // counter list with its final count.
            variable.Assigned = false;                                  //if theres no value left, set this variable to unassigned
            variable.AssignedValue = null;
            foreach (Value v in variable.values)                       //considered everything that we disabled again
                v.EnableInDepth(depth);                                //re-enable it
            return false;
        }

        public AssignmentProgress(Variable variable, int depth)
        {
            this.variable = variable;
            this.depth = depth;
            // Marks every enabled value with this depth so AssignNext can tell which values were
            // available here.
            foreach (Value v in variable.values)                       //disable all values that was disabled in previous assignment
                v.DisableInDepth(depth);                               //processes in still deeper assignments.
            // Set after disabling so the variable leaves its list at count 0 rather than moving
            // between lists.
            variable.Assigned = true;
        }

        public void CollectNew(Value item)
        {
            throw new NotSupportedException();
        }

        public void CollectExisting(Value item)
        {
            causedDisables.Add(item);
        }

        private Variable variable;        //the assigned variable
        protected List<Value> causedDisables = new List<Value>();
        private int lastUsed = -1;
        private int depth;
    }
}
