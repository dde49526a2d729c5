/*
 * Contract for receiving attribute level counts with a priori rankings, attribute labels, and
 * per-attribute level labels, the arrays passed by ref.
 */
namespace BRASATEC.ZaldeVia
{
    public interface IAttInfoUser
    {
        void SetAttributeInfo(ref int[] alNumLevs, EAprioriRanking.Enum[] aenumAPrioriRanking);

        void SetAttributeLabels(ref string[] astrLabels);

        void SetLevelLabels(int lAtt, ref string[] astrLevelText);
    }
}
