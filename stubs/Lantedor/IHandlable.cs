// Stand-in for the framework's handle contract (the framework assembly is not here): an object lent out through handles,
// told when the last handle is released.
namespace Lantedor
{
    public interface IHandlable<T> where T : class
    {
        Handle<T> GetHandle();

        void NotifyOnNoHandle();
    }
}
