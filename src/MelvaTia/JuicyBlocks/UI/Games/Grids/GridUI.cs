/*
 * Mirrors the game's grid on screen. Init must run once Game.Instance has a Grid: it subscribes to
 * the grid's block spawn and despawn events, so each new block gets a BlockUI copied from the
 * template, and the copy is destroyed when its block goes. ToLocal turns normalized grid points
 * into local pixels, and CellSize is the rect divided by the grid's width and height. Each frame
 * the hint arrow is placed on the next hint move's source cell and turned toward its target. Drags
 * that BlockUI reports are measured in cells, and one drag past the deadzone swaps the block with
 * one neighbour.
 */
using System.Collections.Generic;

using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Grids;
using MelvaTia.JuicyBlocks.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

using Grid = MelvaTia.JuicyBlocks.Games.Grids.Grid;


namespace MelvaTia.JuicyBlocks.UI.Games.Grids
{
	/// <summary>The board view: one BlockUI for each block of the grid, drags on them turned into swaps, and the
	/// next hint move while hints are shown.</summary>
	public class GridUI : MonoBehaviour
	{
		public BlockUI m_BlockTemplate;
		public RectTransform m_HintArrow;

		private Vector2 m_DragStart;
		private bool m_DragUsed;

		public Dictionary<Block, BlockUI> Blocks { get; private set; }

		private Grid Grid { get { return Game.Instance.Grid; } }

		public void Init()
		{
			Blocks = new Dictionary<Block, BlockUI>();
			// The template is hidden so that it never shows as a block itself; each copy is
			// activated only after its Init.
			m_BlockTemplate.gameObject.SetActive(false);
			if (m_HintArrow != null)
			{
				// Zero anchors make the arrow's anchored position count from the bottom-left
				// corner, the same origin that ToLocal uses.
				m_HintArrow.anchorMin = m_HintArrow.anchorMax = Vector2.zero;
			}

			Grid.Blocks.ItemSpawned += Blocks_ItemSpawned;
			Grid.Blocks.ItemDespawned += Blocks_ItemDespawned;
		}

		private void Blocks_ItemSpawned(object sender, EventArgs<Block> e)
		{
			var blockUI = Instantiate(m_BlockTemplate, transform, false);
			blockUI.Init(this, e.Value);
			blockUI.gameObject.SetActive(true);
			Blocks[e.Value] = blockUI;
		}

		private void Blocks_ItemDespawned(object sender, EventArgs<Block> e)
		{
			BlockUI blockUI;
			if (Blocks.TryGetValue(e.Value, out blockUI))
			{
				Blocks.Remove(e.Value);
				// Deactivating first hides the block at once, because Destroy takes effect only at
				// the end of the frame.
				blockUI.gameObject.SetActive(false);
				Destroy(blockUI.gameObject);
			}
		}

		/// <summary>Where a point of the grid (normalized coordinates) lies, from the bottom left corner of this RectTransform.</summary>
		public Vector2 ToLocal(Vector2 normalized)
		{
			return Vector2.Scale(normalized, ((RectTransform)transform).rect.size);
		}

		public Vector2 CellSize
		{
			get
			{
				var rect = ((RectTransform)transform).rect;
				return new Vector2(rect.width / Grid.Width, rect.height / Grid.Height);
			}
		}

		private void Update()
		{
			if (m_HintArrow == null)
			{
				return;
			}

			var move = Grid.IsHintsDisplayed ? Grid.NextHintMove : null;
			m_HintArrow.gameObject.SetActive(move != null);
			if (move != null)
			{
				var from = Grid.SpacePoint(move.FromX, move.FromY, 0.5f, 0.5f, Grid.CoordinateSystems.Normalized);
				m_HintArrow.anchoredPosition = ToLocal(from);
				// The angle is in degrees: a move to the right gives 0, up gives 90, left gives
				// 180 and down gives -90.
				m_HintArrow.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(move.ToY - move.FromY, move.ToX - move.FromX) * 180f / Mathf.PI);
			}
		}

		public void OnBlockBeginDrag(PointerEventData eventData)
		{
			m_DragStart = eventData.position;
			// Resetting the flag lets each new drag make one swap.
			m_DragUsed = false;
		}

		/// <summary>Once the drag passes the deadzone (in cells), swaps the block with its neighbour in the drag's direction.</summary>
		public void OnBlockDrag(BlockUI blockUI, PointerEventData eventData)
		{
			if (m_DragUsed)
			{
				return;
			}

			var cell = Vector2.Scale(CellSize, transform.lossyScale);
			var offset = eventData.position - m_DragStart;
			// The offset is in cells: with 150 px cells at scale 1, a pointer moved 90 px right
			// and 30 px down gives (0.6, -0.2), a magnitude of about 0.63.
			offset = new Vector2(offset.x / cell.x, offset.y / cell.y);
			if (offset.magnitude < OMPApp.Config.dragDeadzone)
			{
				return;
			}

			m_DragUsed = true;
			var from = blockUI.Block.Motion.StoppedAt;
			// When StoppedAt is null the drag is used up without a swap, so the same gesture
			// cannot swap later.
			if (from == null)
			{
				return;
			}

			// Ties count as horizontal; for (0.6, -0.2) the block swaps with the neighbour at x +
			// 1.
			bool horizontal = Mathf.Abs(offset.x) >= Mathf.Abs(offset.y);
			int x = from.X + (horizontal ? (int)Mathf.Sign(offset.x) : 0);
			int y = from.Y + (horizontal ? 0 : (int)Mathf.Sign(offset.y));
			Grid.Swap(from, Grid.SpaceAt(x, y));
		}
	}
}
