/*
 * On every frame, picks the UI screens that match the app state and the game's pause and finish
 * flags, then makes exactly those screens visible. The Screens struct holds the screens set in the
 * inspector. Its Awake, run from OnInitOrAwake, builds the non-null, deduplicated screen list and
 * the set of every object any screen shows or hides. ShowScreens hides screens that were not asked
 * for and shows the ones that were. It then works out which objects should be active, letting
 * later screens' hide lists override earlier show lists. Order matters: in game, the game screen
 * comes first, then pause, then the victory or defeat overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using NorvaFen.Tools;
using MelvaTia.JuicyBlocks.Utils;

using UnityEngine;


namespace MelvaTia.JuicyBlocks.UI
{
	public class ScreenManager : MonoSingleton<ScreenManager>
	{
		[Serializable]
		public struct Screens
		{
			public UIScreen m_SplashScreen;
			public UIScreen m_LevelPackSelectScreen;
			public UIScreen m_LevelSelectScreen;
			public UIScreen m_GameScreen;
			public UIScreen m_PauseScreen;
			public UIScreen m_VictoryOverlay;
			public UIScreen m_DefeatOverlay;
			public UIScreen m_VictoryScreen;

			/// <summary>
			/// Set only by Awake. Every other member of Screens depends on Awake having run first.
			/// </summary>
			public UIScreen[] AllScreens { get; private set; }
			/// <summary>
			/// Union of all screens' show and hide objects. Only these objects are ever switched by
			/// ShowScreens.
			/// </summary>
			private HashSet<GameObject> m_SharedObjects;
			/// <summary>
			/// Rebuilt on each ShowScreens call as the objects that should end up active.
			/// </summary>
			private List<GameObject> m_VisibleObjects;

			internal void Awake()
			{
				// Distinct matters when one screen object fills two slots, so that it is hidden or
				// shown only once.
				AllScreens = 
					(new UIScreen[] {m_SplashScreen, m_LevelPackSelectScreen, m_LevelSelectScreen, m_GameScreen, m_PauseScreen, m_VictoryOverlay, m_DefeatOverlay, m_VictoryScreen})
					.Where(s => s != null)
					.Distinct()
					.ToArray();
				
				m_SharedObjects = new HashSet<GameObject>();
				m_SharedObjects.AddRange(AllScreens.SelectMany(s => s.m_ShowObjects).Where(o => o != null));
				m_SharedObjects.AddRange(AllScreens.SelectMany(s => s.m_HideObjects).Where(o => o != null));
				
				m_VisibleObjects = new List<GameObject>();
			}

			public void ShowScreens(ICollection<UIScreen> screens)
			{
				// Lambdas inside a struct cannot capture this, so a copy is used instead. The copy
				// shares the same list reference, so the lambdas see the entries added as the loop
				// runs.
				var self = this;
				m_VisibleObjects.Clear();

				foreach (var screen in AllScreens)
				{
					if (!screens.Contains(screen) && screen.IsVisible)
					{
						screen.Hide();
					}
				}

				foreach (var screen in screens)
				{
					if (!screen.IsVisible)
					{
						screen.Show();
					}
					// Show objects are added and then the same screen's hide objects are removed,
					// so a later screen can hide what an earlier one showed. For example, if the
					// game screen shows a HUD object and the pause screen lists it under hide, the
					// HUD goes off while paused.
					m_VisibleObjects.AddRange(screen.m_ShowObjects.Where(o => !self.m_VisibleObjects.Contains(o)));
					m_VisibleObjects.RemoveRange(screen.m_HideObjects);
				}

				// Objects that no screen mentions are never touched. Shared objects that did not
				// end up in the visible list are turned off.
				foreach (var o in m_SharedObjects.Where(o => !self.m_VisibleObjects.Contains(o)))
				{
					if (o.activeSelf)
					{
						o.SetActive(false);
					}
				}

				foreach (var o in m_VisibleObjects)
				{
					if (!o.activeSelf)
					{
						o.SetActive(true);
					}
				}
			}
		}

		[SerializeField]
		public Screens m_Screens;

		protected override void OnInitOrAwake()
		{
			base.OnInitOrAwake();
			m_Screens.Awake();
		}

		void LateUpdate()
		{
			// One static list is reused on every frame so that no new list is allocated each
			// frame.
			var activeScreens = s_LateUpdate_Screens;
			activeScreens.Clear();

			switch (App.Instance.State)
			{
				case AppStates.Splash:
					activeScreens.Add(m_Screens.m_SplashScreen);
					break;
				
				case AppStates.LevelPackSelect:
					activeScreens.Add(m_Screens.m_LevelPackSelectScreen);
					break;

				case AppStates.LevelSelect:
					activeScreens.Add(m_Screens.m_LevelSelectScreen);
					break;

				case AppStates.InGame:
					activeScreens.Add(m_Screens.m_GameScreen);

					if (MelvaTia.JuicyBlocks.Games.Game.Instance.IsPaused)
					{
						activeScreens.Add(m_Screens.m_PauseScreen);
					}

					if (MelvaTia.JuicyBlocks.Games.Game.Instance.IsFinishing)
					{
						if (MelvaTia.JuicyBlocks.Games.Game.Instance.PlayerWon)
						{
							activeScreens.Add(m_Screens.m_VictoryOverlay);
						}
						else
						{
							activeScreens.Add(m_Screens.m_DefeatOverlay);
						}
					}

					break;

				// A lost game at GameOver adds no screen, so every screen and every shared object
				// is hidden.
				case AppStates.GameOver:
					if (MelvaTia.JuicyBlocks.Games.Game.Instance.PlayerWon)
					{
						activeScreens.Add(m_Screens.m_VictoryScreen);
					}

					break;

				default:
					// An AppStates value with no case here throws on every frame until a case for
					// it is added.
					throw new NotImplementedException();
			}

			m_Screens.ShowScreens(activeScreens);
		}

		static List<UIScreen> s_LateUpdate_Screens = new List<UIScreen>();
	}
}
