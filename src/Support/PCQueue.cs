/*
 * A producer/consumer queue with its own worker thread. TryEnqueue adds an item while fewer than
 * size items wait; the worker hands each item, in order, to onDequeued and reports a throwing
 * handler through onException before going on. Clear drops what waits, and Dispose stops the
 * worker without waiting for it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SOLNOTEC.Support
{
    public class PCQueue<T> : IDisposable
    {
        public event Action<T> onDequeued;
        public Action<string, Exception> onException;

        #region implementation
        readonly Queue<T> _items = new Queue<T>();
        readonly int _size;
        readonly string _name;
        bool _disposed;
        #endregion

        public PCQueue(string name, ThreadPriority priority, int size)
        {
            _name = name;
            _size = size;

            var worker = new Thread(work) { Name = name, Priority = priority, IsBackground = true };
            worker.Start();
        }

        public bool TryEnqueue(T item)
        {
            lock (_items)
            {
                if (_disposed || _items.Count >= _size)
                    return false;

                _items.Enqueue(item);
                Monitor.Pulse(_items);
                return true;
            }
        }

        public void Clear()
        {
            lock (_items)
                _items.Clear();
        }

        public void Dispose()
        {
            lock (_items)
            {
                _disposed = true;
                Monitor.Pulse(_items);
            }
        }

        #region implementation

        void work()
        {
            while (true)
            {
                T item;
                lock (_items)
                {
                    while (!_disposed && _items.Count == 0)
                        Monitor.Wait(_items);

                    if (_disposed)
                        return;

                    item = _items.Dequeue();
                }

                try
                {
                    onDequeued?.Invoke(item);
                }
                catch (Exception ex)
                {
                    onException?.Invoke(_name, ex);
                }
            }
        }

        #endregion
    }
}
