/*
 * Holds the app-wide singleton that runs screen flow and saving around one Metagame. On awake it
 * fills the object pools, enters the splash state, builds the Metagame from config and then
 * overlays saved data on it. Update advances the splash timer and then moves to pack or level
 * selection, while FixedUpdate passes each tick on to the Metagame. Pack and level choices go
 * through the ActiveLevelPack and ActiveLevel setters, which keep the pair consistent and
 * recompute State. Save and data-reset requests only raise flags, and the work runs later in
 * Update and LateUpdate.
 */
using System.Diagnostics;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Grids;
using MelvaTia.JuicyBlocks.Games.Levels;
using SYLELIX;
using NorvaFen.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

using Debug = UnityEngine.Debug;


namespace MelvaTia.JuicyBlocks
{
	public class App : MonoSingleton<App>
	{
		public float m_SplashScreenDuration = 1.0f;
		public AppConfig m_Config;

		public System.Action GameQuit;

		[System.Serializable]
		public class DebugOptions {
			public bool m_InitialSpawnTower;
			public bool m_TestSpawningMatches;

			public bool m_NoNewRows;
			public bool m_NoMatches;
			public bool m_NoComboes;
			public bool m_NoClears;

			public bool m_InstaKillPlayer;
			public bool m_InstaKillEnemy;

			public bool m_AllUnlocked;
			public bool m_UnlimitedHints;

			public bool m_LoadDevPacks;
		}
		public DebugOptions m_DebugOptions = new DebugOptions();

		/// <summary>
		/// Each pooled type gets its instantiator and reserve here; OnInitOrAwake calls this first,
		/// before base initialisation and before the Metagame is created.
		/// </summary>
		public static void InitPools() {
			GridSpace.InitPool();
			Block.InitPool();
			Match.InitPool();
			Combo.InitPool();
			Clear.InitPool();
		}

		private LevelPack m_ActiveLevelPack;
		private Level m_ActiveLevel;

		public Metagame Metagame { get; private set; }

		public AppStates State { get; set; }

		public LevelPack ActiveLevelPack
		{
			get
			{
				return m_ActiveLevelPack;
			}
			set
			{
				// Changing the pack drops the active level unless that level belongs to the new
				// pack, then State becomes LevelPackSelect for a null pack and LevelSelect
				// otherwise.
				m_ActiveLevelPack = value;
				if (m_ActiveLevel != null && m_ActiveLevel.Pack != m_ActiveLevelPack) {
					m_ActiveLevel = null;
				}

				State = GetNextState();
			}
		}

		public Level ActiveLevel
		{
			get
			{
				return m_ActiveLevel;
			}
			set
			{
				m_ActiveLevel = value;
				// A non-null level also adopts its own pack; assigning null keeps the current
				// pack, so State falls back to LevelSelect rather than pack selection.
				if (value != null) {
					m_ActiveLevelPack = value.Pack;
				}

				State = GetNextState();
			}
		}

		private bool ShouldSave { get; set; }
		private bool ShouldResetData { get; set; }

		private float SplashTime { get; set; }

		protected override void OnInitOrAwake() {
			InitPools();

			base.OnInitOrAwake();
			State = AppStates.Splash;
			SplashTime = 0.0f;

			Metagame = new Metagame(m_Config.m_Metagame);
			// Load must run after the Metagame exists, because it overwrites that object's fields
			// in place.
			Load();
		}

		private void FixedUpdate() {
			if (Metagame != null) {
				Metagame.FixedUpdate();
			}
		}

		private void Update() {
			// Any number of Save calls within one frame produce a single write here.
			if (ShouldSave) {
				DoSave();
			}

			if (State == AppStates.Splash) 	{
				SplashTime += Time.deltaTime;
				// With the default 1.0 duration at 60 fps, State leaves Splash on about the 60th
				// frame, and GetNextState picks pack or level selection.
				if (SplashTime >= m_SplashScreenDuration)		{
					State = GetNextState();
				}
			}




			/** Cheats for movement! **/
			if (Input.GetKey(KeyCode.F))
			{
				// Holding F runs time at 8x and S at a quarter speed, with F winning if both are
				// held; with neither held the scale is set back to 1.0 on every frame.
				Time.timeScale = 8.0f;
			}
			else if (Input.GetKey(KeyCode.S))
			{
				Time.timeScale = 0.25f;
			}
			else
			{
				Time.timeScale = 1.0f;
			}
		}

		private void LateUpdate() {
			if (ShouldResetData)
			{
				// The reset runs in LateUpdate, after all of this frame's Update work.
				DoResetData();
			}
		}

		public void StartNewGame(Level level) {
			// Assigning ActiveLevel sets State to a selection state as a side effect, so InGame
			// has to be assigned after the game starts.
			ActiveLevel = level;
			Metagame.StartNewGame(ActiveLevel);
			State = AppStates.InGame;
		}

		public bool StartNextLevel() {
			// IsUnlocked isn't checked here; CanStartNextLevel adds that check.
			var next = NextLevel();
			if (next != null) {
				StartNewGame(next);
				return true;
			} else {
				return false;
			}
		}

		public bool CanStartNextLevel {
			get {
				var next = NextLevel();
				return next != null && next.IsUnlocked;
			}
		}

		/** Only for starting! **/
		public void UnlockNextLevel()
		{
			var next = NextLevel();
			if (next != null)
			{
				next.Unlock();
			}
		}


		private Level NextLevel() {
			if (ActiveLevel != null && ActiveLevel.NextLevel != null) {
				return ActiveLevel.NextLevel;
			} else {
				return null;
			}
		}

		public void RestartLevel() {
			if (ActiveLevel != null) {
				StartNewGame(ActiveLevel);
			}
		}

		public void ResetGame() {
			Metagame.Instance.Game.Reset();
		}

		public bool CanPause {
			get  {
				return Metagame.Game.IsRunning;
			}
		}

		public void Pause() {
			if (CanPause) {
				Metagame.Game.Pause();
			}
		}

		public bool CanResume {
			get  {
				return Metagame.Game.IsPaused;
			}
		}

		public void Resume() {
			if (CanResume) {
				Metagame.Game.Resume();
			}
		}

		public void Quit() {
			// Level selection is entered before GameQuit is raised, so listeners see the new
			// state.
			GoToLevelSelect();

			if (GameQuit != null)
				GameQuit();
		}

		public void ShowHintsPopup() {
			Debug.LogError("Hints popup not yet implemented.");
		}



		public bool CanEndGame {
			get {
				return Metagame.Game.IsStarted && !Metagame.Game.IsFinished;
			}
		}

		public void EndGame(bool playerWon, bool playerLost) {
			if (!CanEndGame) {
				return;
			}

			Metagame.Game.End(playerWon, playerLost);
		}

		private void OnGameFinished() {
			if (Game.Instance.PlayerWon) {
				State = AppStates.GameOver;
			} else {
				ResetGame();
			}
		}

		public void GoToLevelPackSelect() {
			// Passing false for both flags ends a game in progress with neither outcome; if no
			// game is in progress, nothing happens.
			EndGame(false, false);
			ActiveLevelPack = null;
			State = AppStates.LevelPackSelect;
		}

		public void GoToLevelSelect() {
			EndGame(false, false);
			// Clearing the level keeps the pack, so the setter already yields LevelSelect whenever
			// a pack is set; the next line fixes the state in every case.
			ActiveLevel = null;
			State = AppStates.LevelSelect;
		}

		public void SelectLevelPack(LevelPack levelPack) {
			ActiveLevelPack = levelPack;
			State = AppStates.LevelSelect;
		}

		private AppStates GetNextState() {
			if (ActiveLevelPack == null) {
				return AppStates.LevelPackSelect;
			} else {
				return AppStates.LevelSelect;
			}
		}



		public void Save() {
			ShouldSave = true;
		}

		private void DoSave() {
			ShouldSave = false;
			// The whole Metagame is serialized with JsonUtility under one prefs key.
			Prefs.Set<string>("METAGAME", JsonUtility.ToJson(Metagame));
		}

		private void Load() {
			try {
				// Any exception while reading or applying saved data is swallowed, so startup goes
				// on with whatever state the Metagame then has.
				JsonUtility.FromJsonOverwrite(Prefs.Get<string>("METAGAME"), Metagame);
			} catch {}
		}

		public void ResetData()
		{
			ShouldResetData = true;
		}

		private void DoResetData()
		{
			// Both stores are wiped, then the first scene in the build is reloaded.
			Prefs.Reset();
			Quatatix.Utils.SaveData.Reset();
			SceneManager.LoadScene(0);
			ShouldResetData = false;
		}
	}
}
