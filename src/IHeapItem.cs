/*
 * Contract for heap elements: each is comparable and stores its own position in the heap.
 */
using System;

public interface IHeapItem<T> : IComparable<T> {

    int heapIndex
    {
        get;
        set;
    }
}
