namespace BRASATEC.ZaldeVia
{
    public class CCvaExerciseAna : IExerciseAna
    {
    }
}
