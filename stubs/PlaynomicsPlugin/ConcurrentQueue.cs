// Stand-in for PlaynomicsPlugin.ConcurrentQueue<T>: a queue that several threads may use at once.
using System.Collections.Generic;

namespace PlaynomicsPlugin
{
    public class ConcurrentQueue<T>
    {
        readonly Queue<T> queue = new Queue<T>();

        public int Count { get { lock (queue) return queue.Count; } }

        public void Enqueue(T item) { lock (queue) queue.Enqueue(item); }

        public T Dequeue() { lock (queue) return queue.Dequeue(); }
    }
}
