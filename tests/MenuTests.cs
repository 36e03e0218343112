using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
    // A tween counts at most 1/15 s a frame, so larger frames gain nothing.
    private const float Step = 1f / 15f;

    private static MenuManager Menus
    {
        get { return MenuManager.Instance; }
    }

    /// <summary>
    /// The loading menu is shown, then the main menu.
    /// </summary>
    private static Game MainMenu()
    {
        Game game = new Game();
        // 2.5 s at 1/15 s a frame is enough for the loading menu to finish and the main menu to be
        // fully shown.
        game.Frames(2.5f, Step);
        Assert.Equal(1, Menus.MenuPercent(0));
        return game;
    }

    [Fact]
    public void LoadingMenuGivesWayToTheMainMenu()
    {
        using (Game game = new Game())
        {
            GUITexture bar = GameObject.Find("TitleBar").guiTexture;
            UILabel copyright = GameObject.Find("Copyright").GetComponent<UILabel>();
            GameObject seed = GameObject.Find("SeedButton");
            string title = null;
            // Each pass runs one Step and then checks every fade against the percentages of that
            // same frame.
            for (float t = 0; t < 2.5f; t += Step)
            {
                game.Frames(Step, Step);
                float any = Menus.MenuPercent(-1);
                // At main 0 the button's expected x is 2.05, at 0.5 it is 1.275, and at 1 it is
                // 2.05 − 1.55 = 0.5.
                float main = Menus.MenuPercent(0);
                Assert.Equal(any, copyright.alpha);
                // The title bar's alpha follows the top menu, scaled to 0.45, and compared to five
                // decimals.
                Assert.Equal(0.45f * any, bar.color.a, 5);
                // The first frame takes the title, and every later frame must show that same text.
                title = title ?? game.Title();
                Assert.Equal(title, game.Texts()["TitleText"]);
                // Slides in from the right as the main menu shows; the field's x is 0.5.
                Assert.Equal(2.05f - 1.55f * main, seed.transform.position.x, 4);
                Assert.Equal(main > 0, seed.guiTexture.enabled);
            }
            Assert.Equal(0, Menus.MenuPercent(MenuManager.LoadingMenu));
            Assert.Equal(1, copyright.alpha);
            Assert.Equal(0.5f, seed.transform.position.x, 5);
        }
    }

    [Fact]
    public void CourseNumberFieldTakesTheTypedNumber()
    {
        using (Game game = new Game())
        {
            game.Frames(1.5f, Step);
            // After 1.5 s the main menu is still partway through its tween.
            Assert.InRange(Menus.MenuPercent(0), 0.01f, 0.99f);
            game.Type("12345");
            game.Frames(Step, Step);
            // Typing while the menu is tweening is not taken, so the field still holds its
            // placeholder text.
            Assert.Equal("Course Number", MainScript.Instance.RandomSeed);
            game.Type(null);

            // One more second finishes the tween, and only after that does typing reach the field.
            game.Frames(1, Step);
            game.Type("12345");
            game.Frames(Step, Step);
            Assert.Equal(12345, MainScript.Instance.RandomSeedNumber);

            // 30 typed digits are cut to 25 characters.
            game.Type(new string('7', 30));
            game.Frames(Step, Step);
            Assert.Equal(new string('7', 25), MainScript.Instance.RandomSeed);

            game.Type("12a");
            game.Frames(Step, Step);
            // A non-digit makes the whole seed give −1 as a number.
            Assert.Equal(-1, MainScript.Instance.RandomSeedNumber);
        }
    }

    [Fact]
    public void StartSequenceCountsDownThenResultsGiveWayToTheBestTime()
    {
        using (Game game = MainMenu())
        {
            string title = game.Title();
            // The seed is typed and a frame is run before the start, so the field takes it.
            game.Type("777");
            game.Frames(Step, Step);
            game.Send("Main Camera", "StartSinglePlayer", 1);

            GUITexture bar = GameObject.Find("TitleBar").guiTexture;
            List<string> texts = new List<string>();
            List<float> times = new List<float>();
            List<Color> colours = new List<Color>();
            // Time.time < 10 bounds the loop if GO never shows.
            while (!texts.Contains("GO") && Time.time < 10)
            {
                game.Frames(Game.FrameTime);
                string text = game.Texts()["TitleText"];
                // A text is recorded only when it changes, so each stage is logged once, with the
                // time and bar colour of its first frame.
                if (texts.Count == 0 || texts[texts.Count - 1] != text)
                {
                    // The race state becomes RS_DURING exactly when GO shows, not earlier.
                    Assert.Equal(text == "GO", MainScript.Instance.RaceState == MainScript.RS_DURING);
                    texts.Add(text);
                    times.Add(Time.time);
                    colours.Add(bar.color);
                }
            }
            Assert.Equal(new[] { "3", "2", "1", "GO" }, texts);
            // Consecutive stages must start between 0.95 s and 1.05 s apart.
            for (int i = 1; i < times.Count; ++i)
                Assert.InRange(times[i] - times[i - 1], 0.95f, 1.05f);
            // Red, orange, yellow, green as each stage begins.
            Color[] expected = { new Color(1, 0, 0), new Color(1, 0.25f, 0), new Color(1, 1, 0), new Color(0, 1, 0) };
            for (int i = 0; i < expected.Length; ++i)
            {
                Assert.Equal(expected[i].r, colours[i].r, 2);
                Assert.Equal(expected[i].g, colours[i].g, 2);
                Assert.Equal(expected[i].b, colours[i].b, 2);
            }
            Assert.Equal(0, Menus.MenuPercent(0));

            // 31 frames of race; the countdown is over.
            game.Frames(2.05f, Step);
            Assert.Equal(title, game.Texts()["TitleText"]);
            // Offline the player is no spectator.
            Assert.Equal(0, Menus.MenuPercent(MenuManager.SpectatorMenu));
            // The finish is called directly rather than driven by play.
            MainScript.Instance.OnFinish();
            game.Frames(6.5f, Step);
            Assert.Equal(1, Menus.MenuPercent(MenuManager.GoingBack));
            Assert.Equal(0, Menus.MenuPercent(0));
            game.Frames(2, Step);
            Assert.Equal(0, Menus.MenuPercent(MenuManager.GoingBack));
            Assert.Equal(1, Menus.MenuPercent(0));
            // The race ran 31 frames of 1/15 s, or 2.0667 s, which the best time shows as
            // 00:02:066.
            Assert.Equal("BEST TIME 00:02:066", game.Texts()["MenuText"]);
        }
    }

    [Fact]
    public void EscapeDuringARaceShowsTheMainMenu()
    {
        using (Game game = MainMenu())
        {
            game.Send("Main Camera", "StartSinglePlayer", 1);
            // Four seconds take the countdown through GO, so the race is under way.
            game.Frames(4, Step);
            Assert.Equal(MainScript.RS_DURING, MainScript.Instance.RaceState);
            Assert.Equal(0, Menus.MenuPercent(0));

            // Escape mid-race brings the main menu fully back within 1.5 s, and with it the seed
            // button.
            game.Press(KeyCode.Escape);
            game.Frames(1.5f, Step);
            Assert.Equal(1, Menus.MenuPercent(0));
            Assert.Equal(1, Menus.MenuPercent(-1));
            Assert.True(GameObject.Find("SeedButton").guiTexture.enabled);
        }
    }

    [Fact]
    public void AnyMenuIsTheHighestAndTweensEndExactly()
    {
        using (Game game = MainMenu())
        {
            // Frames that do not divide the tween's second.
            const float odd = 0.013f;
            // 0.3 s of 0.013 s frames leaves menu 6 partway through its tween.
            Menus.ShowMenu(6);
            game.Frames(0.3f, odd);
            float options = Menus.MenuPercent(6);
            Assert.InRange(options, 0.01f, 0.99f);
            // While menus 6 and 0 overlap, the any-menu value is the larger of the two.
            Assert.Equal(Mathf.Max(options, Menus.MenuPercent(0)), Menus.MenuPercent(-1));

            // Turning back starts from where the menu is.
            Menus.HideMenu(6);
            game.Frames(odd, odd);
            // After one frame of hiding, the value lies between 0.001 and where it stood, so it
            // went down from there rather than restarting.
            Assert.InRange(Menus.MenuPercent(6), 0.001f, options);
            Menus.ShowMenu(6);
            game.Frames(1.1f, odd);
            // Showing menu 6 to the end also drives the main menu to exactly 0, even though the
            // frames do not divide the second.
            Assert.Equal(1, Menus.MenuPercent(6));
            Assert.Equal(0, Menus.MenuPercent(0));
            Menus.ShowMenu(6);
            game.Frames(odd, odd);
            // Showing a menu that is already fully shown leaves it at 1.
            Assert.Equal(1, Menus.MenuPercent(6));

            Menus.HideMenu(6);
            game.Frames(1.1f, odd);
            Assert.Equal(0, Menus.MenuPercent(6));
            Assert.Equal(0, Menus.MenuPercent(-1));

            // JumpToMenu takes effect without any frame being run.
            Menus.JumpToMenu(6);
            Assert.Equal(1, Menus.MenuPercent(-1));

            // A return callback that stops an earlier tween leaves the others running; a tween of
            // no time ends on its end value.
            float first = 0, last = 0;
            int returns = 0, count = -1;
            // The second tween lasts half a frame, so its callback runs in the first frame and
            // stops this tween after one 0.013 s step of a linear 0 to 1 over 1 s.
            Tween.fTween stopped = Tween.Instance.StartFTween(0, 1, f => first = f, 1, Tween.TWEEN_LINEAR, b => { }, 0);
            Tween.Instance.StartFTween(0, 1, f => { }, odd / 2, Tween.TWEEN_LINEAR, b => { returns++; Tween.Instance.StopFTween(stopped); }, 0);
            Tween.Instance.StartFTween(0, 1, f => last = f, 1, Tween.TWEEN_LINEAR, b => { }, 0);
            Tween.Instance.StartITween(0, 10, i => count = i, 0, Tween.TWEEN_LINEAR, b => { }, 0);
            game.Frames(0.1f, odd);
            Assert.Equal(1, returns);
            Assert.Equal(odd, first, 4);
            // The third tween keeps running for the whole 0.1 s, unaffected by the stop.
            Assert.InRange(last, 0.05f, 0.1f);
            // The integer tween of zero duration still ends on its end value, 10.
            Assert.Equal(10, count);
        }
    }
}
