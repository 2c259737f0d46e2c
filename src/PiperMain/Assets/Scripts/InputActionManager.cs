using System.Collections.Generic;

public class InputActionManager
{
    // Queued player actions (the …Data structs, boxed), applied at the next tick.
    public readonly List<object> pending = new List<object>();

    public void add<T>(T action) where T : struct
    {
        pending.Add(action);
    }
}
