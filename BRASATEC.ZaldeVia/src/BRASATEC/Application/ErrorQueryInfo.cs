namespace BRASATEC.Application
{
    /// <summary>
    /// One problem found by ISupportErrorQueries.QueryErrors: its kind and the message shown to
    /// the user.
    /// </summary>
    public class ErrorQueryInfo
    {
        public ErrorQueryInfo(ErrorQueryType type, string text)
        {
            Type = type;
            Text = text;
        }

        public ErrorQueryType Type { get; private set; }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
