/*
 * Builds courses from course numbers and checks their geometry, meshes, determinism and glow
 * state. BuildCourse is the shared path: it starts a race with the same message the menu sends,
 * walks the segment ring from the start line, checks that neighbouring edges meet and that the
 * mesh objects match the chunks, and returns the segments. Positions reduces a course to respawn
 * points so that two builds can be compared, Holes counts hole rows, and Chunks walks the chunk
 * ring. Several tests build more than once in one Game, so each build must replace the meshes of
 * the build before it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackTests
{
    /// <summary>
    /// Starts a single-player race on the track as the menu does, lets the old course's meshes go,
    /// checks that the course is closed and fully meshed, and returns the segments from the start
    /// line on.
    /// </summary>
    private static List<TrackSegment> BuildCourse(Game game, int track, string courseNumber)
    {
        MainScript.Instance.RandomSeed = courseNumber;
        game.Send("Main Camera", "StartSinglePlayer", track);
        game.Frames(Game.FrameTime);

        int count = MainScript.Instance.NumSegments;
        Assert.True(count > 0);
        List<TrackSegment> segments = new List<TrackSegment>();
        TrackSegment segment = MainScript.StartChunk.FirstSegment;
        for (int i = 0; i < count; i++)
        {
            segments.Add(segment);
            // GetOffsetSegment with 1 steps to the next segment along the ring.
            segment = MainScript.StartChunk.GetOffsetSegment(segment, 1);
        }
        // Each segment's end edge meets the next one's start edge, the last one's the start line's.
        for (int i = 0; i < count; i++)
        {
            // The modulo wraps the last segment to the first. For example, with 40 segments, i =
            // 39 is compared with segments[0].
            TrackSegment next = segments[(i + 1) % count];
            // The UV corners (0,1) and (1,1) of one segment must lie within 0.01 of the corners
            // (0,0) and (1,0) of the next.
            Assert.True((segments[i].GetBeziSurface(new Vector2(0, 1)) - next.GetBeziSurface(new Vector2(0, 0))).magnitude < 0.01f);
            Assert.True((segments[i].GetBeziSurface(new Vector2(1, 1)) - next.GetBeziSurface(new Vector2(1, 0))).magnitude < 0.01f);
        }

        List<TrackChunk> chunks = Chunks();
        Track[] tracks = Object.FindObjectsOfType<Track>();
        Walls[] walls = Object.FindObjectsOfType<Walls>();
        Glow[] glows = Object.FindObjectsOfType<Glow>();
        // FindObjectsOfType counts every live object, so meshes left from an earlier build would
        // break these equalities. There is one Track and one Walls per chunk, and one Glow per
        // item-giving chunk.
        Assert.Equal(chunks.Count, tracks.Length);
        Assert.Equal(chunks.Count, walls.Length);
        Assert.Equal(chunks.Count(c => c.GivesItem), glows.Length);
        foreach (Mesh mesh in tracks.Select(t => t.GetComponent<MeshFilter>().mesh)
            .Concat(walls.Select(w => w.GetComponent<MeshFilter>().mesh))
            .Concat(glows.Select(g => g.GetComponent<MeshFilter>().mesh)))
        {
            Assert.True(mesh.vertexCount > 0);
            Assert.True(mesh.triangles.Length > 0);
            // Every triangle index must point at an existing vertex.
            Assert.True(mesh.triangles.Max() < mesh.vertexCount);
        }
        // Every strip between two rows has its faces, but none where its row is a hole.
        int strips = segments.Sum(s => Enumerable.Range(0, s.NumSegments - 1).Count(i => s.GetTextureIndex(i) >= 0));
        // Each counted strip should have RowSteps * 2 triangles. For example, 10 strips with a
        // RowSteps of 4 would need 80 triangles, that is 240 indices.
        Assert.Equal(strips * Track.RowSteps * 2, tracks.Sum(t => t.GetComponent<MeshFilter>().mesh.triangles.Length / 3));
        return segments;
    }

    private static List<TrackChunk> Chunks()
    {
        List<TrackChunk> chunks = new List<TrackChunk>();
        TrackChunk chunk = MainScript.StartChunk;
        // do-while adds the start chunk before the first check, and the loop ends when Next comes
        // back to it.
        do
        {
            chunks.Add(chunk);
            chunk = chunk.Next;
        } while (chunk != MainScript.StartChunk);
        return chunks;
    }

    private static List<Vector3> Positions(List<TrackSegment> segments)
    {
        return segments.Select(s => s.GetRespawnPoint()).ToList();
    }

    private static int Holes(List<TrackSegment> segments)
    {
        // The same strip count as in BuildCourse, but only of rows whose texture index is
        // negative.
        return segments.Sum(s => Enumerable.Range(0, s.NumSegments - 1).Count(i => s.GetTextureIndex(i) < 0));
    }

    [Fact]
    public void TutorialIsAClosedCourse()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            BuildCourse(game, 0, "Course Number");
            // Track 0 puts the game in training mode.
            Assert.True(MainScript.Instance.TrainingMode);
        }
    }

    [Fact]
    public void Track1FromACourseNumber()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            List<TrackSegment> course = BuildCourse(game, 1, "777");
            // A course built twice from the same number must have the same respawn points.
            Assert.Equal(Positions(course), Positions(BuildCourse(game, 1, "777")));

            // A point just past a piece's last row reads as its last row pair.
            TrackSegment piece = MainScript.StartChunk.FirstSegment;
            Vector3 side = piece.GetBeziSurface(new Vector2(1, 0.5f)), inside = piece.GetBeziSurface(new Vector2(0.9f, 0.5f));
            // side is the edge at u = 1 and inside is at 0.9, so side + (side - inside) lies 0.1
            // past the edge, and its UV x still reads 1.
            Assert.Equal(1, piece.GetUV(side + (side - inside)).x);

            // 779 has a jump over holes.
            List<TrackSegment> other = BuildCourse(game, 1, "779");
            Assert.True(Holes(other) > 0);
            // A different number must give a different course.
            Assert.NotEqual(Positions(course), Positions(other));
        }
    }

    [Fact]
    public void Track2FromACourseNumber()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            List<TrackSegment> course = BuildCourse(game, 2, "777");
            Assert.Equal(Positions(course), Positions(BuildCourse(game, 2, "777")));

            // Not a number: a random course each time.
            List<TrackSegment> random = BuildCourse(game, 2, "seven");
            // Two builds from the same text that is not a number must differ.
            Assert.NotEqual(Positions(random), Positions(BuildCourse(game, 2, "seven")));
        }
    }

    [Fact]
    public void GlowKeepsPlayerAndBotAlphas()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            MainScript.Instance.RandomSeed = "777";
            game.Send("Main Camera", "StartSinglePlayer", 1);
            List<TrackChunk> items = Chunks().Where(c => c.GivesItem).ToList();
            TrackChunk plain = Chunks().First(c => !c.GivesItem);
            // A chunk that gives no item has no glow for the player or for a bot.
            Assert.Equal(0, plain.GlowAlpha);
            Assert.Equal(0, plain.GetGlowAlphaForBot(0));

            // The first item run: its chunks up to the one that ends it.
            TrackChunk first = items.First(c => c.FirstSegment.SegmentStart);
            List<TrackChunk> run = new List<TrackChunk> { first };
            while (!run[run.Count - 1].LastSegment.SegmentEnd)
                run.Add(run[run.Count - 1].Next);
            // More item chunks than this run means that at least one other run exists, which the
            // checks below must leave alone.
            Assert.True(items.Count > run.Count);
            Assert.All(items, c => Assert.Equal(1, c.GlowAlpha));
            Assert.All(items, c => Assert.Equal(1, c.GetGlowAlphaForBot(3)));

            // Setting the player alpha and bot 2's alpha on one chunk must apply to every chunk in
            // its run, while bot 1 and the other runs stay at 1.
            first.GlowAlpha = 0.25f;
            first.SetGlowAlphaForBot(2, 0);
            foreach (TrackChunk c in items)
            {
                Assert.Equal(run.Contains(c) ? 0.25f : 1, c.GlowAlpha);
                Assert.Equal(run.Contains(c) ? 0 : 1, c.GetGlowAlphaForBot(2));
                Assert.Equal(1, c.GetGlowAlphaForBot(1));
            }
            Glow[] glows = Object.FindObjectsOfType<Glow>();
            // Only the glows of the run show the new alpha on their material.
            Assert.Equal(run.Count, glows.Count(g => g.renderer.material.color.a == 0.25f));

            // SetAllChunkAlphas reaches every item chunk and every glow renderer, but leaves the
            // per-bot alphas at 0.
            first.SetAllChunkAlphas(0.5f);
            Assert.All(items, c => Assert.Equal(0.5f, c.GlowAlpha));
            Assert.All(glows, g => Assert.Equal(0.5f, g.renderer.material.color.a));
            Assert.All(run, c => Assert.Equal(0, c.GetGlowAlphaForBot(2)));

            first.GoodPercent = 0;
            // A GoodPercent of 0 colours the run's glows pure red while keeping alpha 0.5.
            Assert.Equal(run.Count, glows.Count(g => g.renderer.material.color == new Color(1, 0, 0, 0.5f)));
            first.GoodPercent = 1;
            // After GoodPercent is set to 1, every glow, inside the run or not, must have more
            // blue than red.
            Assert.All(glows, g => Assert.True(g.renderer.material.color.b > g.renderer.material.color.r));
        }
    }
}
