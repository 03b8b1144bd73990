/*
 * Pairs a result's URI with its display label; both values are set once in the constructor and
 * never change.
 */
namespace Privavel.Factic.SessionState
{
    public class ResultState
    {
        private string m_URI;
        public string URI { get { return m_URI; } private set { m_URI = value; } }

        private string label;

        public string Label { get { return label; } }

        public ResultState(string uri, string label)
        {
            URI = uri;
            this.label = label;
        }

    }
}
