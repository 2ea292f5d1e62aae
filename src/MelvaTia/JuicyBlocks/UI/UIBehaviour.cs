/*
 * Base for UI components that read their level, pack and game data through a UIContext on the same
 * object. The UIContext is fetched on first use, added if it is absent, and then cached.
 */
using NorvaFen.Tools;
using MelvaTia.JuicyBlocks.Utils;
using MelvaTia.JuicyBlocks.Games.Levels;

using UnityEngine;
using UnityEngine.UI;


namespace MelvaTia.JuicyBlocks.UI
{
	[RequireComponent(typeof(UIContext))]
	public class UIBehaviour : MonoBehaviour
	{
		UIContext m_Context;
		public UIContext Context
		{
			get
			{
				if (m_Context == null)
				{
					m_Context = GetComponent<UIContext>();
					if (m_Context == null)
					{
						m_Context = gameObject.AddComponent<UIContext>();
					}
				}
				return m_Context;
			}
		}
	}
}
