using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Question kinds of the study printout; the number of a kind goes into the keys of its print templates.
    /// </summary>
    public static class EPrintStudyQuestionTypes
    {
        public enum Enum
        {
            PST_QUESTION,
            PST_ACA,
            PST_CBC,
            PST_CVA,
            PST_MAXDIFF,
            PST_ACBC
        };
    }
}
