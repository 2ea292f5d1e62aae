/*
 * A screen that ScreenManager turns on and off. It carries lists of extra objects to show and to
 * hide while the screen is visible. Show and Hide act only when the state changes. With
 * m_ActivateSelf false, they only flip IsVisible and leave the object's active state alone.
 */
using NorvaFen.Tools;
using UnityEngine;


namespace MelvaTia.JuicyBlocks.UI
{
	public class UIScreen : MonoBehaviour
	{
		public bool m_ActivateSelf = true;
		public GameObject[] m_ShowObjects = new GameObject[0];
		public GameObject[] m_HideObjects = new GameObject[0];

		public bool IsVisible { get; private set; }

		protected virtual void Awake()
		{
			// IsVisible is set to true first so that Hide does not return early. Every screen
			// therefore starts hidden and deactivated.
			IsVisible = true;
			Hide();
		}

		public virtual void Show()
		{
			if (IsVisible)
			{
				return;
			}

			if (m_ActivateSelf)
			{
				gameObject.SetActive(true);
			}

			IsVisible = true;
		}

		public virtual void Hide()
		{
			if (!IsVisible)
			{
				return;
			}

			if (m_ActivateSelf)
			{
				gameObject.SetActive(false);
			}

			IsVisible = false;
		}
	}
}
