using System;
using System.Collections.Generic;

namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// A CBC respondent as read from the data: id, covariates and the tasks he answered, in task
    /// order.
    /// </summary>
    [Serializable]
    public class CBCRespondent
    {
        private readonly List<ChoiceTask> m_lstTasks = new List<ChoiceTask>();

        public string ID { get; set; }

        public double[] Demographics { get; set; }

        public IList<ChoiceTask> Tasks
        {
            get { return m_lstTasks; }
        }

        public int TaskCount
        {
            get { return m_lstTasks.Count; }
        }

        public void AddTask(ChoiceTask task)
        {
            m_lstTasks.Add(task);
        }
    }
}
