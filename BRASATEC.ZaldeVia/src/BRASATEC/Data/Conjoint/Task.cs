using System;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// One ACBC task as the respondent saw it: the concepts (one row per concept, one 1-based level
    /// per attribute, 0 where the attribute is absent) and the response to each concept.
    /// </summary>
    [Serializable]
    public class Task
    {
        public TaskType Type { get; set; }

        public double[,] Concepts { get; set; }

        public double[] Responses { get; set; }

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
