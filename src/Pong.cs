/*
 * Runs a Pong game on a 60-steps-per-second clock: each step, RunFrame updates the logic and
 * BuildFrame moves the sprites built in Start from one tile-set texture. Positions are integer
 * units drawn at 0.01 local units each, with y pointing down. Player 1 uses buttons, analogY or a
 * touch row; the right paddle follows the computer unless twoplayer is set. A score reaching
 * WinningScore ends play, and the ball keeps bouncing with the paddles hidden until StartGame.
 */
using UnityEngine;

public class Pong : MonoBehaviour {
	private int[] delta = new int[2];
	private bool[] findmouse = new bool[2];
	private int[] mouseY = new int[2];
	public bool[] buttons = new bool[NUM_BUTTONS];

	private int[] score = new int[2];
	private int[] paddle = new int[2];
	private int ballvx = 1, ballvy = -3;
	/// <summary>
	/// hideball counts the steps the ball stays hidden after a point. hitwait blocks paddle hits
	/// for a few steps after one, and bounce counts hits to choose the horizontal speed.
	/// </summary>
	private int ballx, bally, hideball, bounce, hitwait, frame;

	private Sprite[] Digits = new Sprite[10], PaddleArt = new Sprite[16];
	private SpriteRenderer[] Score = new SpriteRenderer[4];
	private SpriteRenderer[] Paddle = new SpriteRenderer[2];
	private SpriteRenderer Ball;

	private bool twoplayer;
	private Color invisible = new Color(1.0f, 1.0f, 1.0f, 0.0f), visible = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	private float timeAccumulator;

	public Sprite TileSet;
	public int WinningScore;
	public bool OriginalHoleBug;
	public int Difficulty;

	private const int NUM_SOUNDS            = 3; // There are three sound effects
	public AudioClip[] SoundSamples         = new AudioClip[ NUM_SOUNDS ];
	private AudioSource[] sounds            = new AudioSource[ NUM_SOUNDS ];

	private const int DELTA                 = 7;
	private const int GAME_WIDTH            = 375;
	private const int HEIGHT                = 246;

	public const int UP						= 0;
	public const int DOWN					= 1;
	public const int P1_UP                  = 0;
	public const int P1_DOWN                = 1;
	public const int P2_UP                  = 2;
	public const int P2_DOWN                = 3;
	public const int NUM_BUTTONS            = 4;

	private bool pause;

	public float analogX, analogY;

    void Start () {
		for(int i = 0; i < NUM_SOUNDS; ++i) {
			AudioSource sound = gameObject.AddComponent<AudioSource>();
			sound.bypassEffects = true;
			sound.playOnAwake = false;
			sound.loop = false;
			sound.clip = SoundSamples [i];
			sounds [i] = sound;
		}

		int[] psxy = {64, 16, 96, 16, 256, 16, 288, 16};

		for(int i = 0; i < 4; ++i) {
			SpriteRenderer ScoreGO = new GameObject("ScoreTile").AddComponent<SpriteRenderer>();
			ScoreGO.transform.parent = this.gameObject.transform.parent;
			ScoreGO.transform.localScale = new Vector3(1, 1, 1);
			ScoreGO.transform.localPosition = new Vector3(psxy[i*2] * (2.24f / 224.0f), -psxy[i*2+1] * (2.24f / 224.0f), 0);
			ScoreGO.sortingOrder = 1;
			Score[i] = ScoreGO;
		}

		for(int i = 0; i < 10; ++i){
			// Digit n is the 16x32 tile at x = 20n + 20, so digit 3 starts at x 80. The top-left
			// pivot makes each position mark a sprite's top-left corner.
			Digits [i] = Sprite.Create (TileSet.texture, new Rect (20 * i + 20, 0, 16, 32), new Vector2 (0, 1));
		}

		Ball = new GameObject("Ball").AddComponent<SpriteRenderer>();
		Ball.transform.parent = this.gameObject.transform.parent;
		Ball.transform.localScale = new Vector3(1, 1, 1);
		Ball.sortingOrder = 1;
		Ball.sprite = Sprite.Create (TileSet.texture, new Rect (0, 0, 4, 4), new Vector2 (0, 1));

		// PaddleArt[i] is a strip 4 units wide and i units tall. Index 0 stays null, which hides
		// the paddles once a game ends.
		for(int i = 1; i < 16; ++i){
			PaddleArt [i] = Sprite.Create (TileSet.texture, new Rect (0, 0, 4, i), new Vector2 (0, 1));
		}

		for(int i = 0; i < 2; ++i){
			SpriteRenderer PaddleGO = new GameObject("Paddle").AddComponent<SpriteRenderer>();
			PaddleGO.transform.parent = this.gameObject.transform.parent;
			PaddleGO.transform.localScale = new Vector3(1, 1, 1);
			PaddleGO.sortingOrder = 1;
			Paddle[i] = PaddleGO;
		}

		ResetGame ();
    }

	/// <summary>
	/// Both scores start at WinningScore, so IsGameOver is true and the ball bounces idle until
	/// StartGame zeroes them.
	/// </summary>
	public void ResetGame() {
		score[0] = score[1] = WinningScore;
		ballx = 178;
		bally = 16;
		ballvx = 1;
		ballvy = -3;
		bounce = 0;
		paddle[0] = paddle[1] = 130;
		delta[0] = delta[1] = 1;

		hideball = frame = hitwait = 0;
		twoplayer = false;
		findmouse[0] = findmouse[1] = false;

	}
	
	void FixedUpdate () {
		if(!pause) {
			timeAccumulator += Time.deltaTime;

			// Each 1/60 s of accumulated time runs one step, so game speed does not follow the
			// physics rate. While paused the accumulator is cleared, so resuming runs no burst of
			// catch-up steps.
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
        // Once a side has won, the computer paddle stops chasing the ball.
        if(score[0] >= WinningScore || score[1] >= WinningScore) {
			twoplayer = true;
        }
        
        if(buttons[P1_UP] ) {
            paddle[0] -= delta[0];
        }
        if(buttons[P1_DOWN] ) {
            paddle[0] += delta[0];
        }
        // A held button speeds the paddle up by one unit per step, to a cap of DELTA: moves of 1,
        // 2, 3 up to 7. With no button held, the speed resets and the axis moves the paddle
        // instead; analogY 0.5 gives (int)3.5 = 3 units up.
        if(buttons[P1_UP] || buttons[P1_DOWN]) {
			if(delta[0] < DELTA)
            	++delta[0];
		} else {
			delta[0] = 1;
			paddle[0] -= (int)(analogY * DELTA);
		}
        if(twoplayer) {
            if(buttons[P2_UP] ) {
                paddle[1] -= delta[1];
            }
            if(buttons[P2_DOWN] ) {
                paddle[1] += delta[1];
            }
			if(buttons[P2_UP] || buttons[P2_DOWN]) {
				if(delta[1] < DELTA)
            		++delta[1];
			} else {
				delta[1] = 1;
				paddle[1] -= (int)(analogX * DELTA);

			}
        }
		
        for(int i = 0; i < 2; ++i) {
        	// A pending touch puts the middle of the 15-unit paddle on the touched row, overriding
        	// the moves above.
        	if(findmouse[i]) {
        		paddle[i] = mouseY[i] - DELTA;
        		findmouse[i] = false;
        	}
		}
        
        if(!twoplayer) {
			int target = bally;
            frame++; // Used to move the paddle on alternate frames to
            frame &= 1; // slow it down to a reasonable speed.

			// The computer heads for the ball's row, or row 130 while the ball is hidden. Its step
			// is (Difficulty + frame) >> 1, so Difficulty 5 alternates moves of 2 and 3, and it
			// stops at the target rather than passing it.
			if(hideball != 0)
				target = 130;
			if(Difficulty <= 4)
				target -= 2; // Under speed 5, aim for the same place, a tad above ball.
			if(target < paddle[1]) {
				paddle[1] -= (Difficulty + frame) >> 1;
				if(target > paddle[1])
					paddle[1] = target;
			}
			if(target > paddle[1]) {
				paddle[1] += (Difficulty + frame) >> 1;
				if(target < paddle[1])
					paddle[1] = target;
			}
        }
        
        // With OriginalHoleBug a paddle cannot go above row 11. Both modes stop it at row 231,
        // which is HEIGHT - 15.
        if(OriginalHoleBug) {
            if(paddle[0] < 146 - 135)
                paddle[0] = 146 - 135;
            if(paddle[1] < 146 - 135)
                paddle[1] = 146 - 135;
        } else {
            if(paddle[0] < 0) // The original game checks for < 0 but has a bug
                paddle[0] = 0; // that breaks it if the paddle is less than 10.
            if(paddle[1] < 0)
                paddle[1] = 0;
        }
        if(paddle[0] > HEIGHT - 15)
            paddle[0] = HEIGHT - 15;
        if(paddle[1] > HEIGHT - 15)
            paddle[1] = HEIGHT - 15;
        
        // The zero hitwait stops a ball still inside a paddle from being turned back a second
        // time.
        if (score [0] < WinningScore && score [1] < WinningScore && hitwait == 0) {
			int top;

			// top is the paddle's hit height, normally 15. With OriginalHoleBug a paddle below row
			// 225 shrinks: row 231 gives 9, and BuildFrame draws it at that same height.
			top = 16 - 1;
			if(OriginalHoleBug) {
                if(paddle[0] > 225)
					top = 240 - paddle[0];
            }
            if(ballx > 48 - 4 && ballx < 52 && bally > paddle[0] - 4 && bally < paddle[0] + top) {
                bounce++;

				EmuSoundPlay(0);

                ballvx = -ballvx;

                // The hit offset sets the new vertical speed: offset/2 - 3, lowered by one when
                // positive. Offsets 0 to 1 give -3, 6 to 9 give 0, and 14 gives 3; a ball above
                // the paddle counts as offset 0.
                top = bally - paddle[0];
                if( top < 0 )
                    top = 0;
                top = (top >> 1) - 3;
                if( top > 0 )
                    top--;
                ballvy = top;
                hitwait = 4;
            }
			top = 16 - 1;
			if(OriginalHoleBug) {
				if(paddle[1] > 225)
					top = 240 - paddle[1];
			}
			if(ballx > 300 && ballx < 308 && bally > paddle[1] - 4 && bally < paddle[1] + top) {
                bounce++;
				EmuSoundPlay(0);
                ballvx = -ballvx;

                top = bally - paddle[1];
                if( top < 0 )
                    top = 0;
                top = (top >> 1) - 3;
                if( top > 0 )
                    top--;
                ballvy = top;
                hitwait = 4;
            }
        }
        
        // The horizontal step is 2 units until 4 hits, 3 until 12 hits, then 4.
        int DistanceX;
        if(bounce < 4) DistanceX = ballvx << 1; else
        if(bounce < 12) DistanceX = ballvx * 3; else DistanceX = ballvx << 2;
        
        bally += ballvy;
        // Wrapping past an edge, then flipping above row 242, makes both walls bounce. Row 1 at
        // speed -3 wraps to 244, flips to +3, and returns to 1 next step.
        if(bally < 0)
            bally += HEIGHT;
        if(bally >= HEIGHT)
            bally -= HEIGHT;

        if(bally > HEIGHT - 4) {
            ballvy = -ballvy;
			if(score[0] < WinningScore && score[1] < WinningScore && hideball == 0)
				EmuSoundPlay(1);
        }
        
        ballx += DistanceX;
        // A ball leaving the left edge scores for the right side and hides the ball for 150 steps.
        // After a win it just turns back, with hitwait spacing out the turns.
        if(ballx < 0) {
            if(score[0] < WinningScore && score[1] < WinningScore) {
				EmuSoundPlay(2);
                hideball = 150;
                score[1]++;
                if(score[1] == WinningScore)
                    ballvx = 1;
            } else if(hitwait == 0){
                ballvx = 1;
                hitwait = 4;
            }
        }
        if(ballx > GAME_WIDTH - 4) {
            if(score[0] < WinningScore && score[1] < WinningScore) {
				EmuSoundPlay(2);
                hideball = 150;
                score[0]++;
                if(score[0] == WinningScore)
                    ballvx = -1;
            } else if(hitwait == 0){
                ballvx = -1;
                hitwait = 4;
            }
        }
        
        // While hidden, the ball waits at column 178 at base speed. After a win the hidden count
        // ends at once so the ball shows. In one-player games the serve's vertical speed is capped
        // at Difficulty / 2, so it is 2 for Difficulty 5.
        if(hideball != 0) {
            if(score[0] >= WinningScore || score[1] >= WinningScore) {
                hideball = 1;
                bounce = 0;
            }
            if( --hideball != 0) {
                ballx = 178;
                bounce = 0;
                if(ballvx < 0)
                    ballvx = -1;
                else ballvx = 1;
            }
            if (!twoplayer) {
                if(ballvy * 2 > Difficulty) // Make sure paddle can catch
                    ballvy = Difficulty / 2; // ball at starting speed.
                if(ballvy * 2 < -Difficulty)
                    ballvy = -Difficulty / 2;
            }
        }
        if( hitwait != 0 )
            hitwait--;
    }

	/// <summary>
	/// This zeroes the scores, puts both paddles at row 130 and hides the ball for 150 steps, which
	/// is 2.5 s. A count other than 1 or 2 changes nothing.
	/// </summary>
	public void StartGame(int players = 1) {
		switch (players) {
			case 1:
				twoplayer = false;
				score[0] = score[1] = 0;
				hideball = 150;
				paddle[0] = paddle[1] = 130;
				break;
			case 2:
				twoplayer = true;
				score[0] = score[1] = 0;
				hideball = 150;
				paddle[0] = paddle[1] = 130;
				break;
		}
	}

    /// <summary>
    /// Tens digits stay blank below 10. Paddles are drawn at columns 48 and 304 only during play.
    /// </summary>
    void BuildFrame() {
        Score [0].sprite = score [0] < 10 ? null : Digits [score [0] / 10];
		Score [1].sprite = Digits [score [0] % 10];

        Score [2].sprite = score [1] < 10 ? null : Digits[score[1] / 10];
        Score [3].sprite = Digits [score [1] % 10];

        Ball.color = hideball == 0 ? visible : invisible;
        Ball.transform.localPosition = new Vector3(ballx * (2.24f / 224.0f), -bally * (2.24f / 224.0f), 0);
        
        if(score[0] < WinningScore && score[1] < WinningScore) {
			int top;
            
			top = 16 - 1;
			if(OriginalHoleBug) {
				if(paddle[0] > 225){
					top = 240 - paddle[0];
				}
			}
            Paddle[0].sprite = PaddleArt [top];
            
			top = 16 - 1;
			if(OriginalHoleBug) {
                if(paddle[1] > 225)
					top = 240 - paddle[1];
            }
            Paddle[1].sprite = PaddleArt [top];
            
            Paddle[0].transform.localPosition = new Vector3(48 * (2.24f / 224.0f), -paddle[0] * (2.24f / 224.0f), 0);
            Paddle[1].transform.localPosition = new Vector3(304 * (2.24f / 224.0f), -paddle[1] * (2.24f / 224.0f), 0);
        } else {
            Paddle [0].sprite = Paddle [1].sprite = PaddleArt [0];
        }
    }

	public bool IsPaused() {
		return pause;
	}

	public void Pause(bool enable) {
		pause = enable;
	}

	public int GetCurrentScore(int player = 1) {
		switch(player) {
			case(1):
				return score[0];
			case(2):
				return score[1];
		}

		return -1;
	}

	public bool IsGameOver() {
		return (score[0] == WinningScore || score[1] == WinningScore);
	}

	/// <summary>
	/// point.y runs from 0 at the top to -1 at the bottom; -0.5 gives row 123, applied on the next
	/// RunFrame. Players other than 1 and 2 are ignored.
	/// </summary>
	public void SetContactPosition(Vector3 point, int player = 1) {
		player--;
		if(player < 0 || player > 1)
			return;

		mouseY[player] = (int)(Mathf.Abs(point.y) * HEIGHT);
		findmouse[player] = true;
	}

	/// <summary>
	/// Id 0 is a paddle hit, 1 a wall bounce and 2 a point. Each id has its own AudioSource, so
	/// sounds can overlap.
	/// </summary>
	private void EmuSoundPlay(int id) {
		sounds [id].Play();
	}
}
