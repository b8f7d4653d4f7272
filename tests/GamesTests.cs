/*
 * Drives the app from a fresh device through the TestApp helpers and Engine to check the games
 * list, the coin price paid before Pong starts, the paddle, scoring, pausing and the way home. The
 * tests share the "engine" collection, so xUnit runs them one at a time against the same engine.
 * Dispose puts the screen back to portrait after each test.
 */
using System;
using System.Linq;
using LanlevexFit.Start;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The games list, pay to play and Pong (issue 15).
    [Collection("engine")]
    public class GamesTests : IDisposable
    {
        public void Dispose() { Screen.orientation = ScreenOrientation.Portrait; }

        /// <summary>
        /// Matches the exact object name over every active sprite renderer that is loaded. The
        /// array is empty when none match, so the [0] lookups below expect the object to exist.
        /// </summary>
        static SpriteRenderer[] Drawn(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == name).ToArray();
        }

        // The four score digits as the tile-set cells they show (digit n is the cell at x = 20n + 20).
        static string Score()
        {
            // A digit with no sprite reads as "_". For a cell at x = 60 the text is (60 - 20) / 20
            // = 2.
            return string.Join(" ", Drawn("ScoreTile").Select(r => r.sprite ? ((r.sprite.rect.x - 20) / 20).ToString() : "_"));
        }

        [Fact]
        public void GuestPaysForPongMovesThePaddleSeesThePointsAndQuitsHomeWithTheCoinsSpent()
        {
            Device(Fresh());
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
            // Twenty coins are added after reaching home, enough for the price of 5 checked below.
            LanlevexFitUser.CurrentUser.AddCoins(20);
            Press("Games");
            Press("OK");
            Shows("Pong: [Button]\n      Title: \"Pong\"\n      Price: \"5\"");
            Press("Pong");
            Engine.Wait(1);
            Assert.Equal("Pong", Application.loadedLevelName);

            Press("Start");
            Shows("title: \"Pong\"");
            Shows("price: \"5\"");
            Press("Yes");
            // Confirming takes the price once: 20 - 5 = 15.
            Assert.Equal(15, LanlevexFitUser.CurrentUser.Coins);
            Shows("Icon: Image sprite=Pause");
            // When play starts, two of the four digits show no sprite and the other two show cell
            // 0.
            Assert.Equal("_ 0 _ 0", Score());

            // A touch on the slider at the field's middle height puts the paddle's middle there (7 px below its top).
            Engine.Touch(100, 540);
            // The bounds come to -1.17 through -1.14 in the paddle's local units.
            Assert.InRange(Drawn("Paddle")[0].transform.localPosition.y, -1.23f + 0.06f, -1.23f + 0.09f);

            // Waits at most 30 for the first point; a change in the score text is the only sign
            // checked.
            Engine.WaitUntil(() => Score() != "_ 0 _ 0", 30);
            Assert.NotEqual("_ 0 _ 0", Score());

            // Leaving the app pauses the game and coming back resumes it; a game the player paused stays paused.
            Engine.Pause();
            Shows("Icon: Image sprite=Start");
            Engine.Resume();
            Shows("Icon: Image sprite=Pause");
            Press("Start");
            Engine.Pause();
            // Once the player has paused the game, leaving and returning must not resume play.
            Assert.True(UnityEngine.Object.FindObjectOfType<Pong>().IsPaused());
            Engine.Resume();
            Vector3 ball = Drawn("Ball")[0].transform.localPosition;
            Engine.Wait(2);
            // The ball has not moved after two more units of waiting, which shows the game is
            // still stopped.
            Assert.Equal(ball, Drawn("Ball")[0].transform.localPosition);
            Shows("Icon: Image sprite=Start");

            Press("Quit");
            Press("YES");
            Engine.Wait(1);
            Assert.Equal(Scenes.Main, Application.loadedLevelName);
            Shows("NavBar");
            // Quitting gives nothing back: the balance stays at 15.
            Shows("Coins\n      text: \"15\"");
        }

        // The list under the tiles is the last pressed game's high scores, also after leaving the games list and coming back.
        [Fact]
        public void TheHighScoresShownAreThoseOfTheLastGamePressed()
        {
            Device(Fresh());
            // The high scores are seeded before launch, so each game's list holds a single entry.
            PlayerPrefs.SetInt("PlayerHighScoreBreakout", 900);
            PlayerPrefs.SetInt("CentipedeHighScore1", 5000);
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
            Press("Games");
            Press("OK");
            Press("Menu");
            Press("Games");
            Press("Super Breakout");
            // The string holds an escaped newline, matching the line break after the single entry.
            Shows("HighScoreDisplay: \"1.  900\\n\"");
            Press("Centipede");
            Shows("HighScoreDisplay: \"1.  5000\\n\"");
        }

        [Fact]
        public void WithTooFewCoinsPongDoesNotStart()
        {
            Device(Fresh());
            // A fresh device has no coins, so the price cannot be met.
            Launch("Pong");
            Press("Start");
            Press("Yes");
            Shows("Insufficient Funds");
            Assert.Equal(0, LanlevexFitUser.CurrentUser.Coins);
            Engine.Wait(3);
            Shows("Icon: Image sprite=Start");
            // Every digit shows cell 1 (x = 40) while no game runs.
            Assert.Equal("1 1 1 1", Score());
            // No paddle is drawn, so the game never began.
            Assert.All(Drawn("Paddle"), p => Assert.Null(p.sprite));
        }

        [Fact]
        public void EachMissIsOnePointToTheOtherSideAndTheGameEndsAtTheWinningScore()
        {
            Device(Fresh());
            // The Pong component is built by hand under a Field object, with no scene loaded, so
            // its fields can be set directly.
            Engine.Reset();
            var field = new GameObject("Field");
            var pong = new GameObject("Pong").AddComponent<Pong>();
            pong.transform.SetParent(field.transform, false);
            // The tile set is a blank 216 by 32 texture; the test looks only at scores and
            // paddles, not at the drawn cells.
            pong.TileSet = Sprite.Create(new Texture2D(216, 32), new Rect(0, 0, 216, 32), Vector2.zero);
            pong.WinningScore = 3;
            pong.Difficulty = 4;
            // A single frame before StartGame already reports game over, so the game waits for an
            // explicit start.
            Engine.Frame();
            Assert.True(pong.IsGameOver());

            pong.StartGame();
            int total = 0;
            // 60 / Engine.Step frames cover 60 of engine time, and the loop stops as soon as a
            // side reaches 3.
            for (int i = 0; i < 60 / Engine.Step && !pong.IsGameOver(); i++)
            {
                // The player's paddle stays at the top, out of the ball's way.
                pong.SetContactPosition(new Vector3(0, 0));
                Engine.Frame();
                int now = pong.GetCurrentScore(1) + pong.GetCurrentScore(2);
                // No frame may add more than one point in total.
                Assert.InRange(now - total, 0, 1);
                total = now;
            }
            Assert.True(pong.IsGameOver());
            // With the player's paddle kept away, all three points go to side 2 and side 1 scores
            // none.
            Assert.Equal(3, pong.GetCurrentScore(2));
            Assert.Equal(0, pong.GetCurrentScore(1));

            // Ten more units of waiting change nothing once the winning score is reached, and the
            // paddles stay undrawn.
            Engine.Wait(10);
            Assert.Equal(3, pong.GetCurrentScore(2));
            Assert.All(Drawn("Paddle"), p => Assert.Null(p.sprite));
        }
    }
}
