/*
 * Drives a Game instance frame by frame through the multiplayer flow on PhotonServer rooms:
 * joining a course, the lobby label and ready countdown, the race and its finish, ranks and
 * points, spectating and networked block expiry. Each test opens the scene with Open, which runs
 * three seconds and puts 777 in the course field, and usually joins through Join, which sends
 * JoinCourse and runs 2.5 s. Remote players are added and removed on PhotonServer, and the tests
 * act for them by writing their Ready and RaceFinishTime custom properties through SetReady and
 * Finish. Screen text is read by object name through game.Texts(), so every label string must
 * match exactly.
 */
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The multiplayer course on the Photon stand-in's server; the remote players run no code, so only
/// this client's racer drives.
/// </summary>
public class NetTests
{
    /// <summary>
    /// Follows one full cycle on course 777, from joining through a race on track 0 to the start of
    /// the next race on track 1. The waits are timed against the counters the labels show.
    /// </summary>
    [Fact]
    public void MultiplayerRaceOnCourse777()
    {
        using (Game game = Open())
        {
            game.Send("Main Camera", "JoinCourse");
            // At 1.5 s the join has not completed; one more second lets the menu report the joined
            // course.
            game.Frames(1.5f);
            Assert.Equal("CONNECTING...", game.Texts()["MenuText"]);
            game.Frames(1);
            Assert.Equal("IN COURSE 777 WITH 0 OTHER PLAYERS", game.Texts()["MenuText"]);
            Assert.Equal("WAITING FOR PLAYERS", Label(game));

            // A second player in the room is what turns the master's label from waiting into an
            // offer to start.
            PhotonPlayer remote = PhotonServer.AddRemotePlayer("Remote");
            game.Frames(Game.FrameTime);
            Assert.Equal("START 2 PLAYERS", Label(game));

            game.Send("Main Camera", "StartCourse");
            game.Frames(Game.FrameTime);
            Assert.Equal("READY? 15", Label(game));
            game.Frames(1);
            Assert.Equal("READY? 14", Label(game));
            // Only this client is ready here, so the count stays at 14 and only the wording
            // changes.
            game.Send("Main Camera", "Ready");
            game.Frames(Game.FrameTime);
            Assert.Equal("STARTING IN 14", Label(game));
            // Once the remote player is ready too, every player is ready and the count drops
            // straight to 1.
            SetReady(remote);
            game.Frames(Game.FrameTime);
            Assert.Equal("STARTING IN 1", Label(game));

            // Just past that last second the race loads track 0 and spawns only this client's
            // racer, at x -2.25.
            game.Frames(1.1f);
            Assert.Equal(0, MainScript.Instance.CurrentTrackNumber);
            // The course layout is kept so the end of the test can compare it with single-player
            // track 1.
            string course0 = Course();
            Racer racer = Racer.Racers[0];
            Assert.Single(Racer.Racers);
            Assert.Equal(-2.25f, racer.transform.position.x);
            // Each RunUntil gives the title up to 2 s to reach the next step of 3, 2, 1, GO.
            Assert.True(game.RunUntil(() => game.Texts()["TitleText"] == "3", 2));
            Assert.True(game.RunUntil(() => game.Texts()["TitleText"] == "2", 2));
            Assert.True(game.RunUntil(() => game.Texts()["TitleText"] == "1", 2));
            Assert.True(game.RunUntil(() => game.Texts()["TitleText"] == "GO", 2));
            Assert.Equal(MainScript.RS_DURING, MainScript.Instance.RaceState);

            FinishLaps(game, racer);
            // The finish time is published as a double, so the racer's float time is widened
            // before comparing.
            Assert.Equal((double)racer.FinishTime, PhotonNetwork.player.customProperties["RaceFinishTime"]);
            game.Frames(1.5f);
            // 1.5 s after the finish this client, the only one with a time, ranks first, which is
            // worth 14 points.
            Assert.Equal(1, PhotonNetwork.player.customProperties["Rank"]);
            Assert.Equal(14, PhotonNetwork.player.customProperties["Points"]);
            Assert.Equal("RACE LEADERBOARD. TIME TO NEXT RACE: 8.5", game.Texts()["MenuText"]);

            // Nine seconds in 0.1 s steps outlasts the 8.5 s leaderboard, leaving a new ready
            // countdown and no racer.
            game.Frames(9, 0.1f);
            Assert.Equal("READY? 15", Label(game));
            Assert.False(MainScript.Instance.PlayerExists);
            game.Send("Main Camera", "Ready");
            SetReady(remote);
            // With both players ready again, 1.2 s starts track number 1 with this client's racer
            // and the second track's skybox.
            game.Frames(1.2f, 0.1f);
            Assert.Equal(1, MainScript.Instance.CurrentTrackNumber);
            Assert.True(MainScript.Instance.PlayerExists);
            Assert.Equal(MainScript.Instance.Track2Skybox, RenderSettings.skybox);

            // Course 0 is single-player track 1's course for 777.
            MainScript.Instance.StartSinglePlayer(1);
            Assert.Equal(course0, Course());
        }
    }

    /// <summary>
    /// Checks the lobby rules: the racer type is published only while connected, a course field
    /// that is not a number picks a random room, and starting needs two players and the master
    /// client.
    /// </summary>
    [Fact]
    public void LobbyStartsWithTwoPlayersByTheMaster()
    {
        using (Game game = Open())
        {
            // Before any join, SetRacerType writes no custom property, the state is NONE and the
            // countdown is below zero.
            MainScript.Instance.SetRacerType(2);
            Assert.Equal(NetStateEnum.NONE, Net.Instance.NetState);
            Assert.True(Net.Instance.NetCountdown < 0);
            Assert.Null(PhotonNetwork.player.customProperties["RacerType"]);

            // A course field that holds no number joins a random course.
            MainScript.Instance.RandomSeed = "Course Number";
            Join(game);
            // The random room's name is a number from 0 to 999999.
            Assert.InRange(int.Parse(PhotonNetwork.room.name), 0, 999999);
            MainScript.Instance.SetRacerType(2);
            Assert.Equal(2, PhotonNetwork.player.customProperties["RacerType"]);
            // Alone in the room, the master's start request leaves the label waiting.
            game.Send("Main Camera", "StartCourse");
            game.Frames(0.1f);
            Assert.Equal("WAITING FOR PLAYERS", Label(game));

            // Back after leaving, this player is no longer the master, and only the master starts.
            string course = PhotonNetwork.room.name;
            // The remote player joins before this client leaves, so on rejoining the remote player
            // is the master.
            PhotonPlayer remote = PhotonServer.AddRemotePlayer("Remote");
            PhotonNetwork.Disconnect();
            game.Frames(0.1f);
            Assert.Equal(NetStateEnum.NONE, Net.Instance.NetState);
            MainScript.Instance.RandomSeed = course;
            Join(game);
            game.Send("Main Camera", "StartCourse");
            game.Frames(0.1f);
            // Two players give the start label, but this client's StartCourse, as a non-master,
            // starts no countdown.
            Assert.Equal("START 2 PLAYERS", Label(game));

            // The master leaves: this player takes over.
            PhotonServer.AddRemotePlayer("Other");
            PhotonServer.RemovePlayer(remote);
            game.Send("Main Camera", "StartCourse");
            game.Frames(0.1f);
            Assert.Equal("READY? 15", Label(game));
            // Starting the course numbers the players: this client 0, the other 1.
            Assert.Equal(0, PhotonNetwork.player.customProperties["Num"]);
            Assert.Equal(1, PhotonNetwork.otherPlayers[0].customProperties["Num"]);
        }
    }

    /// <summary>
    /// The countdown starts at 15: after 2.5 s the label reads 13, and this client's ready keeps it
    /// counting, at 12 one second later.
    /// </summary>
    [Fact]
    public void CountdownDropsOnceEveryPlayerIsReady()
    {
        using (Game game = Open())
        {
            Join(game);
            PhotonPlayer remote = PhotonServer.AddRemotePlayer("Remote");
            game.Send("Main Camera", "StartCourse");
            game.Frames(2.5f, 0.1f);
            Assert.Equal("READY? 13", Label(game));

            game.Send("Main Camera", "Ready");
            game.Frames(1, 0.1f);
            Assert.Equal("STARTING IN 12", Label(game));

            // The one player not ready leaves.
            PhotonServer.RemovePlayer(remote);
            // With the one unready player gone every remaining player is ready, so within a frame
            // the count drops to 1.
            game.Frames(Game.FrameTime);
            Assert.Equal("STARTING IN 1", Label(game));
        }
    }

    /// <summary>
    /// Two finishers are ranked by RaceFinishTime, lower first, and a player with no time gets no
    /// rank. Points per place are 14, then 12, and they add up across CalculatePlacing calls.
    /// </summary>
    [Fact]
    public void RanksFollowFinishTimesAndPointsAddUp()
    {
        using (Game game = Open())
        {
            Join(game);
            PhotonPlayer remote = PhotonServer.AddRemotePlayer("Remote");
            PhotonPlayer late = PhotonServer.AddRemotePlayer("Late");
            // One racer is spawned for this client and one for the remote player; a frame passes
            // before the laps are set.
            Racer mine = PhotonNetwork.Instantiate("Racer", Vector3.zero, Quaternion.identity, 0).GetComponent<Racer>();
            Racer theirs = PhotonServer.Instantiate(remote, "Racer", Vector3.zero, Quaternion.identity).GetComponent<Racer>();
            game.Frames(Game.FrameTime);

            mine.RawLap = theirs.RawLap = 4;
            // The remote time of 40 beats 50, so this client ranks 2nd for 12 points and the
            // remote player 1st for 14.
            Finish(PhotonNetwork.player, 50);
            Finish(remote, 40);
            MainScript.Instance.CalculatePlacing();
            Assert.Equal(2, PhotonNetwork.player.customProperties["Rank"]);
            Assert.Equal(12, PhotonNetwork.player.customProperties["Points"]);
            Assert.Equal(1, remote.customProperties["Rank"]);
            Assert.Equal(14, remote.customProperties["Points"]);
            Assert.Null(late.customProperties["Rank"]);

            // Next race: one still running places after those finished; points add up.
            theirs.RawLap = 2;
            MainScript.Instance.CalculatePlacing();
            Assert.Equal(26, PhotonNetwork.player.customProperties["Points"]);
            Assert.Equal(26, remote.customProperties["Points"]);

            // Places past the last of MainScript.PlaceValues give nothing.
            Net.Instance.OnPlaceRank(late, 13);
            Assert.Equal(0, late.customProperties["Points"]);
        }
    }

    /// <summary>
    /// A player who joins while NetState is RACING is a spectator; a client that rejoins during
    /// that race gets the spectator menu and a camera on the remote racer.
    /// </summary>
    [Fact]
    public void PlayerWhoComesDuringARaceSpectates()
    {
        using (Game game = Open())
        {
            Join(game);
            PhotonPlayer remote = PhotonServer.AddRemotePlayer("Remote");
            game.Send("Main Camera", "StartCourse");
            game.Frames(Game.FrameTime);
            game.Send("Main Camera", "Ready");
            SetReady(remote);
            Assert.True(game.RunUntil(() => Net.Instance.NetState == NetStateEnum.RACING));

            PhotonPlayer late = PhotonServer.AddRemotePlayer("Late");
            Assert.True(Net.Instance.IsSpectator(late));
            Assert.False(Net.Instance.IsSpectator(PhotonNetwork.player));

            // This client leaves and comes back while the remote player, now the master, races.
            PhotonNetwork.Disconnect();
            Join(game);
            // The remote player's racer appears at x 2.25; the camera must end up between 1 and 15
            // units from it.
            Racer theirs = PhotonServer.Instantiate(remote, "Racer", new Vector3(2.25f, 0.3f, 0), Quaternion.identity).GetComponent<Racer>();
            Assert.True(game.RunUntil(() => MenuManager.Instance.MenuPercent(MenuManager.SpectatorMenu) == 1));
            Assert.Equal("WAITING FOR OTHER PLAYERS. PRESS ACCELERATE TO CHANGE VIEW.", game.Texts()["MenuText"]);
            Assert.False(MainScript.Instance.PlayerExists);
            // This client spawns no racer of its own, and the track stays at number 0.
            Assert.Equal(0, MainScript.Instance.CurrentTrackNumber);
            Assert.InRange(Vector3.Distance(Camera.main.transform.position, theirs.transform.position), 1, 15);
        }
    }

    /// <summary>
    /// Blocks expire only through their owner: 46 s in 1 s steps removes this client's block while
    /// the remote player's block stays.
    /// </summary>
    [Fact]
    public void BlockExpiresOverTheNetworkByItsOwnerOnly()
    {
        using (Game game = Open())
        {
            Join(game);
            PhotonPlayer remote = PhotonServer.AddRemotePlayer("Remote");
            GameObject mine = PhotonNetwork.Instantiate("Block", Vector3.zero, Quaternion.identity, 0);
            GameObject theirs = PhotonServer.Instantiate(remote, "Block", Vector3.zero, Quaternion.identity);
            game.Frames(46, 1);
            Assert.True(mine == null);
            Assert.False(theirs == null);

            // The master clears every block with the track.
            MainScript.Instance.ClearTrack();
            game.Frames(Game.FrameTime);
            Assert.True(theirs == null);

            // Back behind the remote master, this client still clears the others' blocks.
            string course = PhotonNetwork.room.name;
            PhotonNetwork.Disconnect();
            game.Frames(0.1f);
            MainScript.Instance.RandomSeed = course;
            Join(game);
            // Rejoining behind the remote master, this client still has ClearTrack remove its own
            // block and the remote one.
            Assert.False(PhotonNetwork.isMasterClient);
            mine = PhotonNetwork.Instantiate("Block", Vector3.zero, Quaternion.identity, 0);
            theirs = PhotonServer.Instantiate(remote, "Block", Vector3.zero, Quaternion.identity);
            game.Frames(Game.FrameTime);
            MainScript.Instance.ClearTrack();
            game.Frames(Game.FrameTime);
            Assert.True(mine == null && theirs == null);
        }
    }

    /// <summary>
    /// The scene on the main menu with course 777 in the field.
    /// </summary>
    private static Game Open()
    {
        Game game = new Game();
        // Three seconds in 0.1 s steps pass before the course field is set, which Join then reads.
        game.Frames(3, 0.1f);
        MainScript.Instance.RandomSeed = "777";
        return game;
    }

    /// <summary>
    /// Sends JoinCourse and runs 2.5 s in 0.1 s steps, enough in the first test for the menu to
    /// report the joined course.
    /// </summary>
    private static void Join(Game game)
    {
        game.Send("Main Camera", "JoinCourse");
        game.Frames(2.5f, 0.1f);
    }

    /// <summary>
    /// Writes Ready = true to the player's custom properties, the flag the lobby countdown checks
    /// for every player.
    /// </summary>
    private static void SetReady(PhotonPlayer player)
    {
        Hashtable properties = new Hashtable();
        properties["Ready"] = true;
        player.SetCustomProperties(properties);
    }

    /// <summary>
    /// Returns the text of the multiplayer start label; it throws if MultiStartLabel is not among
    /// the texts.
    /// </summary>
    private static string Label(Game game)
    {
        return game.Texts()["MultiStartLabel"];
    }

    /// <summary>
    /// Puts the racer a few segments before the start line on its last lap and drives it over.
    /// </summary>
    private static void FinishLaps(Game game, Racer racer)
    {
        // Takes the segment three before the start chunk's last one and puts the racer there on
        // lap TotalLaps, with CurrentSegment set to match, so that driving forward crosses the
        // line and ends the race. The up arrow is held for up to 5 s until FinishTime is positive.
        TrackSegment segment = MainScript.StartChunk.GetOffsetSegment(MainScript.StartChunk.LastSegment, -3);
        racer.transform.position = segment.GetRespawnPoint();
        racer.transform.rotation = Quaternion.LookRotation(segment.GetForward());
        racer.RawLap = MainScript.Instance.TotalLaps;
        racer.CurrentSegment = segment.order;
        game.Hold(KeyCode.UpArrow);
        Assert.True(game.RunUntil(() => racer.FinishTime > 0, 5));
        game.Release(KeyCode.UpArrow);
    }

    /// <summary>
    /// Writes each chunk's Min and Max, walking the ring of chunks from StartChunk until it comes
    /// back around. The do-while keeps the start chunk even when it is its own Next.
    /// </summary>
    private static string Course()
    {
        string course = "";
        TrackChunk chunk = MainScript.StartChunk;
        do
        {
            course += chunk.Min + " " + chunk.Max + ";";
            chunk = chunk.Next;
        } while (chunk != MainScript.StartChunk);
        return course;
    }

    /// <summary>
    /// Writes the given time as the player's RaceFinishTime custom property, which the ranking code
    /// sorts on.
    /// </summary>
    private static void Finish(PhotonPlayer player, double time)
    {
        Hashtable properties = new Hashtable();
        properties["RaceFinishTime"] = time;
        player.SetCustomProperties(properties);
    }
}
