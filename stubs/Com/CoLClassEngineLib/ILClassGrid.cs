// Stands in for CoLClassEngineLib.ILClassGrid of the latent class engine COM library: the report
// grid callback the caller hands to ILClassEngine.Estimate.
namespace CoLClassEngineLib
{
    public interface ILClassGrid
    {
        void BeginWriting();

        void AddTab(string bstrTitle);

        void WriteString(string bstr, ENUM_STRING_ALIGNMENT alignment, ENUM_FONT_STYLE fstyle, ENUM_CELL_STYLE cstyle);

        void WriteInt32(int l, ENUM_STRING_ALIGNMENT alignment, ENUM_FONT_STYLE fstyle, ENUM_CELL_STYLE cstyle);

        void WriteDouble(double d, ENUM_STRING_ALIGNMENT alignment, ENUM_FONT_STYLE fstyle, ENUM_CELL_STYLE cstyle);

        void Write();

        void LineFeed(int iNumRows);

        void FinishedWriting();
    }
}
