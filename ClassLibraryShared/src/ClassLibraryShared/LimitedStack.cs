/*
 * Keeps a last-in, first-out stack of at most capacity items, dropping the oldest item when a push
 * would exceed it. Pop on an empty stack returns default(T), so callers test IsEmpty when default
 * is a valid item. For example, with capacity 3, pushing A, B, C and D drops A, and pops give D,
 * C, B.
 */
using System.Collections.Generic;

namespace ClassLibraryShared
{
    public class LimitedStack<T>
    {
        LinkedList<T> undoStack = new LinkedList<T>();
        int capacity;

        public LimitedStack(int capacity)
        {
            this.capacity = capacity;
        }

        public void Clear()
        {
            undoStack.Clear();
        }

        public void Push(T item)
        {
            if (undoStack.Count >= capacity)
            {
                undoStack.RemoveFirst();
            }

            undoStack.AddLast(item);
        }

        public T Pop()
        {
            if (undoStack.Count == 0) return default(T);

            T last = undoStack.Last.Value;
            undoStack.RemoveLast();
            
            return last;
        }

        public bool IsEmpty()
        {
            return undoStack.Count == 0;
        }
    }
}
