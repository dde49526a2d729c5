namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// How a CBC task offers "None": not at all, as an extra alternative in the task, or as a
    /// second (dual-response) question after the choice.
    /// </summary>
    public enum ChoiceTaskNoneOption
    {
        NONE = 0,
        NO_OPTION = 0,
        DO_NOT_INCLUDE = 0,

        TRADITIONAL = 1,

        DUAL_RESPONSE = 2
    }
}
