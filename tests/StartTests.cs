/*
 * Checks what the game does at start-up, along with a few parts that can be tested on their own:
 * the keep-awake request, a stored preference, the loading menu giving way to the main menu, the
 * version check against the harness's update server, the Ctrl+S screenshot, the XZ vector
 * extensions, and the collision result for each wall type. Each test builds a Game in a using
 * block and steps it with Frames or RunUntil. Private state is read by reflection, and OS state
 * through a P/Invoke into kernel32.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Windows call that sets the thread's execution state and returns the state in effect before
    /// it.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint flags);

    [Fact]
    public void StartShowsTheMainMenu()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            // Start's keep-awake request: continuous, away mode, display and system.
            Assert.Equal(0x80000043u, SetThreadExecutionState(0x80000000u));
            Assert.Equal(1.5f, PlayerPrefs.GetFloat("Split13_0"));
            Assert.True(MenuManager.Instance.MenuPercent(MenuManager.LoadingMenu) > 0);
            // RunUntil reports whether the condition became true; here the update server must have
            // been asked exactly once.
            Assert.True(game.RunUntil(() => game.UpdateServer.Asked == 1));

            game.Frames(5);
            // After more time the loading menu is fully hidden and menu 0 is fully shown.
            Assert.Equal(0, MenuManager.Instance.MenuPercent(MenuManager.LoadingMenu));
            Assert.Equal(1, MenuManager.Instance.MenuPercent(0));
            game.Title();
            Assert.Equal("COPYRIGHT", game.Texts()["Copyright"]);
            Assert.Equal(new Color(1, 1, 1, 0.45f), GameObject.Find("TitleBar").guiTexture.color);
            Assert.True(GameObject.Find("SeedButton").guiTexture.enabled);
        }
    }

    [Theory]
    [InlineData("0.2.03", 1, "v0.2.03")]
    [InlineData("0.2.02", 2, "")]
    [InlineData(null, 0, "")]
    public void VersionCheckComparesThePublishedVersion(string published, int status, string newVersion)
    {
        // Each case publishes a version on the harness's server; the null case still passes one
        // but makes it unreachable.
        using (Game game = new Game(published ?? "0.2.03"))
        {
            if (published == null)
            {
                // Port 0 asks the OS for a free port; the listener is then stopped, so the proxy
                // points at a port nothing listens on and the request ends with an error.
                TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                WWW.Proxy = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
            }
            game.Frames(Game.FrameTime);
            // Reads MainScript's private _UpdateInfo request by reflection so the test can wait
            // for it to finish.
            WWW request = (WWW)typeof(MainScript).GetField("_UpdateInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainScript.Instance);
            Assert.True(game.RunUntil(() => request.isDone));
            game.Frames(Game.FrameTime);
            // An error is expected only in the unreachable case, where both the status and
            // NewVersion stay at 0 and empty.
            Assert.Equal(published == null, !string.IsNullOrEmpty(request.error));
            Assert.Equal(status, MainScript.Instance.VersionUpdateStatus);
            Assert.Equal(newVersion, MainScript.Instance.NewVersion);
        }
    }

    [Fact]
    public void CtrlSTakesAScreenshot()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        string before = Directory.GetCurrentDirectory();
        try
        {
            // The current directory is changed because the test expects the screenshot to be
            // written to it.
            Directory.SetCurrentDirectory(folder);
            using (Game game = new Game())
            {
                game.Frames(Game.FrameTime);
                game.Press(KeyCode.S);
                game.Frames(Game.FrameTime);
                // S without Control takes no screenshot.
                Assert.Empty(Directory.GetFiles(folder));

                game.Hold(KeyCode.LeftControl);
                game.Press(KeyCode.S);
                game.Frames(Game.FrameTime);
                // Exactly one file named Shot*.png must appear.
                Assert.Single(Directory.GetFiles(folder, "Shot*.png"));
            }
        }
        finally
        {
            // Restored and removed in finally, so a failed assertion does not leave the process in
            // the temporary folder.
            Directory.SetCurrentDirectory(before);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void ToVector2AndToVector3MapXAndZ()
    {
        // The y component is dropped, and x and z become the Vector2's x and y.
        Assert.Equal(new Vector2(1, 3), new Vector3(1, 2, 3).ToVector2());
        Assert.Equal(new Vector3(1, 0, 3), new Vector2(1, 3).ToVector3());
        // The optional argument sets y, which is 0 by default.
        Assert.Equal(new Vector3(1, 5, 3), new Vector2(1, 3).ToVector3(5));
    }

    [Fact]
    public void BumperWallsBounceAndSolidWallsStop()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            MainScript.Instance.RandomSeed = "777";
            // Calls StartSinglePlayer directly rather than through the camera message.
            MainScript.Instance.StartSinglePlayer(2);
            HashSet<int> hit = new HashSet<int>();
            TrackSegment first = MainScript.StartChunk.FirstSegment;
            for (int i = 0; i < MainScript.Instance.NumSegments; ++i)
            {
                TrackSegment segment = MainScript.StartChunk.GetOffsetSegment(first, i);
                foreach (Wall wall in new[] { segment._WallLeft, segment._WallRight })
                {
                    // Open walls cannot be hit and are skipped.
                    if (wall.IsOpen())
                        continue;
                    // From the middle of the road to as far beyond the wall's middle.
                    Vector3 last = segment.GetBeziSurface(new Vector2(0.5f, 0.5f));
                    // Begin + End - centre reflects the road centre through the wall's midpoint.
                    // For example, a midpoint of (10, 0) and a centre of (0, 0) give (20, 0), so
                    // the path crosses the wall at its middle.
                    Vector3 next = (wall.Begin + wall.End - last.ToVector2()).ToVector3(last.y);
                    Vector3 v = next - last;
                    Vector3 bounceNormal = Vector3.zero;
                    int result = MainScript.CalculateCollideNext(segment, ref v, ref last, ref next, ref bounceNormal, 0.5f);
                    // Walls that the path does not reach are skipped and not counted.
                    if (result == MainScript.CCN_NONE)
                        continue;
                    bool bumper = wall._Type == Wall.WT_BUMPER_WHITE || wall._Type == Wall.WT_BUMPER_BLUE;
                    // Bumpers must bounce with a nonzero normal, and other closed walls must stop
                    // the racer with none.
                    Assert.Equal(bumper ? MainScript.CCN_BOUNCE : MainScript.CCN_SOLID, result);
                    Assert.Equal(bumper, bounceNormal != Vector3.zero);
                    hit.Add(wall._Type);
                }
            }
            // The set of walls that were hit must include the red solid, blue bumper and white
            // bumper types.
            Assert.Superset(new HashSet<int> { Wall.WT_SOLID_RED, Wall.WT_BUMPER_BLUE, Wall.WT_BUMPER_WHITE }, hit);
        }
    }
}
