/*
 * Contract for getting and setting per-exercise analysis objects keyed by integer id.
 */
namespace BRASATEC.ZaldeVia
{
    public interface IAnaManager
    {
        IExerciseAna ExerciseAnaById(int lId);
        void SetExerciseAnaById(int lId, IExerciseAna oExerciseAna);
    }
}
