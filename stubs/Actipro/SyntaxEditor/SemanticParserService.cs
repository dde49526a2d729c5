// Stands in for Actipro SyntaxEditor's SemanticParserService: the background parsing service the
// program starts and stops. This editor lexes as the text changes, so the service only records
// whether it runs.
namespace ActiproSoftware.SyntaxEditor
{
    public static class SemanticParserService
    {
        public static bool IsRunning { get; private set; }

        public static void Start()
        {
            IsRunning = true;
        }

        public static void Stop()
        {
            IsRunning = false;
        }
    }
}
