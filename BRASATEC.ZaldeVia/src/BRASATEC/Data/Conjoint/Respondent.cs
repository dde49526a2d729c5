using System;
using System.Collections.Generic;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// An ACBC respondent as the program reads him from the data: id, weight, covariates, the levels
    /// he kept, his priors, the level price adjustments and his tasks. The build coders turn him
    /// into a BuildRespondent.
    /// </summary>
    [Serializable]
    public class Respondent
    {
        private readonly List<Task> m_lstTasks = new List<Task>();

        public string ID { get; set; }

        public double Weight { get; set; }

        public double[] Demographics { get; set; }

        /// <summary>One flag per level of every attribute, in attribute order.</summary>
        public bool[] IncludedLevels { get; set; }

        /// <summary>Rows of prior values, each with one value per level of every attribute.</summary>
        public double[][] Priors { get; set; }

        /// <summary>Per attribute and level, the amount the level adds to the summed price.</summary>
        public double[][] IncrementalLevelValues { get; set; }

        public IList<Task> Tasks
        {
            get { return m_lstTasks; }
            set
            {
                m_lstTasks.Clear();
                if (value != null)
                    m_lstTasks.AddRange(value);
            }
        }

        public int TaskCount
        {
            get { return m_lstTasks.Count; }
        }

        public void AddTask(Task task)
        {
            m_lstTasks.Add(task);
        }
    }
}
