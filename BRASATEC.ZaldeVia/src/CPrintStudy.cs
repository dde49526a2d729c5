namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Numbers of the printed study's ACBC question templates. A question that prints its exercise's template
    /// records itself in the print settings under "number_exerciseId"; later questions of the exercise then
    /// refer to it instead of printing the template again. The numbers start at 100, apart from the
    /// EPrintStudyQuestionTypes numbers that key the other templates in the same settings.
    /// </summary>
    public static class CPrintStudy
    {
        public enum EProgressCounters
        {
            PC_ACBC_SCREENING_TEMPLATE = 100,
            PC_ACBC_MUST_HAVE_TEMPLATE,
            PC_ACBC_UNACCEPTABLE_TEMPLATE,
            PC_ACBC_CHOICE_TASK_TEMPLATE,
            PC_ACBC_CALIBRATION_TEMPLATE
        }
    }
}
