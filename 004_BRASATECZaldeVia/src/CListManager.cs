namespace BRASATEC.ZaldeVia
{
    public class CListManager
    {
    }
}
