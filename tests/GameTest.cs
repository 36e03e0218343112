using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameTest
{
    /// <summary>
    /// Runs frames until the condition holds, for at most some seconds of real time (a WWW
    /// request is answered in real time).
    /// </summary>
    public static bool RunUntil(this Game game, Func<bool> done, double seconds = 10)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < seconds)
        {
            game.Frames(Game.FrameTime);
            Thread.Sleep(1);
        }
        return done();
    }
}
