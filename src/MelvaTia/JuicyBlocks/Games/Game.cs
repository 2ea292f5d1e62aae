/*
 * Runs one round of play on a Grid for a single Level and reports its lifecycle through delegates.
 * StartNew resets flags and score, activates the grid and marks the round started. While the round
 * is running, each FixedUpdate eases the grid time scale, advances the grid and spawns the level
 * layout once. When the settled grid is solved or out of moves, it asks App to end the round. End
 * records the outcome, high score and stars and starts a finishing phase; once FinishingDuration
 * has passed the round is marked finished and GameFinished fires. The constructor publishes itself
 * as Instance and listens for hints used through the Metagame.
 */
using MelvaTia.JuicyBlocks.Games.Grids;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.Utils;
using UnityEngine;


namespace MelvaTia.JuicyBlocks.Games
{


	public class Game 
	{
		public static Game Instance { get; private set; }
		public GameConfig Config { get; private set; }

		public System.Action GameOver;
		public System.Action GameFinished;
		public System.Action<Level> GameStarted;

		public System.Action<bool> PauseChanged;

		public Level Level { get; private set; }
		public long HighScore { 
			get { 
				// The high score lives in PlayerPrefs under the config's save key plus
				// "/HighScore", and every set saves at once.
				return PlayerPrefs.GetInt(Config.m_SaveKey + "/HighScore"); 
			} 
			set { 
				PlayerPrefs.SetInt(Config.m_SaveKey + "/HighScore", (int)value); 
				PlayerPrefs.Save(); 
			}
		}

		public float TimeElapsed { get; private set; }
		public int StarsObtained { get; private set; }

		public Grid Grid { get; private set; }

		public bool IsStarted { get; private set; }

		public bool IsRunning { get { return IsStarted && !IsPaused && !IsFinished; } }

		private bool m_IsPaused;
		public bool IsPaused { 
			get {
				return m_IsPaused;
			} 
			set {
				// PauseChanged fires only on an actual change, so repeated Pause or Resume calls
				// raise it once.
				if (m_IsPaused != value) {
					m_IsPaused = value;
					if (PauseChanged != null) {
						PauseChanged(m_IsPaused);
					}
				}
			}
		}

		public bool IsFinishing { get; private set; }
		private float FinishingTime { get; set; }
		private float FinishingDuration { get { return Config.m_FinishingDuration; } }

		public bool IsFinished { get; private set; }
		public bool PlayerWon { get; private set; }
		public bool PlayerLost { get; private set; }

		public long Score { get; private set; }
		public bool HasSpawnedInitialBlocks { get; private set; }

		public Game(GameConfig config) {
			Instance = this;
			Config = config;

			IsStarted = false;
			IsPaused = false;
			IsFinishing = false;
			FinishingTime = 0.0f;
			IsFinished = false;

			Grid = new MelvaTia.JuicyBlocks.Games.Grids.Grid(this);

			Metagame.Instance.HintUsed += Metagame_HintUsed;
		}

		public void StartNew(Level level) {
			Level = level;

			Reset();
			IsStarted = true;

			if (GameStarted != null) {
				GameStarted(level);
			}
		}

		public void Restart() {
			StartNew(Level);
		}

		public void Reset() {
			IsPaused = false;
			IsFinishing = false;
			IsFinished = false;
			PlayerWon = false;
			PlayerLost = false;
			HasSpawnedInitialBlocks = false;
			Score = 0;

			Grid.Activate(Config.m_Grid, Level);

			TimeElapsed = 0.0f;
		}

		public void Pause() {
			if (!IsRunning)
				return;

			IsPaused = true;
		}

		public void Resume() {
			if (!IsPaused)
				return;

			IsPaused = false;
		}

		public bool CanEnd {
			get {
				return IsStarted && !IsFinishing && !IsFinished;
			}
		}
		 
		public void End(bool playerWon, bool playerLost) {
			// CanEnd also rejects a round that is already finishing, so a second end request
			// during that phase keeps the first outcome.
			if (!CanEnd) {
				return;
			}

			IsPaused = false;
			IsFinishing = true;
			FinishingTime = 0.0f;
			PlayerWon = playerWon;
			PlayerLost = playerLost;

			HighScore = System.Math.Max(HighScore, Score);

			// Stars are the moves left plus one, clamped to 1..starCount; with starCount 3, zero
			// moves left gives 1 star and five left gives 3.
			StarsObtained = Mathf.Clamp(Instance.Grid.MovesLeft + 1, 1, OMPApp.Config.starCount);

			if (PlayerWon) {
				Level.MarkCompleted();
			}

			if (PlayerLost) {
				Level.OnDefeat();
			}

			if (GameOver != null) {
				GameOver();
			}
		}

		public void FixedUpdate() {
			if (!IsRunning) {
				return;
			}

			// Normally the grid time scale eases back toward 1; while finishing it eases toward 0
			// at the configured rate, which slows play to a stop.
			float smoothTarget = 1.0f;
			float smoothSpeed = 1.0f;

			if (IsFinishing) {
				smoothTarget = 0.0f;
				smoothSpeed = Config.m_FinishingTimeScale_SmoothRate;
			}

			float deltaTime = Time.deltaTime;
			Grid.TimeScale = Mathf.Lerp(Grid.TimeScale, smoothTarget, MathUtils.PowLerpAmount(smoothSpeed, deltaTime));

			Grid.FixedUpdate(deltaTime);

			// The outcome checks wait for the initial layout and a stable grid; App.EndGame calls
			// back into End, which ignores repeats.
			if (HasSpawnedInitialBlocks && Grid.InStableState()) {
				if (Grid.IsSolved) {
					App.Instance.EndGame(true, false);
				} else if (Grid.MovesLeft == 0) {
					App.Instance.EndGame(false, true);
				}
			}

			if (IsFinishing) {
				FinishingTime += Time.deltaTime;
				if (FinishingTime >= FinishingDuration) {
					IsFinished = true;
					IsStarted = false;
					if (GameFinished != null) {
						GameFinished();
					}
				}
			}

			// The layout is parsed on the first running tick, after the end check, so that check
			// can't fire before the grid is filled.
			if (!HasSpawnedInitialBlocks) {
				SpawnInitialBlocks();
				if (OnInitialSpawn != null) {
					OnInitialSpawn();
				}
			}

			// Play time stops counting once finishing begins.
			if (IsStarted && !IsPaused && !IsFinishing && !IsFinished) {
				TimeElapsed += deltaTime;
			}
		}

		public System.Action OnInitialSpawn;

		private void SpawnInitialBlocks() {
			PuzzleTools.ParseLayoutString(Level.Config.m_InitialLayout, Grid);
			HasSpawnedInitialBlocks = true;
		}

		public void UseHint() {
			Metagame.Instance.UseHint(Level);
		}

		private void Metagame_HintUsed(object sender, EventArgs<Level> e)
		{
			if (e.Value != Level)
				return;

			// A hint resets the round unless the player has made no moves or is exactly one move
			// short of the hint count: with Hints 3, MovesTaken 0 or 2 keeps the round, while 1 or
			// 3 resets it.
			if (Grid.MovesTaken != Level.Hints - 1 && Grid.MovesTaken > 0) {
				App.Instance.ResetGame();
			}
		}
	}
}
