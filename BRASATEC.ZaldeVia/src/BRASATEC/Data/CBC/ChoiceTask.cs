using System;

namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// One CBC task as a respondent answered it: the concepts shown (one row per concept, one
    /// 1-based level per attribute, 0 where absent), the response to each concept, the time taken,
    /// and the dual-response None answer where the task has one.
    /// </summary>
    [Serializable]
    public class ChoiceTask
    {
        public ChoiceTask()
        {
            TaskLabel = string.Empty;
            DualResponseChoice = DualNoneResponse.MISSING;
        }

        public string TaskLabel { get; set; }

        public ChoiceTaskType TaskType { get; set; }

        public int ResponseTime { get; set; }

        public double[,] Concepts { get; set; }

        public double[] Responses { get; set; }

        public DualNoneResponse DualResponseChoice { get; set; }

        public int DualResponseTime { get; set; }

        public int NumConcepts
        {
            get { return Concepts == null ? 0 : Concepts.GetLength(0); }
        }

        public int NumAttributes
        {
            get { return Concepts == null ? 0 : Concepts.GetLength(1); }
        }

        public double this[int concept, int attribute]
        {
            get { return Concepts[concept, attribute]; }
            set { Concepts[concept, attribute] = value; }
        }
    }
}
