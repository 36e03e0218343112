/*
 * Tests the Parse user and analytics hooks: the welcome line built from the signed-in user and
 * their plate, the counts saved on a finish, and the analytics events sent on app open and on a
 * single-player finish. NewGame resets ParseAnalytics and PhotonServer before each new Game, so
 * events and rooms left by earlier tests do not carry into the checks.
 */
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class ParseTests
{
    private static Game NewGame()
    {
        ParseAnalytics.Reset();
        PhotonServer.Reset();
        return new Game();
    }

    /// <summary>
    /// Without a signed-in user there is no welcome text at all. Without a plate it mentions dealer
    /// tags, and once plate is set it shows the number; each change appears within one frame.
    /// </summary>
    [Fact]
    public void WelcomeLineNamesTheSignedInUserAndPlate()
    {
        using (Game game = NewGame())
        {
            game.Frames(1);
            Assert.False(game.Texts().ContainsKey("WelcomeText"));

            ParseUser user = ParseUser.SignIn("ANN");
            game.Frames(Game.FrameTime);
            Assert.Equal("WELCOME ANN YOU CURRENTLY STILL HAVE DEALER TAGS", game.Texts()["WelcomeText"]);

            user["plate"] = 7;
            game.Frames(Game.FrameTime);
            Assert.Equal("WELCOME ANN, PLATE #7", game.Texts()["WelcomeText"]);
        }
    }

    [Fact]
    public void SinglePlayerFinishSavesTheCountsAndSendsTheEvent()
    {
        using (Game game = NewGame())
        {
            game.Frames(Game.FrameTime);
            // The first frame sends exactly one event, AppOpened.
            Assert.Equal("AppOpened", Assert.Single(ParseAnalytics.Events).Key);

            ParseUser user = ParseUser.SignIn("ANN");
            user["SegmentsDriven"] = 100L;
            game.Frames(3);
            game.Send("Main Camera", "StartSinglePlayer", 1);
            game.Frames(6);
            Assert.Equal(MainScript.RS_DURING, MainScript.Instance.RaceState);
            Assert.True(MainScript.Instance.NumSegments > 0);

            // As the player's racer does on passing the last lap.
            MainScript.Instance.OnFinish();
            Assert.Equal(1, user.SaveCount);
            // The saved SegmentsDriven is the earlier 100 plus NumSegments times three, and the
            // single-player count starts at 1.
            Assert.Equal(100L + MainScript.Instance.NumSegments * 3, user.Saved["SegmentsDriven"]);
            Assert.Equal(1L, user.Saved["SinglePlayerRaces"]);
            Assert.False(user.Saved.ContainsKey("MultiPlayerRaces"));

            KeyValuePair<string, IDictionary<string, string>> finish = ParseAnalytics.Events[1];
            Assert.Equal("FinishRace", finish.Key);
            // The finish event carries exactly these four keys, each value as a string; a
            // single-player race runs 4 bots.
            Assert.Equal(new[] { "finishTime", "numBots", "place", "track" }, new SortedSet<string>(finish.Value.Keys));
            Assert.Equal("" + MainScript.Instance.RaceTime, finish.Value["finishTime"]);
            Assert.Equal("4", finish.Value["numBots"]);
            Assert.Equal("1", finish.Value["place"]);
        }
    }

    /// <summary>
    /// A finish while connected counts a multiplayer race, adds no single-player count and sends no
    /// further event.
    /// </summary>
    [Fact]
    public void OnlineFinishCountsAMultiPlayerRaceWithoutEvent()
    {
        using (Game game = NewGame())
        {
            ParseUser user = ParseUser.SignIn("ANN");
            game.Frames(3);
            game.Send("Main Camera", "JoinCourse");
            Assert.True(game.RunUntil(() => PhotonNetwork.connected));

            MainScript.Instance.OnFinish();
            Assert.Equal(1L, user.Saved["MultiPlayerRaces"]);
            Assert.False(user.Saved.ContainsKey("SinglePlayerRaces"));
            Assert.Equal("AppOpened", Assert.Single(ParseAnalytics.Events).Key);
        }
    }
}
