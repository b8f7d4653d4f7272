using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The games list: a tile per game with its title and price in coins, the high scores, and the fade a tile starts.
    public static partial class Scenes
    {
        static partial void WireGames(UIView gamesList)
        {
            var fade = Add<UIImage>("FadeToWhite", gamesList.transform);
            fade._image = fade.gameObject.AddComponent<Image>();
            fade._image.color = new Color(1, 1, 1, 0);
            fade._image.enabled = false;
            Add<HighScoreView>("HighScores", gamesList.transform);
            // The scores the games keep: Super Breakout the player's best, Centipede its table.
            Games[1].HighScores = new List<int>();
            if (PlayerPrefs.HasKey("PlayerHighScoreBreakout")) Games[1].HighScores.Add(PlayerPrefs.GetInt("PlayerHighScoreBreakout"));
            Games[2].HighScores = Enumerable.Range(1, 8).Select(r => PlayerPrefs.GetInt("CentipedeHighScore" + r)).Where(s => s > 0).ToList();
            foreach (GameInfo info in Games)
            {
                var tile = Add<GameButton>(info.Title, gamesList.transform);
                tile._info = info;
                tile._text = tile._gameTitleText = Label(tile.transform, info.Title, "Title");
                tile._gamePriceText = Label(tile.transform, "", "Price");
                tile._coinIcon = Make("Coin", tile.transform).AddComponent<Image>();
                tile._coinIcon.sprite = Art("Coin");
                tile._fadeToWhite = fade;
                Wire(tile, tile.Clicked);
                gamesList._elements.Add(tile);
            }
        }
    }
}
