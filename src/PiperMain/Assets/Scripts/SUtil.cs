/*
 * Throws a plain Exception carrying the message whenever the condition is false.
 */
using System;

public static class SUtil
{
    public static void ReleaseAssert(bool condition, string message)
    {
        if (!condition)
            throw new Exception(message);
    }
}
