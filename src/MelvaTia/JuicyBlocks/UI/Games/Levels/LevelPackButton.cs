using MelvaTia.JuicyBlocks.Games.Levels;
using UnityEngine;
using UnityEngine.UI;


namespace MelvaTia.JuicyBlocks.UI.Games.Levels
{
	/// <summary>A level pack's button: shows its name, is not interactable while the pack is locked, and
	/// selects the pack when clicked.</summary>
	public class LevelPackButton : UIBehaviour
	{
		public Button m_Button;
		public Text m_Title;

		public LevelPack LevelPack
		{
			get
			{
				return Context.LevelPack;
			}
			set
			{
				Context.LevelPack = value;
				m_Title.text = value.DisplayName;
				Calibrate();
			}
		}

		private void Awake()
		{
			m_Button.onClick.AddListener(Select);
		}

		private void OnEnable()
		{
			Calibrate();
		}

		private void Calibrate()
		{
			if (LevelPack != null)
			{
				m_Button.interactable = LevelPack.IsUnlocked;
			}
		}

		private void Select()
		{
			App.Instance.SelectLevelPack(LevelPack);
		}
	}
}
