// Placeholder for MiniJSON: the app imports the namespace (SubAppDataController.cs) but calls none of it.
namespace MiniJSON
{
    public static class Json
    {
    }
}
