/*
 * Keeps a queue of spare reference objects so that callers can reuse them instead of allocating
 * new ones. New takes the oldest queued item or, when the queue is empty, creates one with the
 * parameterless constructor, then passes it to the optional newRoutine; Return puts an item at the
 * back. Returned items are not checked, so an item returned twice is queued twice and can be
 * handed to two callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ResourcePool
{
    public class Pool<T>
        where T : class, new()
    {
        public Queue<T> Queue
        {
            get { return queue; }
        }
        private Queue<T> queue;

        private Action<T> newRoutine;

        /// <summary>
        /// capacity only sizes the queue at the start; Return can grow it past that, and no
        /// newRoutine is set.
        /// </summary>
        public Pool(int capacity)
        {
            queue = new Queue<T>(capacity);
        }

        public Pool(Action<T> newRoutine, int capacity, bool allocate)
        {
            this.newRoutine = newRoutine;
            queue = new Queue<T>(capacity);

            // With allocate set, capacity items are built up front, and each one goes through
            // newRoutine; the routine runs on the same item again when New hands it out.
            if (allocate)
            {
                for (int i = 0; i < capacity; i++)
                {
                    T item = new T();
                    queue.Enqueue(item);

                    if (this.newRoutine != null)
                    {
                        this.newRoutine(item);
                    }
                }
            }
        }

        public Pool()
        {
            queue = new Queue<T>();
        }

        public Pool(Action<T> newRoutine) : this()
        {
            this.newRoutine = newRoutine;
        }

        public int Count
        {
            get { return queue.Count; }
        }

        public T New(string id)
        {
            T item;

            // Reuses the item queued longest; a new one is made only when the queue is empty.
            if (queue.Count > 0)
            {
                item = queue.Dequeue();
            }
            else
            {
                item = new T();
            }

            // Signal that a new item has been created
            if (newRoutine != null)
            {
                newRoutine(item);
            }

            return item;
        }

        public void Return(T item)
        {
            queue.Enqueue(item);
        }
    }
}
