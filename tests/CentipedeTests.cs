/*
 * Checks the Centipede game: one class builds the component by itself under a Field object and
 * plays it one Engine.Frame at a time, the other launches the whole scene and plays it by touch.
 * The game's state is read mostly from what it draws, by counting the SpriteRenderers under the
 * field named Segment, Mushroom, Life and Shooter and reading their sprite names and positions.
 * Most tests hold buttons[4] true, and PlayUntil runs frames until a condition holds, steering the
 * shooter under the lowest segment when asked. Each condition compares the drawn state with the
 * snapshot kept from the frame before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace LanlevexFit.Tests
{
    // The Centipede engine's rules, played on its own field object and read from what it draws.
    [Collection("engine")]
    public class CentipedeTests
    {
        /// <summary>
        /// The root made by the latest NewGame; Shown searches only below it, so after Engine.Reset
        /// a rebuilt game is read from its own field.
        /// </summary>
        GameObject field;
        Centipede game;

        public CentipedeTests()
        {
            // A fresh device folder for each test, since xUnit builds a new instance for each;
            // Engine.Reset and a new game then start from empty stored high scores.
            TestApp.Device(TestApp.Fresh());
            Engine.Reset();
            game = NewGame();
        }

        Centipede NewGame()
        {
            field = new GameObject("Field");
            var c = new GameObject("Centipede").AddComponent<Centipede>();
            c.transform.SetParent(field.transform, false);
            c.TileSet = Sprite.Create(new Texture2D(352, 8), new Rect(0, 0, 352, 8), Vector2.zero);
            // One frame is run so the component has started before a test uses it.
            Engine.Frame();
            return c;
        }

        List<SpriteRenderer> Shown(string name)
        {
            return field.GetComponentsInChildren<SpriteRenderer>().Where(r => r.name == name).ToList();
        }

        // Plays frames until the condition holds; steering the shooter under the lowest segment when asked.
        void PlayUntil(Func<bool> done, bool steer = false, float seconds = 300)
        {
            bool reached = false;
            // done() is called before the frame limit is checked, so reached holds the result of
            // the last check even when the limit ends the loop; the limit is seconds / Engine.Step
            // frames, so with a step of 0.02 the 300-second default would be 15000 frames.
            for (int i = 0; !(reached = done()) && i < seconds / Engine.Step; i++)
            {
                if (steer && Shown("Shooter").Count > 0)
                {
                    // The lowest segment has the smallest local y; with no segment drawn dx is 0
                    // and the shooter stands still.
                    var low = Shown("Segment").OrderBy(s => s.transform.localPosition.y).FirstOrDefault();
                    float dx = low == null ? 0 : low.transform.localPosition.x - Shown("Shooter")[0].transform.localPosition.x;
                    // A dead zone of 0.03 keeps the shooter from wavering once it is under the
                    // segment; otherwise it rolls at three quarters of full speed toward it, so dx
                    // = -0.2 gives -0.75 and dx = 0.02 gives 0.
                    game.analogX = Math.Abs(dx) < 0.03f ? 0 : Math.Sign(dx) * 0.75f;
                }
                Engine.Frame();
            }
            Assert.True(reached, "not reached in " + seconds + " s");
        }

        [Fact]
        public void HitSegmentScoresAndTurnsIntoMushroom()
        {
            game.StartGame(1);
            Engine.Frame();
            game.buttons[4] = true;
            List<SpriteRenderer> segments = null, mushrooms = null;
            var checkedHits = new HashSet<string>();
            int score = 0, lives = 3;
            // Until a head and a body segment have each been hit where no mushroom stood (a life lost takes segments
            // off without a hit).
            PlayUntil(() =>
            {
                // Segments drawn last frame that are now inactive; exactly one, with the life
                // count unchanged, is taken as a single hit.
                var hit = segments?.Where(s => !s.gameObject.activeSelf).ToList();
                if (hit != null && hit.Count == 1 && Shown("Life").Count == lives)
                {
                    string part = hit[0].sprite.name;
                    // A head scores 100 and a body segment 10; the upper bound leaves room for one
                    // more point in the same frame, which is what a destroyed mushroom gives in
                    // the test below.
                    Assert.InRange(game.GetCurrentScore() - score, part == "Head" ? 100 : 10, part == "Head" ? 101 : 11);
                    // A hit counts as checked only when a single new mushroom grows within 0.09 of
                    // the segment, so hits where a mushroom already stood add nothing to
                    // checkedHits.
                    var grown = Shown("Mushroom").Except(mushrooms).ToList();
                    Assert.True(grown.Count <= 1);
                    if (grown.Count == 1)
                    {
                        Assert.True((grown[0].transform.localPosition - hit[0].transform.localPosition).magnitude < 0.09f, "the mushroom is not where the segment was");
                        checkedHits.Add(part);
                    }
                }
                // The snapshot is taken after the checks, so the next frame compares against this
                // one.
                segments = Shown("Segment");
                mushrooms = Shown("Mushroom");
                score = game.GetCurrentScore();
                lives = Shown("Life").Count;
                // Done once two distinct segment sprites, such as Head and a body sprite, have
                // each passed the checks.
                return checkedHits.Count == 2;
            }, steer: true);
        }

        [Fact]
        public void MushroomTakesFourHitsForOnePoint()
        {
            game.StartGame(1);
            Engine.Frame();
            game.buttons[4] = true;
            var worn = new Dictionary<SpriteRenderer, List<string>>();
            SpriteRenderer gone = null;
            int score = 0;
            PlayUntil(() =>
            {
                // The first tracked mushroom to turn inactive ends the play; its sprite history
                // and the score from the frame before are then checked.
                gone = worn.Keys.FirstOrDefault(m => !m.gameObject.activeSelf);
                if (gone != null) return true;
                foreach (var m in Shown("Mushroom"))
                {
                    if (!worn.ContainsKey(m)) worn[m] = new List<string>();
                    // A sprite name is added only when it changes, so the list records each stage
                    // of wear once.
                    if (worn[m].LastOrDefault() != m.sprite.name) worn[m].Add(m.sprite.name);
                }
                score = game.GetCurrentScore();
                return false;
            });
            Assert.Equal(new[] { "Mushroom4", "Mushroom3", "Mushroom2", "Mushroom1" }, worn[gone]);
            // The score from the frame before the mushroom vanished, so the difference is what
            // destroying it gave.
            Assert.Equal(1, game.GetCurrentScore() - score);
        }

        [Fact]
        public void ClearedWaveBringsNewCentipede()
        {
            game.StartGame(1);
            Engine.Frame();
            game.buttons[4] = true;
            // Starts at 12 segments and 3 lives; the loop stops on the first frame the count is
            // back to 12 after being lower while the life count stayed the same.
            int segments = 12, lives = 3, score = 0;
            // A new wave: the segment count is back to 12 without a life lost.
            PlayUntil(() =>
            {
                int now = Shown("Segment").Count;
                if (now == 12 && segments < 12 && Shown("Life").Count == lives) return true;
                segments = now;
                lives = Shown("Life").Count;
                score = game.GetCurrentScore();
                return false;
            }, steer: true);
            // score is from the frame before the new wave, so the frame that cleared the last
            // segment must have raised it.
            Assert.True(game.GetCurrentScore() > score, "the last segment scored nothing");
            Assert.Equal(1, Shown("Segment").Count(s => s.sprite.name == "Head"));
            // The new wave starts as one centipede with a single head, every segment on the row at
            // y -0.08, checked to 3 decimals.
            Assert.All(Shown("Segment"), s => Assert.Equal(-0.08f, s.transform.localPosition.y, 3));
        }

        [Fact]
        public void CentipedeReachingShooterTakesLivesUntilGameOver()
        {
            game.StartGame(1);
            Engine.Frame();
            Assert.Equal(3, Shown("Life").Count);
            // buttons[4] is never set here, so the centipede reaches the shooter and a life is
            // lost; the score stays 0 up to game over.
            PlayUntil(() => Shown("Life").Count == 2);
            Assert.False(game.IsGameOver());
            Assert.All(Shown("Segment"), s => Assert.True(s.transform.localPosition.y > -0.2f, "the centipede does not start again at the top"));
            PlayUntil(() => game.IsGameOver());
            Assert.Empty(Shown("Life"));
            Assert.Empty(Shown("Shooter"));
            Assert.Equal(0, game.GetCurrentScore());
        }

        [Fact]
        public void HighScoreTableInsertsAtRankAndIsKept()
        {
            // Ranks 1 to 8 get 800 down to 100; writing 650 at rank 3 pushes the lower entries
            // down and 100 falls off, giving the table below.
            for (int i = 1; i <= 8; i++) game.SetHighScore(i, 900 - 100 * i, "R" + i);
            game.SetHighScore(3, 650, "abc");
            Assert.Equal(new[] { 800, 700, 650, 600, 500, 400, 300, 200 }, Enumerable.Range(1, 8).Select(game.GetHighScore));
            // A rank past 8 leaves the table unchanged, so the last entry stays 200.
            game.SetHighScore(9, 50, "XYZ");
            Assert.Equal(200, game.GetHighScore(8));

            game.StartGame(1);
            Engine.Frame();
            game.buttons[4] = true;
            PlayUntil(() => game.GetCurrentScore() > 0);
            int points = game.GetCurrentScore();
            // The few points scored are below the last entry of 200, so there is no new high
            // score.
            Assert.False(game.IsNewHighScore());
            // Equalling the last entry is not enough: there would be no lower entry to take the place of.
            game.SetHighScore(8, points, "");
            Assert.False(game.IsNewHighScore());
            game.SetHighScore(8, points - 1, "");
            // One point below the score is enough to put the score on the table.
            Assert.True(game.IsNewHighScore());

            // A restart reads the table back and shows it between games, initials included.
            Engine.Reset();
            game = NewGame();
            // The table survives Engine.Reset and a new field; the initials "abc" are drawn in
            // capitals after the score, so the row reads 650ABC.
            Assert.Equal(650, game.GetHighScore(3));
            string row = string.Concat(field.transform.Find("HighScore3").GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name));
            Assert.Equal("650ABC", row);
        }
    }

    // The Centipede scene as the start builds it: pay, roll the trackball, fire, lose every life, enter initials.
    [Collection("engine")]
    public class CentipedeSceneTests
    {
        static Transform Drawn(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().First(r => r.name == name).transform;
        }

        [Fact]
        public void PaidGameIsPlayedToGameOverAndTheInitialsAreKept()
        {
            TestApp.Device(TestApp.Fresh());
            TestApp.Launch("Centipede");
            // 20 coins before paying and 5 after, so a game costs 15 coins.
            LanlevexFitUser.CurrentUser.AddCoins(20);
            TestApp.Press("Start");
            TestApp.Press("Yes");
            Assert.Equal(5, LanlevexFitUser.CurrentUser.Coins);
            TestApp.Shows("Icon: Image sprite=Pause");

            // A drag to the right on the trackball rolls the shooter right, and on a little after the finger lifts.
            float x = Drawn("Shooter").localPosition.x;
            Engine.Drag(600, 450, 900, 450);
            float lifted = Drawn("Shooter").localPosition.x;
            Assert.True(lifted > x, "the shooter did not move");
            // The shooter keeps rolling for half a second after the finger lifts and must move at
            // least 0.1 further.
            Engine.Wait(0.5f);
            Assert.True(Drawn("Shooter").localPosition.x > lifted + 0.1f, "the trackball stopped at once");

            // The trackball still rolls after its area was turned off and on again.
            GameObject area = GameObject.Find("TrackBallArea");
            area.SetActive(false);
            area.SetActive(true);
            x = Drawn("Shooter").localPosition.x;
            Engine.Drag(900, 450, 600, 450);
            Assert.True(Drawn("Shooter").localPosition.x < x, "the shooter did not move back");

            var game = UnityEngine.Object.FindObjectOfType<Centipede>();
            // Taps the point at (180, 450) up to 200 times, stopping as soon as one shot has
            // scored.
            for (int i = 0; i < 200 && game.GetCurrentScore() == 0; i++) Engine.Touch(180, 450);
            Assert.True(game.GetCurrentScore() > 0, "no points from firing");

            // With no more input the centipede takes every life; the game over is awaited with a
            // limit of 300.
            Engine.WaitUntil(() => game.IsGameOver(), 300);
            Engine.Wait(0.5f);
            TestApp.Shows("SUBMIT SCORE?");
            // The initials are typed in lower case and come back drawn as ZED.
            Assert.True(Engine.Type("inputField", "zed"));
            TestApp.Press("OK");
            int score = game.GetCurrentScore();
            Assert.Equal(score, game.GetHighScore(1));

            TestApp.Launch("Centipede");
            game = UnityEngine.Object.FindObjectOfType<Centipede>();
            Assert.Equal(score, game.GetHighScore(1));
            // The score is kept in the PlayerPrefs key as well as in the table a relaunch reads
            // back.
            Assert.Equal(score, PlayerPrefs.GetInt("PlayerHighScoreCentipede"));
            TestApp.Shows("HighScore1");
            string row = string.Concat(GameObject.Find("HighScore1").GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name));
            Assert.Equal(score + "ZED", row);

            // The games list shows the kept score when the game's tile is tapped.
            TestApp.Launch();
            foreach (string b in new[] { "Skip Intro", "Continue as Guest", "Games", "OK", "Centipede" }) TestApp.Press(b);
            // The games list shows the kept score as a ranked line: "1.", two spaces, the score
            // and a line break.
            Assert.Equal("1.  " + score + "\n", Engine.Target<UnityEngine.UI.Text>("HighScoreDisplay").text);
        }
    }
}
