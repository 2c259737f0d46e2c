/*
 * Keeps unmanaged records in pooled, generation-checked slots. Slabs hands out slab indexes,
 * reuses freed ones, and turns a handle's 1-based slot and generation into a pointer or null;
 * PropStore wraps a pool of props and builds handles from freshly allocated slots. World uses
 * these pools for props, nodes and connection points.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public struct SlabHeader
{
    public bool allocated;
    public int index;
    /// <summary>
    /// Starts at 0 in fresh memory and rises by one each time the slot is freed, so a handle keeps
    /// working only until its slot is freed.
    /// </summary>
    public int generation;
}

// Fixed-size chunks of zeroed unmanaged memory that never move, so slot pointers stay valid. T must start with
// its SlabHeader. size = slots ever used; freed slots are zeroed and reused with the next generation.
public unsafe class Slabs<T> where T : unmanaged
{
    private const int slabLength = 256;

    private readonly List<IntPtr> chunks = new List<IntPtr>();
    private readonly Stack<int> freeIndices = new Stack<int>();
    public int size;

    public T* get(int index)
    {
        // Example: index 300 falls in chunk 300 / 256 = 1 at position 300 % 256 = 44.
        return (T*)chunks[index / slabLength] + index % slabLength;
    }

    public T* tryGet(int slot, int generation)
    {
        // Slot 0 is rejected, so a zeroed handle never resolves; slot s names slab index s - 1,
        // and slots never used are past size.
        if (slot <= 0 || slot > size)
            return null;
        T* item = get(slot - 1);
        SlabHeader* header = (SlabHeader*)item;
        // A freed slot has allocated cleared and a higher generation, so either test rejects an
        // old handle.
        return header->allocated && header->generation == generation ? item : null;
    }

    public int allocate()
    {
        int index;
        if (freeIndices.Count > 0)
        {
            // Freed indexes come back last in, first out, each still carrying the generation that
            // free gave it.
            index = freeIndices.Pop();
        }
        else
        {
            // A new zeroed chunk is added only when every slot in the existing chunks has been
            // used, e.g. at size 256 with one chunk.
            if (size == chunks.Count * slabLength)
                chunks.Add((IntPtr)NativeMemory.AllocZeroed(slabLength, (nuint)sizeof(T)));
            index = size++;
        }

        SlabHeader* header = (SlabHeader*)get(index);
        // The generation is left as it is: 0 for new memory, or the bumped value from free for a
        // reused slot.
        header->allocated = true;
        header->index = index;
        return index;
    }

    public void free(int index)
    {
        T* item = get(index);
        // The generation is read before the record is zeroed, then written back with the index so
        // the slot keeps its place in the sequence.
        int generation = ((SlabHeader*)item)->generation + 1;
        *item = default;
        ((SlabHeader*)item)->index = index;
        ((SlabHeader*)item)->generation = generation;
        freeIndices.Push(index);
    }

    ~Slabs()
    {
        // The chunks are released only when the Slabs object is finalized, so pointers taken from
        // it are valid until then.
        foreach (IntPtr chunk in chunks)
            NativeMemory.Free((void*)chunk);
    }
}

public struct AllocatorContext
{
}

public unsafe class PropStore
{
    public Slabs<Prop> slabs = new Slabs<Prop>();

    public PropHandle allocate(AllocatorContext allocator)
    {
        int index = slabs.allocate();
        // The generation is read straight from the just-allocated slot, so the handle resolves
        // until this slot is freed.
        return new PropHandle(index, slabs.get(index)->slabHeader.generation);
    }
}
