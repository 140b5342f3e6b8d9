// Stand-in for ootii's message dispatcher (com.ootii.Messages): the scripts import the namespace but call nothing in it.
namespace com.ootii.Messages
{
    public static class MessageDispatcher { }
}
