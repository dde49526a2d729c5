namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// One MaxDiff set as a respondent answered it. Items, Best and Worst are 0-based item
    /// numbers; Best or Worst is -1 when that answer is not included.
    /// </summary>
    public class Task
    {
        public Task()
        {
            Best = -1;
            Worst = -1;
            AnchorResponse = DualAnchorResponse.None;
        }

        public int[] Items { get; set; }

        public int Best { get; set; }

        public int Worst { get; set; }

        public DualAnchorResponse AnchorResponse { get; set; }
    }
}
