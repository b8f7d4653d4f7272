using UnityEngine;

/// <summary>
/// Centipede simulation on a 28 by 30 grid of 8-pixel cells, stepped at a fixed 60 Hz and drawn with
/// sprites cut from TileSet; keeps an 8-entry high-score table with initials in PlayerPrefs.
/// </summary>
public class Centipede : MonoBehaviour {
	public bool[] buttons = new bool[5];
	public float analogX, analogY;

	// A row of 8x8 cells: shooter, shot, head, body, mushroom with 1..4 hits left, then CHARS.
	public Sprite TileSet;

	private const int FIRE                  = 4;
	private const int COLS                  = 28;
	private const int ROWS                  = 30;
	private const int CELL                  = 8;
	private const int PLAYER_TOP            = ROWS - 6; // The shooter keeps to the last six rows.
	private const int SEGMENTS              = 12;
	private const int LIVES                 = 3;
	private const int MUSHROOMS             = 40;
	private const int SPEED                 = 4; // Shooter pixels per frame at full trackball speed.
	private const int SHOT_SPEED            = 8;
	private const int CRAWL_FRAMES          = 4; // Frames per one-cell step of the centipede.
	private const int TABLE_SIZE            = 8;
	private const string CHARS              = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	private const float PIXEL               = 2.24f / 224.0f;

	private int[] mushroom = new int[COLS * ROWS]; // Hits left per cell; 0 is empty.
	private int[] segCol = new int[SEGMENTS], segRow = new int[SEGMENTS], segDir = new int[SEGMENTS], segFall = new int[SEGMENTS];
	private bool[] alive = new bool[SEGMENTS], head = new bool[SEGMENTS];
	private int shooterX, shooterY, shotX, shotY, score, lives, frame;
	private bool shot, pause;

	private int[] tableScore = new int[TABLE_SIZE];
	private string[] tableInitials = new string[TABLE_SIZE];

	private Sprite[] Tiles = new Sprite[8 + 36];
	private SpriteRenderer[] ScoreTiles = new SpriteRenderer[6], LifeTiles = new SpriteRenderer[LIVES];
	private SpriteRenderer[] Segment = new SpriteRenderer[SEGMENTS], MushroomArt = new SpriteRenderer[COLS * ROWS];
	private SpriteRenderer[][] TableTiles = new SpriteRenderer[TABLE_SIZE][];
	private Transform[] TableRows = new Transform[TABLE_SIZE];
	private SpriteRenderer Shooter, Shot;

	private float timeAccumulator;

	void Start () {
		string[] names = {"Shooter", "Shot", "Head", "Body", "Mushroom1", "Mushroom2", "Mushroom3", "Mushroom4"};
		for(int i = 0; i < Tiles.Length; ++i) {
			Tiles[i] = Sprite.Create (TileSet.texture, new Rect (CELL * i, 0, CELL, CELL), new Vector2 (0, 1));
			Tiles[i].name = i < 8 ? names[i] : CHARS[i - 8].ToString();
		}

		Transform field = this.gameObject.transform.parent;
		for(int i = 0; i < ScoreTiles.Length; ++i)
			ScoreTiles[i] = Tile("ScoreTile", field, i * CELL, 0);
		for(int i = 0; i < LIVES; ++i) {
			LifeTiles[i] = Tile("Life", field, (COLS - 1 - i) * CELL, 0);
			LifeTiles[i].sprite = Tiles[0];
		}
		Shooter = Tile("Shooter", field, 0, 0);
		Shooter.sprite = Tiles[0];
		Shot = Tile("Shot", field, 0, 0);
		Shot.sprite = Tiles[1];
		for(int i = 0; i < SEGMENTS; ++i)
			Segment[i] = Tile("Segment", field, 0, 0);

		for(int r = 0; r < TABLE_SIZE; ++r) {
			Transform row = TableRows[r] = new GameObject("HighScore" + (r + 1)).transform;
			row.parent = field;
			row.localPosition = new Vector3(9 * CELL * PIXEL, -(8 + 2 * r) * CELL * PIXEL, 0);
			TableTiles[r] = new SpriteRenderer[10];
			for(int i = 0; i < 10; ++i)
				TableTiles[r][i] = Tile("Tile", row, i * CELL, 0);
			tableScore[r] = PlayerPrefs.GetInt("CentipedeHighScore" + (r + 1));
			tableInitials[r] = PlayerPrefs.GetString("CentipedeInitials" + (r + 1));
		}

		ResetGame ();
		BuildFrame ();
	}

	SpriteRenderer Tile(string name, Transform parent, int x, int y) {
		SpriteRenderer tile = new GameObject(name).AddComponent<SpriteRenderer>();
		tile.transform.parent = parent;
		tile.transform.localScale = new Vector3(1, 1, 1);
		tile.transform.localPosition = new Vector3(x * PIXEL, -y * PIXEL, 0);
		tile.sortingOrder = 1;
		return tile;
	}

	public void ResetGame() {
		// No lives left is attract mode: the centipede crawls on and the high-score table shows.
		score = lives = 0;
		NewField();
		NewCentipede(SEGMENTS);
	}

	public void StartGame(int players = 1) {
		score = 0;
		lives = LIVES;
		NewField();
		NewCentipede(SEGMENTS);
	}

	void NewField() {
		for(int i = 0; i < mushroom.Length; ++i)
			mushroom[i] = 0;
		// The top row and the two bottom rows start clear.
		for(int i = 0; i < MUSHROOMS; ++i)
			mushroom[Random.Range(1, ROWS - 2) * COLS + Random.Range(0, COLS)] = 4;
	}

	void NewCentipede(int length) {
		// Enters along the top row heading right, head first.
		for(int i = 0; i < SEGMENTS; ++i) {
			alive[i] = i < length;
			head[i] = i == 0;
			segCol[i] = length - 1 - i;
			segRow[i] = 0;
			segDir[i] = segFall[i] = 1;
		}
		shooterX = COLS / 2 * CELL;
		shooterY = (ROWS - 1) * CELL;
		shot = false;
	}

	void FixedUpdate () {
		if(!pause) {
			timeAccumulator += Time.deltaTime;

			while(timeAccumulator > (1f/60f)) {
				RunFrame ();

				BuildFrame();
				timeAccumulator -= (1f/60f);
			}
		} else {
			timeAccumulator = 0;
		}
	}

	void RunFrame() {
		if(lives > 0) {
			// Trackball y grows upwards, field y downwards.
			shooterX += (int)(analogX * SPEED);
			shooterY -= (int)(analogY * SPEED);
			if(shooterX < 0) shooterX = 0;
			if(shooterX > (COLS - 1) * CELL) shooterX = (COLS - 1) * CELL;
			if(shooterY < PLAYER_TOP * CELL) shooterY = PLAYER_TOP * CELL;
			if(shooterY > (ROWS - 1) * CELL) shooterY = (ROWS - 1) * CELL;

			// One shot on the field at a time; holding fire shoots again as soon as it is gone.
			if(!shot && buttons[FIRE]) {
				shot = true;
				shotX = shooterX + CELL / 2;
				shotY = shooterY;
			}
		}
		if(shot) {
			shotY -= SHOT_SPEED;
			if(shotY < 0)
				shot = false;
		}

		if(++frame % CRAWL_FRAMES == 0)
			Crawl();
		if(shot)
			ShotHits();

		bool any = false;
		for(int i = 0; i < SEGMENTS; ++i) {
			if(!alive[i])
				continue;
			any = true;
			if(lives > 0 && Mathf.Abs(segCol[i] * CELL - shooterX) < CELL && Mathf.Abs(segRow[i] * CELL - shooterY) < CELL) {
				LoseLife();
				return;
			}
		}
		// A cleared wave brings a new centipede; the field stays.
		if(!any)
			NewCentipede(SEGMENTS);
	}

	void Crawl() {
		for(int i = 0; i < SEGMENTS; ++i) {
			if(!alive[i])
				continue;
			int next = segCol[i] + segDir[i];
			// An edge or a mushroom ahead drops the segment a row and turns it round; at the bottom it
			// climbs back, but never above the shooter's rows.
			if(next < 0 || next >= COLS || mushroom[segRow[i] * COLS + next] > 0) {
				if(segRow[i] + segFall[i] >= ROWS || (segFall[i] < 0 && segRow[i] + segFall[i] < PLAYER_TOP))
					segFall[i] = -segFall[i];
				segRow[i] += segFall[i];
				segDir[i] = -segDir[i];
			} else {
				segCol[i] = next;
			}
		}
	}

	void ShotHits() {
		int col = shotX / CELL, row = shotY / CELL;
		for(int i = 0; i < SEGMENTS; ++i) {
			if(alive[i] && segCol[i] == col && segRow[i] == row) {
				// A hit segment turns into a mushroom; the one behind it leads the rest as a head.
				score += head[i] ? 100 : 10;
				alive[i] = false;
				mushroom[row * COLS + col] = 4;
				if(i + 1 < SEGMENTS)
					head[i + 1] = true;
				shot = false;
				return;
			}
		}
		if(mushroom[row * COLS + col] > 0) {
			// Four hits shoot a mushroom away for a point.
			if(--mushroom[row * COLS + col] == 0)
				score += 1;
			shot = false;
		}
	}

	void LoseLife() {
		// The wave starts again from the top with the segments still alive.
		int left = 0;
		for(int i = 0; i < SEGMENTS; ++i)
			if(alive[i])
				left++;
		--lives;
		NewCentipede(left);
	}

	void BuildFrame() {
		DrawText(ScoreTiles, score.ToString().PadLeft(ScoreTiles.Length));
		for(int i = 0; i < LIVES; ++i)
			LifeTiles[i].gameObject.SetActive(i < lives);

		Shooter.gameObject.SetActive(lives > 0);
		Place(Shooter, shooterX, shooterY);
		Shot.gameObject.SetActive(lives > 0 && shot);
		Place(Shot, shotX, shotY);

		for(int i = 0; i < SEGMENTS; ++i) {
			Segment[i].gameObject.SetActive(alive[i]);
			if(alive[i]) {
				Segment[i].sprite = Tiles[head[i] ? 2 : 3];
				Place(Segment[i], segCol[i] * CELL, segRow[i] * CELL);
			}
		}

		for(int i = 0; i < mushroom.Length; ++i) {
			// Mushroom renderers are made the first time their cell needs one.
			if(mushroom[i] > 0 && MushroomArt[i] == null) {
				MushroomArt[i] = Tile("Mushroom", this.gameObject.transform.parent, 0, 0);
				Place(MushroomArt[i], i % COLS * CELL, i / COLS * CELL);
			}
			if(MushroomArt[i] != null) {
				MushroomArt[i].gameObject.SetActive(mushroom[i] > 0);
				if(mushroom[i] > 0)
					MushroomArt[i].sprite = Tiles[3 + mushroom[i]];
			}
		}

		// The table shows only between games.
		for(int r = 0; r < TABLE_SIZE; ++r) {
			TableRows[r].gameObject.SetActive(lives == 0 && tableScore[r] > 0);
			DrawText(TableTiles[r], tableScore[r].ToString().PadLeft(6) + " " + tableInitials[r]);
		}
	}

	// Field cells sit one row below the score line.
	void Place(SpriteRenderer tile, int x, int y) {
		tile.transform.localPosition = new Vector3(x * PIXEL, -(y + CELL) * PIXEL, 0);
	}

	// Characters outside CHARS (spaces) leave their tile hidden.
	void DrawText(SpriteRenderer[] tiles, string text) {
		for(int i = 0; i < tiles.Length; ++i) {
			int c = i < text.Length ? CHARS.IndexOf(text[i]) : -1;
			tiles[i].gameObject.SetActive(c >= 0);
			if(c >= 0)
				tiles[i].sprite = Tiles[8 + c];
		}
	}

	public bool IsPaused() {
		return pause;
	}

	public void Pause(bool enable) {
		pause = enable;
	}

	public int GetCurrentScore() {
		return score;
	}

	public bool IsGameOver() {
		return lives == 0;
	}

	public bool IsNewHighScore() {
		// Beats the last entry, so a rank in 1..8 holds a lower score.
		return score > tableScore[TABLE_SIZE - 1];
	}

	public int GetHighScore(int rank) {
		if(rank < 1 || rank > TABLE_SIZE)
			return -1;
		return tableScore[rank - 1];
	}

	public void SetHighScore(int rank, int points, string initials) {
		// Ranks are 1-based; the entries below move down one place and the last drops off.
		if(rank < 1 || rank > TABLE_SIZE)
			return;
		for(int i = TABLE_SIZE - 1; i >= rank; --i) {
			tableScore[i] = tableScore[i - 1];
			tableInitials[i] = tableInitials[i - 1];
		}
		tableScore[rank - 1] = points;
		initials = (initials ?? "").ToUpper();
		tableInitials[rank - 1] = initials.Length > 3 ? initials.Substring(0, 3) : initials;

		for(int i = 0; i < TABLE_SIZE; ++i) {
			PlayerPrefs.SetInt("CentipedeHighScore" + (i + 1), tableScore[i]);
			PlayerPrefs.SetString("CentipedeInitials" + (i + 1), tableInitials[i]);
		}
	}
}
