/*
 * Plays the SuperBreakout component frame by frame on a bare GameObject with a blank tile sprite.
 * Tests steer it through SetContactPosition and the serve button, and read the results only from
 * its child sprite renderers (bricks active, balls visible by alpha, the balls-left tile's sprite
 * name) and from its score queries. Step stands in for the player, following a ball or dodging
 * every ball. SuperBreakoutSceneTests launches the real scene instead and plays it with screen
 * touches, coins and the high score kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanlevexFit.Start;
using Xunit;

namespace LanlevexFit.Tests
{
    // The Super Breakout engine's rules, played through its controls and read from what it draws.
    [Collection("engine")]
    public class SuperBreakoutTests
    {
        const int Progressive = 0, Double = SuperBreakout.GameModeDouble, Cavity = 2;
        /// <summary>
        /// The points for each of the 12 rows, counted from the top of the wall.
        /// </summary>
        static readonly int[] RowPoints = { 7, 7, 7, 5, 5, 5, 3, 3, 3, 1, 1, 1 };
        readonly SuperBreakout game;

        public SuperBreakoutTests()
        {
            TestApp.Device(TestApp.Fresh());
            // The component is created after Engine.Reset, and one frame lets it build its child
            // renderers.
            Engine.Reset();
            game = new GameObject("Super Breakout").AddComponent<SuperBreakout>();
            game.TileSet = Sprite.Create(new Texture2D(256, 32), new Rect(0, 0, 256, 32), Vector2.zero);
            Engine.Frame();
        }

        readonly Dictionary<string, SpriteRenderer[]> tiles = new Dictionary<string, SpriteRenderer[]>();
        SpriteRenderer[] Tiles(string name)
        {
            // Inactive children are included, so brick indices stay fixed as bricks are removed;
            // results are cached per name.
            if (!tiles.ContainsKey(name)) tiles[name] = game.GetComponentsInChildren<SpriteRenderer>(true).Where(r => r.name == name).ToArray();
            return tiles[name];
        }
        SpriteRenderer[] Balls() { return Tiles("Ball").Where(b => b.color.a > 0).ToArray(); }
        /// <summary>
        /// The balls-left count is read from the number in that tile's sprite name.
        /// </summary>
        int BallsLeft() { return int.Parse(Tiles("BallsTile")[0].sprite.name); }
        bool[] Wall() { return Tiles("Brick").Select(b => b.gameObject.activeSelf).ToArray(); }
        int[] rows;
        // A brick's row, counted from the top of the wall.
        int Row(int brick)
        {
            if (rows == null)
            {
                // Computed once: the distinct brick heights sorted from highest to lowest give
                // each brick its row, so the bricks at the top height are row 0.
                float[] y = Tiles("Brick").Select(b => b.transform.localPosition.y).ToArray();
                var ys = y.Distinct().OrderByDescending(v => v).ToList();
                rows = y.Select(v => ys.IndexOf(v)).ToArray();
            }
            return rows[brick];
        }
        /// <summary>
        /// Max throws on an empty wall, which is why the progressive test checks Any first.
        /// </summary>
        int LowestRow() { bool[] wall = Wall(); return Enumerable.Range(0, wall.Length).Where(i => wall[i]).Max(Row); }

        void Play(int mode)
        {
            game.SetGameMode(mode);
            game.StartGame(1);
            Engine.Frame();
        }

        // One frame with the serve held and the paddle under the lowest ball (the highest with highest set), or as far
        // from every ball as it can be.
        void Step(bool catchBall, bool highest = false)
        {
            // Balls are ordered lowest first, and each x is mapped by a fixed offset and scale
            // into the contact range.
            float[] xs = Balls().OrderBy(b => b.transform.localPosition.y).Select(b => (b.transform.localPosition.x + 0.02f) / 2.24f).ToArray();
            // To dodge, the paddle takes whichever of 0.05, 0.5 and 0.95 lies furthest from its
            // nearest ball: a single ball at 0.2 is 0.15, 0.3 and 0.75 away, so the paddle goes to
            // 0.95.
            float x = xs.Length == 0 ? 0.5f : catchBall ? (highest ? xs.Last() : xs[0]) : new[] { 0.05f, 0.5f, 0.95f }.OrderByDescending(p => xs.Min(b => Math.Abs(b - p))).First();
            game.SetContactPosition(new Vector3(x, 0, 0));
            // Holding button 2 serves a ball whenever one is waiting.
            game.buttons[2] = true;
            Engine.Frame();
        }

        [Fact]
        public void ABrickScoresItsRowPointsTimesTheBallsInPlayAndIsRemoved()
        {
            Play(Double);
            int hits = 0, doubled = 0;
            for (int f = 0; f < 20000 && hits < 12; f++)
            {
                bool[] before = Wall();
                int score = game.GetCurrentScore(), balls = Balls().Length;
                Step(true);
                int gained = game.GetCurrentScore() - score;
                // Frames that score nothing, or in which the number of balls changes, are skipped,
                // so the multiplier is known.
                if (gained == 0 || Balls().Length != balls) continue;
                bool[] after = Wall();
                int[] removed = Enumerable.Range(0, before.Length).Where(i => before[i] && !after[i]).ToArray();
                Assert.NotEmpty(removed);
                // A row-0 brick hit while two balls are in play scores 7 × 2 = 14.
                Assert.Equal(removed.Sum(i => RowPoints[Row(i)]) * balls, gained);
                hits++;
                if (balls == 2) doubled++;
            }
            Assert.Equal(12, hits);
            // At least one scoring frame must have had two balls in play, so the doubling was
            // actually seen.
            Assert.True(doubled > 0);
        }

        [Fact]
        public void ABallIsLostOnlyWhenNoBallIsLeftInPlayAndTheThirdEndsTheGame()
        {
            Play(Double);
            int left = BallsLeft(), lost = 0, keptPlaying = 0;
            Assert.Equal(3, left);
            for (int f = 0; f < 20000 && !game.IsGameOver(); f++)
            {
                int balls = Balls().Length;
                // The paddle returns the higher of two balls and lets the last one go.
                Step(balls > 1, true);
                // keptPlaying counts frames where a ball fell but another stayed in play; none of
                // these lose a ball from the count.
                if (Balls().Length < balls && Balls().Length > 0) keptPlaying++;
                if (BallsLeft() != left)
                {
                    Assert.Equal(left - 1, BallsLeft());
                    Assert.Empty(Balls());
                    left--;
                    lost++;
                }
                // The game is over exactly when the count reaches 0.
                Assert.Equal(left == 0, game.IsGameOver());
            }
            Assert.True(game.IsGameOver());
            Assert.Equal(3, lost);
            Assert.True(keptPlaying > 0);
        }

        [Fact]
        public void CavityBallsBreakNothingWhileHeldAndAreNoBallsInPlay()
        {
            Play(Cavity);
            bool[] wall = Wall();
            Vector3[] start = Balls().Select(b => b.transform.localPosition).ToArray();
            Assert.Equal(2, start.Length);
            // The two held balls move over 500 frames but score nothing and break no brick.
            for (int f = 0; f < 500; f++) Engine.Frame();
            Assert.Equal(0, game.GetCurrentScore());
            Assert.Equal(wall, Wall());
            Assert.NotEqual(start, Balls().Select(b => b.transform.localPosition).ToArray());

            // Dodging every ball must end the game without a single point being scored.
            for (int f = 0; f < 20000 && !game.IsGameOver(); f++) Step(false);
            Assert.True(game.IsGameOver());
            Assert.Equal(0, game.GetCurrentScore());
        }

        [Theory]
        [InlineData(Progressive, true)]
        [InlineData(Double, false)]
        [InlineData(Cavity, false)]
        public void OnlyTheProgressiveWallStepsDownAsThePaddleReturnsTheBall(int mode, bool steps)
        {
            Play(mode);
            int lowest = LowestRow(), deepest = lowest;
            for (int f = 0; f < 3000; f++)
            {
                Step(true);
                // The deepest row an active brick reaches grows only in the progressive mode.
                if (Wall().Any(b => b)) deepest = Math.Max(deepest, LowestRow());
            }
            Assert.Equal(steps, deepest > lowest);
        }

        [Fact]
        public void ANewHighScoreIsJudgedAgainstTheModeBeingPlayed()
        {
            // A high Cavity record must not affect Progressive: the first points are a new high
            // score, and matching the stored score is not.
            game.SetHighScore(Cavity, 9999);
            Play(Progressive);
            for (int f = 0; f < 20000 && game.GetCurrentScore() == 0; f++) Step(true);
            Assert.True(game.IsNewHighScore());
            game.SetHighScore(Progressive, game.GetCurrentScore());
            Assert.False(game.IsNewHighScore());
        }
    }

    // The scene from the start: pay, move the paddle on the slider, break a brick, lose the balls, keep the high score.
    [Collection("engine")]
    public class SuperBreakoutSceneTests
    {
        // Screen pixels to the field's local x: the camera shows 5.2 world units over 1920 pixels; the field starts at -1.12.
        const float Unit = 5.2f / 1920;
        /// <summary>
        /// Local 1.12 maps to pixel 540; local 1.22 maps to about 540 + 0.1 × 1920 / 5.2 ≈ 577.
        /// </summary>
        static float ScreenX(float localX) { return 540 + (localX - 1.12f) / Unit; }

        static SpriteRenderer[] Drawn(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == name).ToArray();
        }

        [Fact]
        public void PaidGameScoresABrickEndsAndKeepsTheHighScore()
        {
            TestApp.Device(TestApp.Fresh());
            TestApp.Launch("SuperBreakout");
            // The game costs 10 coins, so 20 becomes 10, and the Pause icon shows that play has
            // started.
            LanlevexFitUser.CurrentUser.AddCoins(20);
            TestApp.Press("Start");
            TestApp.Press("Yes");
            Assert.Equal(10, LanlevexFitUser.CurrentUser.Coins);
            TestApp.Shows("Icon: Image sprite=Pause");
            var game = UnityEngine.Object.FindObjectOfType<SuperBreakout>();

            // A touch on the slider puts the paddle's middle under the finger.
            Engine.Touch(700, 750);
            Assert.InRange(ScreenX(Drawn("Paddle")[0].transform.localPosition.x + 0.08f), 690, 710);

            // The player keeps touching the slider under the lowest ball until a brick is scored.
            for (int i = 0; i < 500 && game.GetCurrentScore() == 0; i++)
            {
                // Without a visible ball the touch goes to the middle of the screen.
                var ball = Drawn("Ball").Where(b => b.color.a > 0).OrderBy(b => b.transform.localPosition.y).FirstOrDefault();
                Engine.Touch(ball == null ? 540 : ScreenX(ball.transform.localPosition.x + 0.02f), 750);
            }
            int score = game.GetCurrentScore();
            Assert.True(score > 0, "no brick scored");

            // A game the player paused stays paused while the app is left.
            TestApp.Press("Start");
            Engine.Pause();
            Assert.True(game.IsPaused());
            Engine.Resume();
            TestApp.Press("Start");

            // Touches off the slider serve the balls that are lost, until none is left.
            for (int i = 0; i < 2000 && !game.IsGameOver(); i++) Engine.Touch(270, 300);
            Assert.True(game.IsGameOver());
            Engine.Wait(0.5f);
            // Once the game ends, the icon is back to Start, and the score is stored as the high
            // score for mode 2 in PlayerPrefs.
            TestApp.Shows("Icon: Image sprite=Start");
            score = game.GetCurrentScore();
            Assert.Equal(score, game.GetHighScore(2));
            Assert.Equal(score, PlayerPrefs.GetInt("PlayerHighScoreBreakout"));

            TestApp.Press("Quit");
            TestApp.Press("YES");
            Engine.Wait(1);
            // Quitting and confirming returns to the main scene.
            Assert.Equal(Scenes.Main, Application.loadedLevelName);

            TestApp.Launch("SuperBreakout");
            // A new launch of the scene reads the same high score back.
            Assert.Equal(score, UnityEngine.Object.FindObjectOfType<SuperBreakout>().GetHighScore(2));
        }
    }
}
