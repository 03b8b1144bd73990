// Replacement for the SemWeb library's query result types (SemWeb.Query.QueryResultSink,
// QueryResultBuffer, VariableBindings): only the members Privavel.Factic calls.
using System.Collections;
using System.Collections.Generic;

namespace SemWeb.Query
{
    /// <summary>One result row: the value of each variable in the order of the result head;
    /// an unbound variable has a null value.</summary>
    public class VariableBindings
    {
        private readonly Resource[] values;

        public VariableBindings(Resource[] values)
        {
            this.values = values;
        }

        public IList<Resource> Values { get { return values; } }

        public int Count { get { return values.Length; } }
    }

    /// <summary>Receives the rows of a query: Init with the variables first, then Add per row
    /// until Add answers false, then Finished.</summary>
    public abstract class QueryResultSink
    {
        public virtual void Init(Variable[] variables)
        {
        }

        public abstract bool Add(VariableBindings result);

        public virtual void Finished()
        {
        }
    }

    /// <summary>Keeps every row it receives.</summary>
    public class QueryResultBuffer : QueryResultSink, IEnumerable
    {
        private readonly List<VariableBindings> bindings = new List<VariableBindings>();

        public List<VariableBindings> Bindings { get { return bindings; } }

        public override void Init(Variable[] variables)
        {
            base.Init(variables);
            bindings.Clear();
        }

        public override bool Add(VariableBindings result)
        {
            bindings.Add(result);
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return bindings.GetEnumerator();
        }
    }
}
