/*
 * Turns a Graphic on or off every frame according to whether the context's level is unlocked and
 * whether it is completed. Both states the level is in must have their flags set. For example, an
 * unlocked but incomplete level needs both m_ShowWhileUnlocked and m_ShowWhileIncomplete.
 */
using NorvaFen.Tools;
using MelvaTia.JuicyBlocks.Utils;
using MelvaTia.JuicyBlocks.Games.Levels;
using UnityEngine;
using UnityEngine.UI;

namespace MelvaTia.JuicyBlocks.UI.Games.Levels
{
	[RequireComponent(typeof(Graphic))]
	public class LevelStateUI : UIBehaviour
	{
		public bool m_ShowWhileLocked;
		public bool m_ShowWhileUnlocked;
		public bool m_ShowWhileIncomplete;
		public bool m_ShowWhileCompleted;


		private Graphic m_Graphic;
		
		private void Awake()
		{
			m_Graphic = GetComponent<Graphic>();
		}
		
		private void LateUpdate()
		{
			var level = Context.Level;
			// With no level, the graphic keeps whatever enabled state it last had.
			if (level == null) return;

			var isUnlocked = level.IsUnlocked;
			var isComplete = level.IsCompleted;

			var enabled = true;

			if (isUnlocked && !m_ShowWhileUnlocked) enabled = false;
			if (!isUnlocked && !m_ShowWhileLocked) enabled = false;
			if (isComplete && !m_ShowWhileCompleted) enabled = false;
			if (!isComplete && !m_ShowWhileIncomplete) enabled = false;

			m_Graphic.enabled = enabled;
		}
	}
}
