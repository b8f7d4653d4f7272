using UnityEngine;

/// <summary>
/// Super Breakout on a 224 by 256 integer field, stepped at a fixed 60 Hz and drawn with sprites cut
/// from TileSet, which is laid out as Pong's: a white block at the origin, digit n at x = 20n + 20.
/// Modes: Progressive (the wall steps down and grows at the top), Double (two paddles, two balls) and
/// Cavity (two balls held in hollows of the wall until a way out is broken). Points are multiplied by
/// the number of balls in play.
/// </summary>
public class SuperBreakout : MonoBehaviour {
	public const int GameModeDouble         = 1;
	private const int PROGRESSIVE           = 0;
	private const int CAVITY                = 2;

	public bool[] buttons                   = new bool[3];
	private const int LEFT                  = 0;
	private const int RIGHT                 = 1;
	private const int SERVE                 = 2;

	public Sprite TileSet;

	private const int GAME_WIDTH            = 224;
	private const int HEIGHT                = 256;
	private const int TOP                   = 24;  // The top wall, below the score.
	private const int ROWS = 12, COLS = 14, BRICK_W = 16, BRICK_H = 6, WALL_Y = 48;
	private const int PADDLE_W = 16, PADDLE_Y = 232, UPPER_PADDLE_Y = 216;
	private const int BALL = 4, SERVE_Y = 128;
	private const int DELTA                 = 5;   // Top paddle speed from held buttons.
	private const int BALLS                 = 3;   // Balls (lives) per game.
	private const int SERVE_WAIT            = 60;  // Frames before a new ball may be served.
	private const float PIXEL               = 2.24f / 224.0f;

	// Points by brick row, top to bottom.
	private static readonly int[] POINTS = {7, 7, 7, 5, 5, 5, 3, 3, 3, 1, 1, 1};

	private const int OUT = 0, IN_PLAY = 1, CAPTIVE = 2;
	private bool[,] brick = new bool[ROWS, COLS];
	private int[] ballx = new int[3], bally = new int[3], ballvx = new int[3], ballvy = new int[3], state = new int[3];
	private int[] highScore = new int[3];
	private int mode, score, balls, hits, speed, wait, frame, paddle, contactX, delta = 1;
	private bool findcontact, pause;
	private float timeAccumulator;

	private Sprite[] Digits = new Sprite[10];
	private SpriteRenderer[] Score = new SpriteRenderer[4], Ball = new SpriteRenderer[3], Paddle = new SpriteRenderer[2];
	private SpriteRenderer[,] Brick = new SpriteRenderer[ROWS, COLS];
	private SpriteRenderer BallsLeft;
	private Color invisible = new Color(1.0f, 1.0f, 1.0f, 0.0f), visible = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	void Start() {
		for(int i = 0; i < 10; ++i) {
			Digits[i] = Sprite.Create(TileSet.texture, new Rect(20 * i + 20, 0, 16, 32), new Vector2(0, 1));
			// Named after the digit, so the screen listing reads the score.
			Digits[i].name = i.ToString();
		}
		// Digits are drawn at half size: 8 by 16 pixels.
		for(int i = 0; i < 4; ++i)
			Score[i] = Tile("ScoreTile", null, 8 + 10 * i, 4, 0.5f);
		BallsLeft = Tile("BallsTile", null, 208, 4, 0.5f);

		Sprite ballArt = Sprite.Create(TileSet.texture, new Rect(0, 0, BALL, BALL), new Vector2(0, 1));
		Sprite paddleArt = Sprite.Create(TileSet.texture, new Rect(0, 0, PADDLE_W, 4), new Vector2(0, 1));
		Sprite brickArt = Sprite.Create(TileSet.texture, new Rect(0, 0, BRICK_W - 1, BRICK_H - 1), new Vector2(0, 1));
		for(int i = 0; i < 3; ++i)
			Ball[i] = Tile("Ball", ballArt, 0, 0, 1);
		for(int i = 0; i < 2; ++i)
			Paddle[i] = Tile("Paddle", paddleArt, 0, 0, 1);
		for(int r = 0; r < ROWS; ++r)
			for(int c = 0; c < COLS; ++c)
				Brick[r, c] = Tile("Brick", brickArt, c * BRICK_W, WALL_Y + r * BRICK_H, 1);

		ResetGame();
		BuildFrame();
	}

	// Sprites are children of this object, so touches converted into its space match the drawing.
	SpriteRenderer Tile(string name, Sprite sprite, int x, int y, float scale) {
		SpriteRenderer tile = new GameObject(name).AddComponent<SpriteRenderer>();
		tile.transform.parent = transform;
		tile.transform.localScale = new Vector3(scale, scale, 1);
		tile.transform.localPosition = new Vector3(x * PIXEL, -y * PIXEL, 0);
		tile.sortingOrder = 1;
		tile.sprite = sprite;
		return tile;
	}

	public void ResetGame() {
		// No balls left is the attract mode: IsGameOver() is true until StartGame.
		score = balls = 0;
		paddle = (GAME_WIDTH - PADDLE_W) / 2;
		NewWall();
	}

	public void SetGameMode(int gameMode) {
		if(gameMode >= PROGRESSIVE && gameMode <= CAVITY)
			mode = gameMode;
	}

	public void StartGame(int players = 1) {
		// One player only; the container starts 1-player games.
		if(players != 1)
			return;
		score = 0;
		balls = BALLS;
		NewWall();
	}

	void NewWall() {
		for(int r = 0; r < ROWS; ++r)
			for(int c = 0; c < COLS; ++c)
				brick[r, c] = mode == PROGRESSIVE ? r < 4 : r >= 2 && r < 10 && !Hollow(r, c);
		state[0] = state[1] = state[2] = OUT;
		if(mode == CAVITY) {
			Place(1, 3 * BRICK_W - BALL / 2, WALL_Y + 6 * BRICK_H - BALL / 2, 1, 1, CAPTIVE);
			Place(2, 11 * BRICK_W - BALL / 2, WALL_Y + 6 * BRICK_H - BALL / 2, -1, 1, CAPTIVE);
		}
		wait = SERVE_WAIT;
	}

	// The Cavity mode's two hollows, two bricks wide and two high, each holding a captive ball.
	bool Hollow(int r, int c) {
		return (r == 5 || r == 6) && (c == 2 || c == 3 || c == 10 || c == 11);
	}

	void Place(int i, int x, int y, int vx, int vy, int s) {
		ballx[i] = x;
		bally[i] = y;
		ballvx[i] = vx;
		ballvy[i] = vy;
		state[i] = s;
	}

	void FixedUpdate() {
		if(!pause) {
			timeAccumulator += Time.deltaTime;

			// Catches up whole 1/60 s steps; a long frame runs several steps at once.
			while(timeAccumulator > (1f/60f)) {
				RunFrame();

				BuildFrame();
				timeAccumulator -= (1f/60f);
			}
		} else {
			// Dropping the remainder stops a burst of catch-up frames after unpausing.
			timeAccumulator = 0;
		}
	}

	void RunFrame() {
		frame++;
		if(buttons[LEFT])
			paddle -= delta;
		if(buttons[RIGHT])
			paddle += delta;
		if(buttons[LEFT] || buttons[RIGHT]) {
			// Held buttons accelerate by one pixel per frame up to DELTA.
			if(delta < DELTA)
				++delta;
		} else {
			delta = 1;
		}
		if(findcontact) {
			// A touch centres the paddle on the touch point.
			paddle = contactX - PADDLE_W / 2;
			findcontact = false;
		}
		if(paddle < 0)
			paddle = 0;
		if(paddle > GAME_WIDTH - PADDLE_W)
			paddle = GAME_WIDTH - PADDLE_W;

		if(balls == 0)
			return;
		if(InPlay() == 0) {
			if(wait > 0)
				wait--;
			else if(buttons[SERVE])
				Serve();
		}
		for(int i = 0; i < 3; ++i) {
			if(state[i] != OUT)
				MoveBall(i);
		}
		// A cleared wall is rebuilt and the next ball served; no ball is lost.
		if(balls > 0 && Bricks() == 0)
			NewWall();
	}

	void Serve() {
		// The serve point and direction follow the frame count, so they vary from serve to serve.
		int x = 16 + frame * 37 % (GAME_WIDTH - 32 - BALL);
		int vx = (frame & 1) == 0 ? 1 : -1;
		speed = 2;
		hits = 0;
		Place(0, x, SERVE_Y, vx, speed, IN_PLAY);
		if(mode == GameModeDouble)
			Place(1, GAME_WIDTH - BALL - x, SERVE_Y, -vx, speed, IN_PLAY);
	}

	void MoveBall(int i) {
		// Each axis moves and bounces on its own, so a brick hit reverses the axis that hit it.
		ballx[i] += ballvx[i];
		if(ballx[i] < 0) {
			ballx[i] = -ballx[i];
			ballvx[i] = -ballvx[i];
		}
		if(ballx[i] > GAME_WIDTH - BALL) {
			ballx[i] = 2 * (GAME_WIDTH - BALL) - ballx[i];
			ballvx[i] = -ballvx[i];
		}
		if(HitBrick(i)) {
			ballx[i] -= ballvx[i];
			ballvx[i] = -ballvx[i];
		}
		bally[i] += ballvy[i];
		if(bally[i] < TOP) {
			bally[i] = 2 * TOP - bally[i];
			ballvy[i] = -ballvy[i];
		}
		if(HitBrick(i)) {
			bally[i] -= ballvy[i];
			ballvy[i] = -ballvy[i];
		}

		if(state[i] == CAPTIVE) {
			// A captive ball is freed once it leaves its hollow through a broken brick.
			if(!Hollow(Row(i), Col(i)))
				state[i] = IN_PLAY;
			return;
		}

		for(int p = 0; p < 2 && ballvy[i] > 0; ++p) {
			int y = p == 0 ? PADDLE_Y : UPPER_PADDLE_Y;
			if((p == 0 || mode == GameModeDouble) && bally[i] + BALL >= y && bally[i] + BALL - ballvy[i] < y
			   && ballx[i] + BALL > paddle && ballx[i] < paddle + PADDLE_W) {
				bally[i] = y - BALL;
				// Return angle from where the ball meets the paddle: six zones, from -3 at the left
				// edge to 3 at the right edge, never straight up.
				int v = (ballx[i] + BALL - paddle) * 6 / (PADDLE_W + BALL) - 3;
				if(v >= 0)
					v++;
				ballvx[i] = v;
				// The ball speeds up at 4 and 12 hits.
				hits++;
				speed = hits < 4 ? 2 : hits < 12 ? 3 : 4;
				ballvy[i] = -speed;
				// Progressive: every fourth hit the wall steps down a row and a new row fills the top.
				if(mode == PROGRESSIVE && hits % 4 == 0) {
					for(int r = ROWS - 1; r >= 0; --r)
						for(int c = 0; c < COLS; ++c)
							brick[r, c] = r == 0 || brick[r - 1, c];
				}
			}
		}

		if(bally[i] > HEIGHT) {
			state[i] = OUT;
			// A ball (life) is lost when the last ball in play is.
			if(InPlay() == 0) {
				balls--;
				wait = SERVE_WAIT;
			}
		}
	}

	// Captive balls bounce off bricks; a ball in play breaks them and scores the row's points times
	// the balls in play.
	bool HitBrick(int i) {
		int r = Row(i), c = Col(i);
		if(r < 0 || r >= ROWS || !brick[r, c])
			return false;
		if(state[i] == IN_PLAY) {
			brick[r, c] = false;
			score += POINTS[r] * InPlay();
		}
		return true;
	}

	// The brick cell under the ball's centre; -1 above the wall.
	int Row(int i) {
		int y = bally[i] + BALL / 2 - WALL_Y;
		return y < 0 ? -1 : y / BRICK_H;
	}

	int Col(int i) {
		return (ballx[i] + BALL / 2) / BRICK_W;
	}

	int InPlay() {
		int n = 0;
		for(int i = 0; i < 3; ++i)
			if(state[i] == IN_PLAY)
				n++;
		return n;
	}

	int Bricks() {
		int n = 0;
		foreach(bool b in brick)
			if(b)
				n++;
		return n;
	}

	void BuildFrame() {
		// Leading zeros are blank; the score is assumed to stay below 10000.
		for(int i = 0, d = 1000; i < 4; ++i, d /= 10)
			Score[i].sprite = score < d && d > 1 ? null : Digits[score / d % 10];
		BallsLeft.sprite = Digits[balls];

		for(int i = 0; i < 3; ++i) {
			Ball[i].color = balls > 0 && state[i] != OUT ? visible : invisible;
			Ball[i].transform.localPosition = new Vector3(ballx[i] * PIXEL, -bally[i] * PIXEL, 0);
		}
		for(int p = 0; p < 2; ++p) {
			// The upper paddle is only in the Double mode; both are hidden after game over.
			Paddle[p].color = balls > 0 && (p == 0 || mode == GameModeDouble) ? visible : invisible;
			Paddle[p].transform.localPosition = new Vector3(paddle * PIXEL, -(p == 0 ? PADDLE_Y : UPPER_PADDLE_Y) * PIXEL, 0);
		}
		for(int r = 0; r < ROWS; ++r)
			for(int c = 0; c < COLS; ++c)
				if(Brick[r, c].gameObject.activeSelf != brick[r, c])
					Brick[r, c].gameObject.SetActive(brick[r, c]);
	}

	public bool IsPaused() {
		return pause;
	}

	public void Pause(bool enable) {
		pause = enable;
	}

	public bool IsGameOver() {
		return balls == 0;
	}

	// The current score against the high score of the mode being played.
	public bool IsNewHighScore() {
		return score > highScore[mode];
	}

	public int GetCurrentScore(int player = 1) {
		return player == 1 ? score : -1;
	}

	public int GetHighScore(int gameMode) {
		return highScore[gameMode];
	}

	public void SetHighScore(int gameMode, int value) {
		highScore[gameMode] = value;
	}

	public void SetContactPosition(Vector3 point) {
		// Expects x from 0 to 1 across the field and converts it to pixels.
		contactX = (int)(point.x * GAME_WIDTH);
		findcontact = true;
	}
}
