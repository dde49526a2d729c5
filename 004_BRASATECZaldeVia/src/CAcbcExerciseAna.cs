namespace BRASATEC.ZaldeVia
{
    public class CAcbcExerciseAna : IExerciseAna
    {
    }
}
