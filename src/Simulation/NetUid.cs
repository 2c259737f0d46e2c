/*
 * Wraps a Guid in its own struct type; the constructor only stores the value it is given.
 */
using System;

public struct NetUid
{
    public Guid guid;

    public NetUid(Guid guid)
    {
        this.guid = guid;
    }
}
