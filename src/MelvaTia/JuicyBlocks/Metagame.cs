/*
 * Holds the player's progress around the games: the level packs built from config, the hint count
 * and the one Game that every level is started in. The constructor sets the static Instance and
 * needs App.Instance to exist already, because it reads the debug options to skip dev packs. Packs
 * take their index from the list as they are added, so a skipped dev pack leaves no gap.
 * UpdateLevelsUnlocked opens a pack once the total stars and the experience reach its thresholds,
 * or opens every pack and level when the debug option is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.Utils;


namespace MelvaTia.JuicyBlocks
{
	/** The progress around the games: level packs, levels and hints. App saves its fields. **/
	[Serializable]
	public class Metagame
	{
		public static Metagame Instance { get; private set; }

		public List<LevelPack> LevelPacks;
		public int Hints = 3;

		public event EventHandler<EventArgs<Level>> HintUsed;

		public Game Game { get; private set; }

		public Metagame(MetagameConfig config) {
			Instance = this;
			Game = new Game(config.m_Game);

			LevelPacks = new List<LevelPack>();
			foreach (var packConfig in config.m_LevelPacks) {
				if (packConfig.m_IsDevPack && !App.Instance.m_DebugOptions.m_LoadDevPacks) {
					continue;
				}

				var pack = new LevelPack(packConfig, LevelPacks.Count);
				LevelPacks.Add(pack);
				if (packConfig.m_IsAutoUnlocked) {
					pack.Unlock();
				}
			}
		}

		public bool HasHint {
			get {
				return Hints > 0;
			}
		}

		public int ExperienceEarned {
			get {
				return LevelPacks.Sum(p => p.ExperienceEarned);
			}
		}

		public void BuyHints(int count) {
			Hints += count;
			App.Instance.Save();
		}

		public void UseHint(Level level) {
			if (HasHint) {
				// The count stops at zero, but the level's hint and the HintUsed event still
				// follow.
				Hints--;
			}
			level.UseHint();

			if (HintUsed != null) {
				HintUsed(this, new EventArgs<Level>(level));
			}
		}

		public void StartNewGame(Level level) {
			Game.StartNew(level);
		}

		public void FixedUpdate() {
			Game.FixedUpdate();
		}

		public void UpdateLevelsUnlocked() {
			bool allUnlocked = App.Instance.m_DebugOptions.m_AllUnlocked;
			int stars = LevelPacks.Sum(p => p.StarsObtained);

			foreach (var pack in LevelPacks) {
				if (!pack.IsUnlocked && (allUnlocked || (stars >= pack.StarsRequiredToUnlock && ExperienceEarned >= pack.ExperienceRequired))) {
					pack.Unlock();
				}

				if (allUnlocked) {
					pack.Levels.ForEach(l => l.Unlock());
				}
			}
		}
	}
}
