/*
 * Folds a stream of boolean values into one result: Reset sets the starting value, each Join
 * combines one value, and Result reads the outcome. Join's return value says whether that value
 * alone decides the result: true on a false input for And, and on a true input for Or.
 */
using System;

namespace LCRA {
    abstract class BooleanOperation {

        protected bool res;
        abstract public bool Join(bool value);
        abstract public void Reset();

        public bool Result {
            get { return res; }
        }

        protected BooleanOperation() {
        }
    }

    class BooleanAnd : BooleanOperation {
        public override bool Join(bool value) {
            res = res & value;
            return !value;
        }

        public override string ToString() {
            return "Intersection";
        }

        public override void Reset() {
            res = true;
        }
    }

    class BooleanOr : BooleanOperation {
        public override bool Join(bool value) {
            res = res | value;
            return value;
        }

        public override string ToString() {
            return "Union";
        }

        public override void Reset() {
            res = false;
        }
    }

    class BooleanSingleSelected : BooleanOperation {
        public Object SelectedResult;

        /// <summary>
        /// Keeps only the last value joined and always reports it as deciding.
        /// </summary>
        public override bool Join(bool value) {
            res = value;
            return true;
        }

        public override string ToString() {
            return "Selected automaton only";
        }

        /// <summary>
        /// Leaves the previous result in place.
        /// </summary>
        public override void Reset() {
        } // ignore
    }
}
