/*
 * Draws one grid block as a UI image that follows its block's position every frame. GridUI copies
 * a template and calls Init, which sizes the copy to one cell and anchors it at the bottom-left
 * corner so ToLocal's positions apply. Init also colours the copy by block type and keeps the
 * image hidden. Spawn then starts a timer that shows the image once the delay has passed and
 * scales it up from zero. Drag events on the image go to the owning GridUI.
 */
using MelvaTia.JuicyBlocks.Games.Grids;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace MelvaTia.JuicyBlocks.UI.Games.Grids
{
	/// <summary>Shows one block: its colour, at its place in the grid, appearing when spawned.</summary>
	public class BlockUI : MonoBehaviour, IBeginDragHandler, IDragHandler
	{
		public Sprite m_DefaultSprite;
		public Image m_Image;

		private GridUI m_Grid;
		private Vector3 m_Scale;
		private float m_SpawnTime;
		private bool m_Spawning;

		public Block Block { get; private set; }

		public void Init(GridUI grid, Block block)
		{
			m_Grid = grid;
			Block = block;
			m_Scale = transform.localScale;

			var rectTransform = (RectTransform)transform;
			rectTransform.anchorMin = rectTransform.anchorMax = Vector2.zero;
			rectTransform.sizeDelta = grid.CellSize;

			m_Image.sprite = m_DefaultSprite;
			m_Image.color = OMPApp.Config.GetCircleColor((int)block.Type);
			m_Image.enabled = false;
			UpdatePosition();
		}

		/// <summary>Appears after the delay, growing over blockSpawnTime with blockSpawnMethod.</summary>
		public void Spawn(float delay)
		{
			// The timer starts below zero and counts up through the delay, so with a delay of 0.2
			// the block stays hidden for the first 0.2 s.
			m_SpawnTime = -delay;
			m_Spawning = true;
			transform.localScale = Vector3.zero;
		}

		private void Update()
		{
			if (Block == null)
			{
				return;
			}

			UpdatePosition();

			if (m_Spawning)
			{
				m_SpawnTime += Time.deltaTime;
				if (m_SpawnTime >= 0f)
				{
					m_Image.enabled = true;
					float duration = OMPApp.Config.blockSpawnTime;
					// A spawn time of zero or less jumps straight to full size instead of dividing
					// by zero.
					float t = duration > 0f ? Mathf.Clamp01(m_SpawnTime / duration) : 1f;
					transform.localScale = m_Scale * Easings.Interpolate(t, OMPApp.Config.blockSpawnMethod);
					// Spawning ends once t reaches 1, so the block is left at exactly its original
					// scale.
					m_Spawning = t < 1f;
				}
			}
		}

		private void UpdatePosition()
		{
			((RectTransform)transform).anchoredPosition = m_Grid.ToLocal(Block.GetPosition(Grid.CoordinateSystems.Normalized));
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			m_Grid.OnBlockBeginDrag(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			m_Grid.OnBlockDrag(this, eventData);
		}
	}
}
