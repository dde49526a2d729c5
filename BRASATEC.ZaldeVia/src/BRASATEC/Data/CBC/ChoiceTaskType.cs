namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// Where a CBC task's concepts come from: the pre-generated design or the user's fixed task.
    /// </summary>
    public enum ChoiceTaskType
    {
        PRE_GEN_DESIGN = 0,
        USER_SPECIFIED = 1
    }
}
