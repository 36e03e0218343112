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

    /// <summary>
    /// The title that TitleText shows at the main menu: a text that is none of the countdown's
    /// steps nor the hero menu's title.
    /// </summary>
    public static string Title(this Game game)
    {
        string title = game.Texts()["TitleText"];
        Assert.False(string.IsNullOrEmpty(title));
        Assert.DoesNotContain(title, new[] { "3", "2", "1", "GO", "CHOOSE YOUR HERO" });
        return title;
    }
}
