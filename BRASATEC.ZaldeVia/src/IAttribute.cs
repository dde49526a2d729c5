/*
 * Contract for a cloneable attribute with a type and level list name, loaded from and saved to a
 * study file.
 */
namespace BRASATEC.ZaldeVia
{
    public interface IAttribute
    {
        EAttributeType.Enum AttributeType { get; }
        string LevelListName { get; }

        IAttribute Clone();

        void Load(CStudyFile oStudyFile);

        void Save(CStudyFile oStudyFile);
    }
}
