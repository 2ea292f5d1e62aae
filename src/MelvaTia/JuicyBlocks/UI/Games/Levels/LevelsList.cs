/*
 * Keeps a row of level buttons in step with the app's active level pack on every frame. Awake
 * finds the parent and the template the same way the pack list does, and sizes the pool to the
 * largest pack so one pool serves every pack. LateUpdate grows or shrinks the button list through
 * the pool to match the active pack, then binds each button to its level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorvaFen.Tools;
using MelvaTia.JuicyBlocks.Utils;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.UI.Games.Levels;
using UnityEngine;
using UnityEngine.UI;


namespace MelvaTia.JuicyBlocks.UI.Games.Levels
{
	public class LevelsList : MonoBehaviour
	{
		public RectTransform m_LevelsParent;
		public UILevel m_LevelButtonPrefab;
		
		private Pool<UILevel> m_LevelButtonPool;
		private List<UILevel> m_LevelButtons;

		public LevelPack LevelPack
		{
			get
			{
				return App.Instance.ActiveLevelPack;
			}
		}

		void Awake()
		{
			if (m_LevelsParent == null)
			{
				m_LevelsParent = GetComponent<RectTransform>();
				if (m_LevelsParent == null)
				{
					Debug.LogError("No LevelsParent");
					gameObject.SetActive(false);
					return;
				}
			}

			if (m_LevelButtonPrefab == null)
			{
				m_LevelButtonPrefab = GetComponentInChildren<UILevel>();
				if (m_LevelButtonPrefab == null)
				{
					Debug.LogError("No LevelButtonPrefab");
					gameObject.SetActive(false);
					return;
				}
			}

			// At least one pack is required, because Max throws on an empty sequence. For example,
			// packs of 12 and 20 levels give a pool sized for 20.
			int numLevels = Metagame.Instance.LevelPacks.Max(p => p.Levels.Count);

			m_LevelButtonPool = new Pool<UILevel>(numLevels, m_LevelButtonPrefab, m_LevelsParent);
			m_LevelButtons = new List<UILevel>(numLevels);

			m_LevelButtonPrefab.gameObject.SetActive(false);
		}

		private void LateUpdate()
		{
			UpdateLevels();
		}
		
		private void UpdateLevels()
		{
			int count = 0;

			// A null pack gives a count of 0, so every button goes back to the pool.
			if (LevelPack != null)
			{
				count = LevelPack.Levels.Count;
			}

			while (m_LevelButtons.Count < count)
			{
				m_LevelButtons.Add(m_LevelButtonPool.Take());
			}

			// Buttons leave from the end of the list, so the buttons that stay keep their
			// positions and levels.
			while (m_LevelButtons.Count > count)
			{
				m_LevelButtonPool.Give(m_LevelButtons[m_LevelButtons.Count - 1]);
				m_LevelButtons.RemoveAt(m_LevelButtons.Count - 1);
			}

			// Every frame, each kept button is rebound, so a change of active pack takes effect
			// without rebuilding.
			for (int i = 0; i < count; i++)
			{
				m_LevelButtons[i].Level = LevelPack.Levels[i];
				m_LevelButtons[i].gameObject.SetActive(true);
			}
		}
	}
}
