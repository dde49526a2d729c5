using System.Collections.Generic;
using System.Linq;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// The coded MaxDiff respondents of one estimation with the item labels, the set size and
    /// the anchor method they were coded for.
    /// </summary>
    public class DataProvider
    {
        private readonly RespondentList<BuildRespondent> lstRespondents = new RespondentList<BuildRespondent>();

        private DataProvider()
        {
        }

        public static DataProvider Create(IEnumerable<string> labels, int setsize, AnchorMethod anchor)
        {
            return new DataProvider
            {
                Labels = labels.ToArray(),
                SetSize = setsize,
                AnchorMethod = anchor
            };
        }

        public string[] Labels { get; private set; }

        public int SetSize { get; private set; }

        public AnchorMethod AnchorMethod { get; private set; }

        public int NumItems
        {
            get { return Labels.Length; }
        }

        /// <summary>
        /// Parameters of the coded tasks: the items less the reference item, or every item when
        /// anchored.
        /// </summary>
        public int NumVariables
        {
            get { return ConstraintCoder.ParameterCount(NumItems, AnchorMethod); }
        }

        public int NumRespondents
        {
            get { return lstRespondents.Count; }
        }

        public BuildRespondent GetRespondent(int idx)
        {
            return lstRespondents[idx];
        }

        public RespondentList<BuildRespondent>.Writer GetRespondentWriter()
        {
            return lstRespondents.GetWriter();
        }
    }
}
