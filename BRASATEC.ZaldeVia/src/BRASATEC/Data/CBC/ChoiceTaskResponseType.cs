namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// What a CBC task's responses hold: one chosen concept, points allocated over the concepts,
    /// or a best (1) and a worst (-1) concept.
    /// </summary>
    public enum ChoiceTaskResponseType
    {
        DISCRETE_CHOICE = 0,
        CONSTANT_SUM = 1,
        BEST_WORST = 2
    }
}
