using System.Collections.Generic;

namespace BRASATEC.Application
{
    /// <summary>
    /// The problems a settings object collects in QueryErrors. A message added without a kind is
    /// an error.
    /// </summary>
    public class ErrorQueryList : List<ErrorQueryInfo>
    {
        public void Add(string text)
        {
            Add(new ErrorQueryInfo(ErrorQueryType.Error, text));
        }

        public void Add(string format, params object[] args)
        {
            Add(new ErrorQueryInfo(ErrorQueryType.Error, string.Format(format, args)));
        }

        public void Add(ErrorQueryType type, string text)
        {
            Add(new ErrorQueryInfo(type, text));
        }

        public void Add(ErrorQueryType type, string format, params object[] args)
        {
            Add(new ErrorQueryInfo(type, string.Format(format, args)));
        }
    }
}
