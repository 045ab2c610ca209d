/*
 * Gives each type T one shared default instance, Empty, created with new T().
 */
namespace BrideVo.Common.Event
{
    public class EventBase<T> where T : new()
    {
        protected EventBase()
        {
        }

        public static T Empty = new T();
    }
}
