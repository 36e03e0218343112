/*
 * Drives whole races and single racing mechanics through the Game harness. Each test starts a race
 * from the main menu with StartRace, then steps Engine.Frame by Game.FrameTime while setting keys,
 * and finally asserts on Racer and MainScript state. SteerByKeys is the shared autopilot: it aims
 * at a point a few segments ahead and holds arrow keys, so the player can finish a course without
 * AI control. The helpers read the global MainScript.Instance, Racer.Racers and Input, and each
 * test disposes its Game in a using block. Every frame loop has a cap, and the assertions after a
 * loop show whether its condition was reached.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RacerTests
{
    /// <summary>
    /// A single-player race from the main menu, run up to the GO.
    /// </summary>
    private static Game StartRace(int track, string seed = "777")
    {
        Game game = new Game();
        // Runs the menu for a while before the seed is set and the race is started.
        game.Frames(3);
        // The seed is set before StartSinglePlayer is sent so that the course is built from it.
        MainScript.Instance.RandomSeed = seed;
        // Starts the race through a message to the camera object rather than by calling MainScript
        // directly.
        game.Send("Main Camera", "StartSinglePlayer", track);
        // Waits up to 600 frames for the countdown; the assertion below fails if the race has not
        // reached RS_DURING by then.
        for (int i = 0; i < 600 && MainScript.Instance.RaceState != MainScript.RS_DURING; ++i)
            Engine.Frame(Game.FrameTime);
        Assert.Equal(MainScript.RS_DURING, MainScript.Instance.RaceState);
        return game;
    }

    private static Racer Player
    {
        // Single throws if there is no human racer or more than one.
        get { return Racer.Racers.Single(r => !r.IsAI); }
    }

    private static TrackSegment SegmentAt(Vector3 position)
    {
        // Passes 0 where OnTrack and SteerByKeys pass the racer's CurrentSegment.
        return MainScript.Instance.GetSegment(position, 0);
    }

    private static bool OnTrack(Racer racer)
    {
        TrackSegment segment = MainScript.Instance.GetSegment(racer.transform.position, racer.CurrentSegment);
        // A negative order is read as no segment found, so both the order check and Contains must
        // pass.
        return segment.order >= 0 && segment.Contains(racer.transform.position) == TrackSegment.TSC_INSIDE;
    }

    /// <summary>
    /// Holds the arrow keys that turn the racer toward the AI target a few segments ahead.
    /// </summary>
    private static void SteerByKeys(Racer racer, bool accelerate)
    {
        TrackSegment segment = MainScript.Instance.GetSegment(racer.transform.position, racer.CurrentSegment);
        // Off the track the angle stays 0, so neither arrow is held and the racer only goes
        // straight.
        float angle = 0;
        if (segment.order >= 0)
        {
            // The target is the AI target point of the segment four ahead in the same chunk's
            // sequence.
            Vector3 target = MainScript.Instance.GetChunk(segment.ChunkX, segment.ChunkY).GetOffsetSegment(segment, 4).GetAITargetPoint(0);
            Vector3 to = target - racer.transform.position;
            Vector3 forward = racer.transform.forward;
            // Atan2(x, z) gives a heading about the y axis, measured from +z toward +x, and
            // DeltaAngle gives the signed difference in -180..180. For example, facing +z (0°)
            // with the target along +x (90°) gives 90, which holds the right arrow.
            angle = Mathf.DeltaAngle(Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        }
        // Within ±4 degrees neither arrow is held.
        Input.SetKey(KeyCode.LeftArrow, angle < -4);
        Input.SetKey(KeyCode.RightArrow, angle > 4);
        Input.SetKey(KeyCode.UpArrow, accelerate);
    }

    private static void Place(Racer racer, TrackSegment segment)
    {
        // Only the transform is set, and the racer faces along the segment.
        racer.transform.position = segment.GetRespawnPoint();
        racer.transform.rotation = Quaternion.LookRotation(segment.GetForward());
    }

    /// <summary>
    /// Four bots and the player, who keeps behind the bots until they are all in.
    /// </summary>
    private static void RaceFromCourseNumber(int track)
    {
        using (Game game = StartRace(track))
        {
            Racer player = Player;
            // The bot list is taken once and reused for every frame of the loop.
            List<Racer> bots = Racer.Racers.Where(r => r.IsAI).ToList();
            Assert.Equal(4, bots.Count);

            float raceTime = -1;
            // Up to 60*400 frames; a FinishTime of 0 means not yet finished.
            for (int i = 0; i < 60 * 400 && player.FinishTime == 0; ++i)
            {
                bool botsIn = bots.All(b => b.FinishTime > 0);
                // Accelerates only once all bots are in, or while the player is more than 0.01
                // behind the slowest bot. For example, with the slowest bot at 0.50, the player
                // accelerates at 0.48 and coasts at 0.495. This keeps the player last, which gives
                // place 5 below.
                SteerByKeys(player, botsIn || player.PercentComplete < bots.Min(b => b.PercentComplete) - 0.01f);
                Engine.Frame(Game.FrameTime);
                // RaceTime is captured on the finishing frame so it can be compared with
                // FinishTime.
                if (player.FinishTime > 0)
                    raceTime = MainScript.Instance.RaceTime;
            }

            // RawLap 4 means the first start-line crossing plus three laps, and ItemPower above 0
            // shows that each bot picked up an item.
            Assert.All(bots, b => Assert.True(b.FinishTime > 0 && b.RawLap == 4 && b.ItemPower > 0));
            Assert.Equal(MainScript.RS_AFTER, MainScript.Instance.RaceState);
            // One more frame after the race ends before the menu is checked.
            Engine.Frame(Game.FrameTime);
            Assert.True(MenuManager.Instance.MenuPercent(MenuManager.GoingBack) > 0);
            Assert.Equal(player.FinishTime, MainScript.Instance.BestTime);
            Assert.Equal(raceTime, player.FinishTime);
            // Sorted by finish time, the racers must hold places 1 to 5 in order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Racer.Racers.OrderBy(r => r.FinishTime).Select(r => r.RacePlace));
            for (int lap = 1; lap <= 3; ++lap)
                Assert.True(MainScript.Instance.LapTime(lap) > 0);
            // Float sums of the same frame times, three against one.
            Assert.InRange(MainScript.Instance.LapTime(1) + MainScript.Instance.LapTime(2) + MainScript.Instance.LapTime(3), player.FinishTime - 0.05f, player.FinishTime + 0.05f);

            // The camera rides behind the player, who carries a spotlight on track 2's night.
            Assert.True((Camera.main.transform.position - player.transform.position).magnitude < 15);
            Assert.Equal(track == 2, player.GetComponentInChildren<Light>() != null);
        }
    }

    [Fact]
    public void Track1RaceFromACourseNumber()
    {
        RaceFromCourseNumber(1);
    }

    [Fact]
    public void Track2RaceFromACourseNumberWithHeadlights()
    {
        RaceFromCourseNumber(2);
    }

    [Fact]
    public void TutorialThePlayerAloneFinishes()
    {
        using (Game game = StartRace(0))
        {
            Racer player = Player;
            Assert.Single(Racer.Racers);
            Assert.Equal(1, player.CurrentLap);
            for (int i = 0; i < 60 * 300 && player.FinishTime == 0; ++i)
            {
                SteerByKeys(player, true);
                Engine.Frame(Game.FrameTime);
            }

            // As in the race test, the start crossing plus three laps gives a RawLap of 4, and
            // PercentComplete is exactly 1 at the finish.
            Assert.Equal(4, player.RawLap);
            Assert.Equal(1f, player.PercentComplete);
            Assert.Equal(MainScript.RS_AFTER, MainScript.Instance.RaceState);
            Assert.Equal(player.FinishTime, MainScript.Instance.BestTime);
            Assert.Equal(1, player.RacePlace);
        }
    }

    [Fact]
    public void SolidWallsStopAndBumpersThrowBack()
    {
        using (Game game = StartRace(0))
        {
            // Straight at the right wall of the start line, x = 22.5.
            Racer player = Player;
            // A yaw of 90 degrees faces +x.
            player.transform.rotation = Quaternion.Euler(0, 90, 0);
            game.Hold(KeyCode.UpArrow);
            // On every one of 180 frames the racer must stay short of the wall and on the track.
            for (int i = 0; i < 180; ++i)
            {
                Engine.Frame(Game.FrameTime);
                Assert.True(player.transform.position.x < 22.5f);
                Assert.True(OnTrack(player));
            }
            // Ending within 0.5 of the wall shows that the racer actually reached it and did not
            // stop early.
            Assert.True(player.transform.position.x > 22);
        }

        using (Game game = StartRace(2))
        {
            Racer player = Player;
            TrackChunk chunk = MainScript.StartChunk;
            // Walks the chunk ring to the first chunk whose first segment has a bumper on its
            // left.
            while (chunk.FirstSegment._WallLeft._Type != Wall.WT_BUMPER_BLUE && chunk.FirstSegment._WallLeft._Type != Wall.WT_BUMPER_WHITE)
                chunk = chunk.Next;
            TrackSegment segment = chunk.GetOffsetSegment(chunk.FirstSegment, 10);
            Wall wall = segment._WallLeft;
            // Starts 15 units out from the wall's midpoint along its normal and faces back along
            // the normal, so the racer drives straight into the wall.
            Vector2 middle = (wall.Begin + wall.End) * 0.5f;
            Vector3 start = (middle + wall.Normal * 15).ToVector3();
            start.y = segment.GetHeight(start);
            player.transform.position = start;
            player.transform.rotation = Quaternion.LookRotation(-wall.Normal.ToVector3());
            // Eight frames before the throttle is held.
            for (int i = 0; i < 8; ++i)
                Engine.Frame(Game.FrameTime);

            game.Hold(KeyCode.UpArrow);
            float nearest = float.MaxValue;
            float rebound = 0;
            for (int i = 0; i < 150; ++i)
            {
                Engine.Frame(Game.FrameTime);
                // Height is used as the racer's distance from the wall.
                float distance = wall.Height(player.transform.position.ToVector2());
                // Each new minimum resets rebound, and the max after it records how far the racer
                // was thrown back. For example, distances 15, 8, 2, 1, 4, 6 give nearest 1 and
                // rebound 6.
                if (distance < nearest)
                    nearest = rebound = distance;
                rebound = Mathf.Max(rebound, distance);
            }
            // The racer never crossed the wall, and it came back more than 3 units after the
            // closest approach.
            Assert.True(nearest > 0);
            Assert.True(rebound > nearest + 3);
        }
    }

    [Fact]
    public void RacersOffTheTrackOrOverAHoleRespawn()
    {
        using (Game game = StartRace(1, "1"))
        {
            Racer player = Player;
            // The expected spot is the respawn point of the respawn segment for the segment at the
            // origin.
            Vector3 respawn = MainScript.Instance.GetRespawnSegment(SegmentAt(Vector3.zero)).GetRespawnPoint();
            // A point off the track on course "1".
            player.transform.position = new Vector3(30, 0.3f, 0);
            // Runs until the position equals the respawn point exactly, or for at most 120 frames.
            for (int i = 0; i < 120 && player.transform.position != respawn; ++i)
                Engine.Frame(Game.FrameTime);
            Assert.Equal(respawn, player.transform.position);

            // The jump's hole, whose piece starts a respawnable chunk.
            TrackChunk chunk = MainScript.StartChunk;
            while (chunk.FirstSegment.Type != TrackSegment.TS_MID_SAND_JUMP)
                chunk = chunk.Next;
            TrackSegment hole = chunk.GetOffsetSegment(chunk.FirstSegment, 10);
            // A negative texture index at row 5 marks that row as a hole.
            Assert.True(hole.GetTextureIndex(5) < 0);
            Place(player, hole);
            // Waits until the racer is counted at the chunk's first segment, where it should
            // respawn.
            for (int i = 0; i < 120 && player.CurrentSegment != chunk.FirstSegment.order; ++i)
                Engine.Frame(Game.FrameTime);
            Assert.Equal(chunk.FirstSegment.GetRespawnPoint(), player.transform.position);
            Assert.True(OnTrack(player));
        }
    }

    [Fact]
    public void LapsCountCrossingsOfTheStartLine()
    {
        using (Game game = StartRace(1))
        {
            Racer player = Player;
            Assert.Equal(0, player.RawLap);
            Assert.Equal(1, player.CurrentLap);
            Assert.Equal(0f, player.PercentComplete);

            // The line is the start chunk's far end, z = 33.75.
            player.transform.position = new Vector3(0, 0.3f, 30);
            game.Hold(KeyCode.UpArrow);
            for (int i = 0; i < 120 && player.RawLap == 0; ++i)
                Engine.Frame(Game.FrameTime);
            Assert.Equal(1, player.RawLap);
            Assert.Equal(1, player.CurrentLap);
            // Crossing the line puts the racer on segment 0.
            Assert.Equal(0, player.CurrentSegment);
            // PercentComplete is checked only after one more frame.
            game.Frames(1);
            Assert.True(player.PercentComplete > 0);

            // Driven back over the line, the lap is taken away again.
            player.transform.rotation = Quaternion.Euler(0, 180, 0);
            for (int i = 0; i < 240 && player.RawLap == 1; ++i)
                Engine.Frame(Game.FrameTime);
            Assert.Equal(0, player.RawLap);
            Assert.Equal(0f, player.PercentComplete);
        }
    }

    [Fact]
    public void GlowingChunksRaiseItemPowerUntilTheNextLap()
    {
        using (Game game = StartRace(1))
        {
            Racer player = Player;
            TrackChunk chunk = MainScript.StartChunk;
            while (!chunk.GivesItem)
                chunk = chunk.Next;
            Assert.Equal(1f, chunk.GlowAlpha);

            // Placed at the start of the first item-giving chunk.
            Place(player, chunk.FirstSegment);
            Engine.Frame(Game.FrameTime);
            // Drives until the racer's segment passes the chunk's last segment.
            int end = chunk.EndSegmentIndex;
            for (int i = 0; i < 600 && player.CurrentSegment <= end; ++i)
            {
                SteerByKeys(player, true);
                Engine.Frame(Game.FrameTime);
            }
            Assert.True(player.ItemPower > 0.5f);
            // Driving the chunk once turns its glow fully off.
            Assert.Equal(0f, chunk.GlowAlpha);

            // Driven again while dark, it gives nothing.
            float power = player.ItemPower;
            Place(player, chunk.FirstSegment);
            for (int i = 0; i < 60; ++i)
            {
                SteerByKeys(player, true);
                Engine.Frame(Game.FrameTime);
            }
            Assert.Equal(power, player.ItemPower);

            // A new lap lights it again.
            Place(player, MainScript.StartChunk.LastSegment);
            for (int i = 0; i < 300 && chunk.GlowAlpha == 0; ++i)
            {
                SteerByKeys(player, true);
                Engine.Frame(Game.FrameTime);
            }
            Assert.Equal(1f, chunk.GlowAlpha);
        }
    }

    [Fact]
    public void HardTurnAtSpeedBuildsSlidePowerSpentOnStraightening()
    {
        using (Game game = StartRace(0))
        {
            Racer player = Player;
            game.Hold(KeyCode.UpArrow);
            game.Frames(2.5f);
            // Driving straight builds no slide power.
            Assert.Equal(0, player.SlidePower);

            game.Hold(KeyCode.LeftArrow);
            game.Frames(0.45f);
            // About 0.45 of a hard left at speed fills the slide power to 1.
            Assert.Equal(1, player.SlidePower);

            Vector3 before = player.transform.position;
            Engine.Frame(Game.FrameTime);
            // Speed over one frame while turning: the distance moved divided by the frame time.
            float turning = (player.transform.position - before).magnitude / Game.FrameTime;
            game.Release(KeyCode.LeftArrow);
            before = player.transform.position;
            Engine.Frame(Game.FrameTime);
            // The same measure on the first frame after releasing the turn.
            float burst = (player.transform.position - before).magnitude / Game.FrameTime;
            Assert.Equal(0, player.SlidePower);
            // Straightening spends the slide power and makes the racer more than 3 units per
            // second faster than while turning.
            Assert.True(burst > turning + 3);
        }
    }
}
