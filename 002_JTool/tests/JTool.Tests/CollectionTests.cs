/*
 * Unit tests for CircularBuffer and FixedSizeQueue, using only their public members: insertion and
 * removal at both ends, overwriting once full, use as a stack and as a queue, the exceptions
 * thrown on empty or out-of-range access, and shrinking a queue's capacity.
 */
namespace JTool.Tests;

public class CollectionTests
{
    [Fact]
    public void CircularBuffer_InsertAndRemoveAtBothEnds()
    {
        var buffer = new CircularBuffer<int>(4);
        buffer.InsertLast(2);
        buffer.InsertLast(3);
        // InsertFirst goes before the current head, so two InsertLast calls followed by two
        // InsertFirst calls enumerate as 0, 1, 2, 3.
        buffer.InsertFirst(1);
        buffer.InsertFirst(0);
        Assert.True(buffer.IsFull);
        Assert.Equal([0, 1, 2, 3], buffer);

        buffer.RemoveFirst();
        buffer.RemoveLast();
        Assert.Equal([1, 2], buffer);
        Assert.Equal((1, 2), (buffer.First(), buffer.Last()));
        // The indexer counts from the current head: after 0 and 3 are removed, index 1 holds 2.
        buffer[1] = 5;
        Assert.Equal(5, buffer[1]);
    }

    [Fact]
    public void CircularBuffer_OverwritesWhenFull()
    {
        var buffer = new CircularBuffer<int>(3);
        foreach (var i in new[] { 1, 2, 3, 4, 5 })
            buffer.InsertLast(i);
        // With capacity 3, inserting 4 and 5 at the end pushes 1 and 2 out of the front.
        Assert.Equal([3, 4, 5], buffer);

        buffer.InsertFirst(9);
        // Inserting at the front of a full buffer drops the last item (5) instead, so Count stays
        // 3.
        Assert.Equal([9, 3, 4], buffer);
        Assert.Equal(3, buffer.Count);
    }

    [Fact]
    public void CircularBuffer_AsStackAndQueue()
    {
        var buffer = new CircularBuffer<string>(3);
        buffer.Push("a");
        buffer.Push("b");
        // Push and Pop both work on the end, Enqueue adds at the end and Dequeue takes from the
        // front: after Push a, Push b and Pop, Enqueue c leaves a, c.
        Assert.Equal("b", buffer.Pop());
        buffer.Enqueue("c");
        Assert.Equal("a", buffer.Dequeue());
        Assert.Equal("c", buffer.Dequeue());
        Assert.True(buffer.IsEmpty);
        Assert.Null(buffer.FirstOrDefault());
        Assert.Null(buffer.LastOrDefault());
    }

    [Fact]
    public void CircularBuffer_EmptyAndOutOfRange_Throw()
    {
        var buffer = new CircularBuffer<int>(2);
        Assert.Throws<InvalidOperationException>(() => buffer.First());
        Assert.Throws<InvalidOperationException>(() => buffer.Last());
        Assert.Throws<InvalidOperationException>(() => buffer.Pop());
        Assert.Throws<InvalidOperationException>(() => buffer.Dequeue());
        Assert.Throws<InvalidOperationException>(buffer.RemoveLast);
        // Indexing an empty buffer throws IndexOutOfRangeException, not InvalidOperationException,
        // and with one item index 1 is out of range even though the capacity is 2.
        Assert.Throws<IndexOutOfRangeException>(() => buffer[0]);
        buffer.Push(1);
        Assert.Throws<IndexOutOfRangeException>(() => buffer[1] = 2);
    }

    [Fact]
    public void FixedSizeQueue_DropsTheOldest()
    {
        var queue = new FixedSizeQueue<int>(3);
        for (var i = 1; i <= 5; i++)
            queue.Enqueue(i);
        Assert.Equal([3, 4, 5], queue);
        Assert.True(queue.IsFull);

        queue.Capacity = 2;
        Assert.Equal([4, 5], queue);
        // A capacity below 1 is stored as 1, which keeps only the newest item.
        queue.Capacity = 0;
        Assert.Equal(1, queue.Capacity);
        Assert.Equal([5], queue);
    }
}
