using System;
using UnityEngine;
using Xunit;

// The engine stand-in and PiperMain.p are global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game on a fresh scene: the scene's props first (Level.Place), then PiperMain, then one frame.
public static class GameFixture
{
    public static World world => PiperMain.p.game.world;

    public static PiperMain Boot(Action buildScene = null)
    {
        // Reset runs before the scene callback, so that anything the callback places belongs to
        // this test's scene only.
        Engine.Reset();
        buildScene?.Invoke();
        PiperMain main = new GameObject("PiperMain").AddComponent<PiperMain>();
        // One frame after AddComponent, so tests start from a game that has already run rather
        // than a freshly added component.
        Commands.Frames(1);
        return main;
    }

    public static void Frames(int count) => Commands.Frames(count);

    /// <summary>
    /// Math.Round rounds halves to even, so a ratio of 2.5 gives 2 frames, and anything under half
    /// a frame gives none.
    /// </summary>
    public static void Seconds(float seconds) => Commands.Frames((int)Math.Round(seconds / Commands.FrameTime));
}
