/*
 * Defines generation-checked handles to prop, node and connection point slab records, each of
 * which resolves to a raw pointer through the current game's world. Prop and connection point
 * handles compare by both slot and generation, so two handles are equal only when they name the
 * same allocation. Node handles declare no equality members.
 */
using System;

// A handle names a slab slot: slot = index + 1 (0 = null, so default is the null handle) and the slot's generation
// when it was allocated (freeing bumps it, so old handles go stale). `h == null` binds to the H? operators and means
// "is the null handle".
public unsafe struct PropHandle : IEquatable<PropHandle>
{
    /// <summary>
    /// Slot 0 and generation 0; the constructor gives slot 0 only when index is -1.
    /// </summary>
    public static readonly PropHandle Null = default;

    public readonly int slot;
    public readonly int generation;

    public PropHandle(int index, int generation)
    {
        // Example: index 0 with generation 3 gives slot 1, which is distinct from the null
        // handle's slot 0.
        slot = index + 1;
        this.generation = generation;
    }

    /// <summary>
    /// Resolves through world.get; code that may hold a stale handle uses tryGetPointer and checks
    /// the result for null, as ItemSocket does.
    /// </summary>
    public Prop* p => PiperMain.p.game.world.get(this);

    public Prop* tryGetPointer()
    {
        return PiperMain.p.game.world.tryGet(this);
    }

    public bool Equals(PropHandle other) => slot == other.slot && generation == other.generation;
    public override bool Equals(object obj) => obj is PropHandle other && Equals(other);
    /// <summary>
    /// The hash uses the same two fields as equality, so equal handles hash alike when used as
    /// dictionary keys.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(slot, generation);

    public static bool operator ==(PropHandle a, PropHandle b) => a.Equals(b);
    public static bool operator !=(PropHandle a, PropHandle b) => !a.Equals(b);
    public static bool operator ==(PropHandle a, PropHandle? b) => a.Equals(b ?? default);
    public static bool operator !=(PropHandle a, PropHandle? b) => !a.Equals(b ?? default);
}

public unsafe struct NodeHandle
{
    public readonly int slot;
    public readonly int generation;

    public NodeHandle(int index, int generation)
    {
        slot = index + 1;
        this.generation = generation;
    }

    public Node* p => PiperMain.p.game.world.get(this);
}

public unsafe struct ConnectionPointHandle : IEquatable<ConnectionPointHandle>
{
    public readonly int slot;
    public readonly int generation;

    public ConnectionPointHandle(int index, int generation)
    {
        slot = index + 1;
        this.generation = generation;
    }

    /// <summary>
    /// Resolves through world.get; unlike PropHandle, no tryGet variant is offered.
    /// </summary>
    public ConnectionPoint* p => PiperMain.p.game.world.get(this);

    public bool Equals(ConnectionPointHandle other) => slot == other.slot && generation == other.generation;
    public override bool Equals(object obj) => obj is ConnectionPointHandle other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(slot, generation);

    public static bool operator ==(ConnectionPointHandle a, ConnectionPointHandle b) => a.Equals(b);
    public static bool operator !=(ConnectionPointHandle a, ConnectionPointHandle b) => !a.Equals(b);
    public static bool operator ==(ConnectionPointHandle a, ConnectionPointHandle? b) => a.Equals(b ?? default);
    public static bool operator !=(ConnectionPointHandle a, ConnectionPointHandle? b) => !a.Equals(b ?? default);
}
