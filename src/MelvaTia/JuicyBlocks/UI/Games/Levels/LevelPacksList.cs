/*
 * Fills a UI container with one button for each level pack the metagame holds. Awake finds the
 * parent transform and the button template, falling back to components on this object or its
 * children, and turns the object off if either is missing. It then sizes a pool to the pack count
 * and hides the template. Start takes one pooled button per pack and binds it to that pack.
 */
using System.Collections.Generic;

using NorvaFen.Tools;
using MelvaTia.JuicyBlocks.Utils;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.UI.Games.Levels;
using UnityEngine;
using UnityEngine.UI;


namespace MelvaTia.JuicyBlocks.UI.Games.Levels
{
	public class LevelPacksList : MonoBehaviour
	{
		public RectTransform m_LevelPacksParent;
		public LevelPackButton m_LevelPackButtonPrefab;
		
		private Pool<LevelPackButton> m_LevelPackButtonPool;
		private List<LevelPackButton> m_LevelPackButtons;

		void Awake()
		{
			if (m_LevelPacksParent == null)
			{
				m_LevelPacksParent = GetComponent<RectTransform>();
				if (m_LevelPacksParent == null)
				{
					Debug.LogError("No LevelsParent");
					gameObject.SetActive(false);
					return;
				}
			}

			if (m_LevelPackButtonPrefab == null)
			{
				m_LevelPackButtonPrefab = GetComponentInChildren<LevelPackButton>();
				if (m_LevelPackButtonPrefab == null)
				{
					Debug.LogError("No LevelButtonPrefab");
					gameObject.SetActive(false);
					return;
				}
			}

			int numLevelPacks = Metagame.Instance.LevelPacks.Count;

			m_LevelPackButtonPool = new Pool<LevelPackButton>(numLevelPacks, m_LevelPackButtonPrefab, m_LevelPacksParent);
			m_LevelPackButtons = new List<LevelPackButton>(numLevelPacks);

			// When the template is found among the children it stays in the hierarchy, so it is
			// hidden here to keep it from showing as an extra button.
			m_LevelPackButtonPrefab.gameObject.SetActive(false);
		}

		// Use this for initialization
		void Start()
		{
			CreateLevelPackButtons();
		}

		private void CreateLevelPackButtons()
		{
			// Buttons are never given back, so this runs once. Unity does not call Start on an
			// object that Awake deactivated, so the pool always exists by this point.
			for (int levelPackIndex = 0; levelPackIndex < Metagame.Instance.LevelPacks.Count; levelPackIndex++)
			{
				var button = m_LevelPackButtonPool.Take();
				button.LevelPack = Metagame.Instance.LevelPacks[levelPackIndex];
				button.gameObject.SetActive(true);
			}
		}
	}
}
