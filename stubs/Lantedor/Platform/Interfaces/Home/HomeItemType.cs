// Stand-in for the platform's home page contract (the framework assembly is not here): what an item of the home page is.
namespace Lantedor.Platform.Interfaces.Home
{
    public enum HomeItemType
    {
        Task,
        PublicTask,
        UserTask,
        UserFolder,
        Back
    }
}
