/*
 * A queue that holds at most Capacity items. Enqueue appends an item, then dequeues from the front
 * until the count fits, so the oldest items are dropped first. Enqueue hides the base method, so
 * the trimming only applies to calls made through this type.
 */
namespace System.Collections.Generic;

public class FixedSizeQueue<T> : Queue<T>
{
    public int Capacity
    {
        get => _capacity;
        set
        {
            // Values below 1 are raised to 1, and lowering the capacity drops the oldest items
            // immediately.
            _capacity = value < 1 ? 1 : value;
            lock (LOCK)
            {
                while (Count > _capacity)
                {
                    Dequeue();
                }
            }
        }
    }
    public bool IsFull => Count >= _capacity;
    public bool IsEmpty => Count <= 0;

    private readonly object LOCK = new();
    private int _capacity = 10;

    public FixedSizeQueue(int capacity = 10) : base(capacity)
    {
        Capacity = capacity;
    }

    new public void Enqueue(T item)
    {
        base.Enqueue(item);
        lock (LOCK)
        {
            while (Count > _capacity)
            {
                Dequeue();
            }
        }
    }
}
