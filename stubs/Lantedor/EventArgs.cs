// Stand-in for the framework's generic event data (the framework assembly is not here): an event that carries one value.
namespace Lantedor
{
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
