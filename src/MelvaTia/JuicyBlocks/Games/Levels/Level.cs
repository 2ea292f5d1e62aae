/*
 * Holds a player's progress for each level and level pack, together with the ScriptableObject
 * configs that define them. A LevelPack builds one Level per non-null LevelConfig and gives each a
 * back-reference and an index. Previous and next lookups then index into the pack's list, or into
 * Metagame's pack list for packs. Progress counters live on Level and LevelPack, are saved and
 * loaded under a sub-dictionary keyed by the config ID, and change through MarkCompleted,
 * OnDefeat, UseHint and Unlock. Those methods also call into App and Metagame to unlock further
 * content and save.
 */
using MelvaTia.JuicyBlocks.Games.Grids;
using Quatatix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games.Levels {
	[Serializable]
	public class Level
	{
		/// <summary>
		/// Not serialized, so it must be set again through the constructor; Pack-based properties
		/// need it.
		/// </summary>
		[NonSerialized] private LevelPack m_Pack;

		public bool IsCompleted;

		[SerializeField] private bool m_IsUnlocked;

		public int Hints;
		public int Stars;
		public int Plays;
		public int PlaysPerfectScore;

		public Level(LevelConfig config, LevelPack pack, int index)
		{
			m_Pack = pack;
			Index = index;
			Config = config;

			// Runs for every level while its pack is being built, so it runs before the level is
			// used.
			PuzzleTools.EnsureSolved(App.Instance.m_Config, config);
		}
		
		////////////////////////////////////////////////////////////////////////////
		// Properties
		////////////////////////////////////////////////////////////////////////////

		public LevelPack Pack
		{
			get { return m_Pack; }
		}

		public int Index
		{
			get;
			private set;
		}

		public int Number
		{
			get { return Index + 1; }
		}

		public string ID
		{
			get { return Config.m_ID; }
		}

		public Level PreviousLevel
		{
			get
			{
				// Index is the position in Pack.Levels, so this is null for the first level.
				if (Index > 0)
				{
					return Pack.Levels[Index - 1];
				}

				return null;
			}
		}

		public Level NextLevel
		{
			get
			{
				if (Index < Pack.Levels.Count - 1)
				{
					return Pack.Levels[Index + 1];
				}

				return null;
			}
		}

		public string DisplayName
		{
			get
			{
				return String.Format("{0} {1}", Pack.DisplayName, SYLELIX.Util.NumberToText(Index + 1));
			}
		}

		public BlockTypes[,] InitialLayout
		{
			get;
			private set;
		}

		public LevelConfig Config
		{
			get;
			private set;
		}
		
		public bool IsUnlocked
		{
			get
			{
				// The level is open only when both its own flag and its pack are unlocked, unless
				// the global UnlockAllLevels setting overrides both.
				return (m_IsUnlocked && Pack.IsUnlocked) || OMPApp.Config.UnlockAllLevels;
			}
		}
		
		////////////////////////////////////////////////////////////////////////////
		// Methods
		////////////////////////////////////////////////////////////////////////////

		public void Unlock()
		{
			m_IsUnlocked = true;
		}

		public bool IsHintAvailable
		{
			// One hint is allowed per allowed move: with m_PuzzleMoves = 10, hints 0 through 9 are
			// available and the tenth use leaves none.
			get { return Hints < Config.m_PuzzleMoves; }
		}

		public bool HasPerfectScore
		{
			get { return PlaysPerfectScore > 0; }
		}

		public void Save(SaveDictionary collection)
		{
			// Each level's data sits under its own ID, so IDs must be unique within the collection
			// or entries overwrite each other.
			SaveDictionary data = collection.Dictionary(ID);

			data.Set("IsCompleted", IsCompleted);
			data.Set("IsUnlocked", m_IsUnlocked);
			data.Set("Hints", Hints);
			data.Set("Stars", Stars);
			data.Set("Plays", Plays);
			data.Set("PlaysPerfectScore", PlaysPerfectScore);
		}

		public void Load(SaveDictionary collection)
		{
			// Missing keys fall back to locked, incomplete and zero counts, which is the state of
			// a level that has never been saved.
			SaveDictionary data = collection.Dictionary(ID);

			IsCompleted = data.Get("IsCompleted", false);
			m_IsUnlocked = data.Get("IsUnlocked", false);
			Hints = data.Get("Hints", 0);
			Stars = data.Get("Stars", 0);
			Plays = data.Get("Plays", 0);
			PlaysPerfectScore = data.Get("PlaysPerfectScore", 0);
		}
		
		public void OnDefeat()
		{
			Plays++;

			if (OMPApp.Config.UnlockNextLevelOnDefeat)
			{
				App.Instance.UnlockNextLevel();
			}
		}

		public void MarkCompleted()
		{
			IsCompleted = true;
			// Plays is incremented first, so the recorded perfect play counts the current one.
			Plays++;
			// Keeps the best result: a replay with fewer stars does not lower the stored count.
			Stars = Mathf.Max(Stars, Game.Instance.StarsObtained);

			// Records the play number of the first full-star finish only: reaching full stars on
			// the third play stores 3, and later plays leave it unchanged.
			if (PlaysPerfectScore == 0 && Stars == OMPApp.Config.starCount)
			{
				PlaysPerfectScore = Plays;
			}

			Metagame.Instance.UpdateLevelsUnlocked();

			App.Instance.UnlockNextLevel();
		}

		internal void UseHint()
		{
			// With no hint available, the count is left unchanged and nothing is saved.
			if (!IsHintAvailable)
			{
				Debug.LogError("No hint available!");

				return;
			}

			Hints++;

			// Have the app save.
			App.Instance.Save();
		}
	}
	#region Nested
	[CreateAssetMenu(fileName = DefaultName, menuName = Name)]
	public class LevelConfig : ScriptableObject
	{
		private const string DefaultName = "LEVEL New";
		private const string Name = "Config/Games/Level";

		////////////////////////////////////////////////////////////////////////////
		// Fields
		////////////////////////////////////////////////////////////////////////////

		[Tooltip("A unique ID for this level."), HideInInspector, SerializeField]
		public string m_ID = DefaultName;

		[Tooltip("The experience rewarded for beating this level.")]
		public int m_ExperienceReward = 12;

		[Tooltip("The initial layout of the puzzle."), Multiline]
		public string m_InitialLayout = String.Empty;

		[Tooltip("The initial layout of the puzzle (when the solution was generated)"), SerializeField, HideInInspector]
		public string m_SolutionLayout = String.Empty;

		[Tooltip("The number of moves allowed to solve the puzzle.")]
		public int m_PuzzleMoves = 10;

		[Tooltip("The solution to the puzzle."), SerializeField]
		public PuzzleTools.Move[] m_Solution = new PuzzleTools.Move[0];

		////////////////////////////////////////////////////////////////////////////
		// Methods
		////////////////////////////////////////////////////////////////////////////

		public bool HasSolution()
		{
			// True only when the stored solution was generated for this exact layout and solver
			// prefix; editing m_InitialLayout or changing VersionPrefix makes it false.
			return m_SolutionLayout == (PuzzleTools.Solver.VersionPrefix + m_InitialLayout);
		}
	}

	[Serializable]
	public class LevelPack
	{
		////////////////////////////////////////////////////////////////////////////
		// Constructor
		////////////////////////////////////////////////////////////////////////////

		public LevelPack(LevelPackConfig config, int index)
		{
			Index = index;
			Config = config;

			Levels = new List<Level>();

			// Null entries are skipped, and each level's index is the current list count, so
			// indices stay contiguous: [A, null, B] gives A index 0 and B index 1.
			foreach (LevelConfig levelConfig in config.m_Levels)
			{
				if (levelConfig == null)
				{
					continue;
				}

				Levels.Add(new Level(levelConfig, this, Levels.Count));
			}
		}

		////////////////////////////////////////////////////////////////////////////
		// Properties
		////////////////////////////////////////////////////////////////////////////

		public int Index
		{
			get;
			private set;
		}

		public List<Level> Levels;

		public string ID
		{
			get { return Config.m_ID; }
		}

		public string DisplayName
		{
			get { return Config.m_DisplayName; }
		}

		/// <summary>
		/// Index must match this pack's position in Metagame.Instance.LevelPacks for this lookup
		/// and Next to be correct.
		/// </summary>
		public LevelPack Previous
		{
			get
			{
				if (Index > 0)
				{
					return Metagame.Instance.LevelPacks[Index - 1];
				}

				return null;
			}
		}

		public LevelPack Next
		{
			get
			{
				if (Index < Metagame.Instance.LevelPacks.Count - 1)
				{
					return Metagame.Instance.LevelPacks[Index + 1];
				}

				return null;
			}
		}

		public LevelPackConfig Config
		{
			get;
			private set;
		}

		public int ExperienceRequired
		{
			get { return Config.m_ExperienceRequired; }
		}

		public int LevelsComplete
		{
			get
			{
				return Levels.Count(l => l.IsCompleted);
			}
		}

		public int StarsObtained
		{
			get
			{
				int result = 0;

				foreach (Level level in Levels)
				{
					result += level.Stars;
				}

				return result;
			}
		}

		public int StarsRequiredToUnlock
		{
			get { return Config.m_StarsRequiredToUnlock; }
		}

		public bool IsUnlocked;

		public bool IsStarted
		{
			// With no levels, IsStarted is false while IsCompleted is true, because All holds on
			// an empty list.
			get { return Levels.Any(l => l.IsCompleted); }
		}

		public bool IsCompleted
		{
			get { return Levels.All(l => l.IsCompleted); }
		}

		public int ExperienceEarned
		{
			get
			{
				return
				Levels
			   .Where(l => l.IsCompleted)
			   .Sum(l => l.Config.m_ExperienceReward);
			}
		}

		public void Unlock()
		{
			IsUnlocked = true;

			// Only the first level is unlocked here; later levels open as earlier ones are
			// completed.
			if (Levels.Count > 0)
			{
				Levels[0].Unlock();
			}

			App.Instance.Save();
		}

		public void Save(SaveDictionary collection)
		{
			SaveDictionary data = collection.Dictionary(ID);

			// Only the unlocked flag is saved here; level progress is saved by each Level's own
			// Save.
			data.Set("IsUnlocked", IsUnlocked);
		}

		public void Load(SaveDictionary collection)
		{
			SaveDictionary data = collection.Dictionary(ID);

			IsUnlocked = data.Get("IsUnlocked", false);
		}
	}

	[CreateAssetMenu(fileName = DefaultName, menuName = Name)]
	public class LevelPackConfig : ScriptableObject
	{
		private const string DefaultName = "LEVELPACK New";
		private const string Name = "Config/Games/Level Pack";

		////////////////////////////////////////////////////////////////////////////
		// Fields
		////////////////////////////////////////////////////////////////////////////

		[Tooltip("A unique ID for this level pack."), HideInInspector, SerializeField]
		public string m_ID = DefaultName;

		[Tooltip("A unique ID for this level pack.")]
		public string m_DisplayName = "New Level Pack";

		[Tooltip("The total stars required for unlock this level pack.")]
		public int m_StarsRequiredToUnlock = 0;

		[Tooltip("The experience required for unlock this level pack.")]
		public int m_ExperienceRequired = 12;

		[Tooltip("The levels in this level pack.")]
		public LevelConfig[] m_Levels;

		[Tooltip("Is this a level pack unlocked at the start of the game?")]
		public bool m_IsAutoUnlocked = false;

		[Tooltip("Is this a level pack used in development (i.e. not appearing in real builds of the game).")]
		public bool m_IsDevPack = true;
	}
	#endregion Nested
}
