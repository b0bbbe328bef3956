/*
 * Generic pair: ID of type T, Name of type K.
 */
namespace Crowd.Alerting.Models
{
    public class KeyValue<T, K>
    {
        public T ID { get; set; }
        public K Name { get; set; }
    }
}
