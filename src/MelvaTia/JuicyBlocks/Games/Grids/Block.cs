/*
 * Represents a pooled grid block with a type, a state machine and a MotionInfo that tracks where
 * it is and which GridSpaces hold it. Spawn resets a reused instance and parks it in one space as
 * MovingOn, SetMovedOn settles it to Stopped, and each FixedUpdate advances its motion and, once
 * it stands still, tests whether it should fall. Swap and Fall send it along a line of spaces, and
 * it lands as JustStopped. Matches, combos and a clear are attached by reference, and SetClearing
 * detaches the block from its spaces. Each motion change unregisters the block from its old
 * Spaces, rebuilds the list and registers again, and Check verifies those links.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MelvaTia.JuicyBlocks.Utils;


namespace MelvaTia.JuicyBlocks.Games.Grids
{


	public class Block : GridObject<Block>
	{
		public static void InitPool() {
			// The factory is installed before the reserve of 300, because the constructor is
			// private and only the pool creates blocks.
			Pool.Instantiator = Instantiator<Block>.FromFunc(() => { return new Block(); });
			Pool.Reserve(300);
		}

		private Block() {
			// These lists are created once per pooled instance and cleared on reuse rather than
			// allocated again.
			Matches = new List<Match>(2);
			Comboes = new List<Combo>(1);
			Motion = new MotionInfo(this);
		}

		public BlockTypes Type { get;  private set; }

		public enum States {
			Null,
			MovingOn,
			JustStopped,
			Stopped,
			Falling,
			Swapping,
			Matched,
			Clearing,
		}


		public States State { get; private set; }
		public MotionInfo Motion { get; private set; }

		public bool CanSwap {
			get {
				return State == States.Stopped && Type.IsSwappable();
			}
		}

		public Vector2 GetPosition(Grid.CoordinateSystems system) {
			return Grid.ConvertPoint(Grids.Grid.CoordinateSystems.Grid, Motion.GridPosition, system);
		}

		public Rect GetBounds(Grid.CoordinateSystems system) {
			return Grid.ConvertRect(Grids.Grid.CoordinateSystems.Grid, Motion.GridBounds, system);
		}

		public bool IsSwapPreview;
		public Vector2 SwapPreviewPosition;

		public bool CanMatch {
			get {
				if (!Type.IsMatchable()) {
					return false;
				}

				switch (State) {
					case States.Stopped:
						return true;
					// A block that has just landed can match only when the grid config allows
					// matching before its fall check; otherwise it must reach Stopped first.
					case States.JustStopped:
						{
							return GridConfig.m_Matches.m_CanMatchBeforeFall;
						}
					default:
						return false;
				}
			}
		}

		public bool InMatch {
			get {
				return Matches.Count > 0;
			}
		}

		public List<Match> Matches { get; private set; }

		public void SetMatched(Match match) {
			// A block can sit in several matches; a duplicate match is ignored, and any new match
			// forces State to Matched.
			if (Matches.Contains(match)) {
				return;
			}

			State = States.Matched;
			Matches.Add(match);
		}

		public bool InCombo {
			get {
				return Comboes.Count > 0;
			}
		}

		public List<Combo> Comboes { get; private set; }

		public void SetCombo(Combo combo) {
			if (Comboes.Contains(combo)) {
				return;
			}

			Comboes.Add(combo);
		}

		public bool IsClearing  {
			get {
				return Clear != null;
			}
		}

		public Clear Clear { get; private set; }

		public void SetClearing(Clear clear) {
			if (Clear == clear) {
				return;
			}

			// Clearing is accepted from Matched, from a stopped Blocker, or from any stopped block
			// when the clear has no matches; every other case logs an error and leaves the block
			// unchanged.
			if (State != States.Matched) {
				if (Type != BlockTypes.Blocker || State != States.Stopped) {
					if (State != States.Stopped || clear.Matches.Count != 0) {
						Debug.LogError("Invalid state to clear");	
						return;
					}
				}
			}

			State = States.Clearing;
			Clear = clear;
			// The landing space takes in the clear's chain through ChainState.Max before the block
			// detaches from all of its spaces.
			Motion.StoppedAt.ClearChain = ChainState.Max(clear.ChainAfter, Motion.StoppedAt.ClearChain);
			Motion.UnregisterWithSpaces();
		}

		public static Block Spawn(Grid grid, BlockTypes type, GridSpace space) {
			// A reused block still carries old state, so type, state, lists and clear are reset
			// before OnSpawned registers it at its space.
			var block = GridObject<Block>.Spawn(grid);

			block.Type = type;
			block.State = States.MovingOn;
			block.Matches.Clear();
			block.Comboes.Clear();
			block.Clear = null;
			block.Motion.OnSpawned(space);

			return block;
		}

		public void SetMovedOn() {
			if (State != States.MovingOn) {
				Debug.LogError("Already on");
				return;
			}

			State = States.Stopped;
		}

		public void FixedUpdate(float deltaTime) {
			// wasMoving is read before the update, so a block that lands on this tick stays
			// JustStopped until the next tick's fall check, and CanMatch may accept it during that
			// one-tick window.
			bool wasMoving = Motion.IsMoving;

			Motion.Update(deltaTime);

			if (!wasMoving) {
				switch (State) {
					case States.JustStopped:
					case States.Stopped:

						Motion.CheckForFall();

						// If CheckForFall started a fall, State is now Falling and is left alone.
						if (State == States.JustStopped) {
							State = States.Stopped;
						}

						break;
				}
			}
		}

		public override void OnDespawned() {
			base.OnDespawned();

			Motion.OnDespawned();

			Matches.Clear();
			Clear = null;

			State = States.Null;

			IsSelected = false;
			IsSwapPreview = false;
		}

		public bool IsSelected;

		public override string ToString() {
			if (!IsSpawned) {
				return "Not Spawned";
			}

			// The output shows the type, the grid position to two decimals and at most one
			// condition, tested in the order clearing, matched, falling, swapping.
			var result = new StringBuilder();
			var name = System.Enum.GetName(typeof(BlockTypes), Type);
			result.AppendFormat("{0} @ {1:N2}, {2:N2}", name, Motion.GridPosition.x, Motion.GridPosition.y);

			if (IsClearing) {
				result.Append(" CLEARING");
			} else if (InMatch) {
				result.Append(" MATCHED");
			} else if (Motion.IsFalling) {
				result.AppendFormat(" FALLING -> {0}, {1}", Motion.To.X, Motion.To.Y);
			} else if (Motion.IsSwapping) {
				result.AppendFormat(" SWAPPING -> {0}, {1}", Motion.To.X, Motion.To.Y);
			}

			return result.ToString();
		}

		
		public void Check() {
			// Each broken link between the block and its spaces is logged. Clearing blocks are
			// skipped because SetClearing already unregistered them.
			if (IsClearing) {
				return;
			}

			if (Motion.StoppedAt != null) {
				if (Motion.StoppedAt.StoppedBlock != this) {
					Debug.LogError("StoppedAt has another StoppedBlock.");
				}

				if (!Motion.StoppedAt.AllBlocks.Contains(this)) {
					Debug.LogError("StoppedAt doesn't have this block in its AllBlocks");
				}
			} else if (Motion.To != null) {
				if (Motion.To.BlockMovingTo != this) {
					Debug.LogError("To has another BlockMovingTo.");
				}

				if (!Motion.To.AllBlocks.Contains(this)) {
					Debug.LogError("To doesn't have this block in its AllBlocks");
				}
			}

			foreach (var otherSpace in Motion.MovingThrough) {
				if (!otherSpace.BlocksMovingThrough.Contains(this)) {
					Debug.LogError("Space in BlocksMovingThrough doesn't have this block in BlocksMovingThrough");
				}
			}

			foreach (var otherSpace in Motion.Spaces) {
				if (!otherSpace.AllBlocks.Contains(this)) {
					Debug.LogError("Space in Spaces doesn't have this block in AllBlocks");
				}
			}
		}


		/// <summary>
		/// Holds the block's path: the From, To and StoppedAt spaces, the spaces passed through,
		/// the timing, and the range of cells covered.
		/// </summary>
		public class MotionInfo {
			private Vector2 m_GridPosition;

			public MotionInfo(Block owner) {
				Owner = owner;
				MovingThrough = new List<GridSpace>(20);
				Spaces = new List<GridSpace>(20);
			}

			private Block Owner { get; set; }

			public bool IsMoving {
				get {
					return Owner.State == States.Falling || Owner.State == States.Swapping;
				}
			}

			public bool IsFalling {
				get {
					return Owner.State == States.Falling;
				}
			}

			public ChainState? FallChain { get; set; }

			public bool IsSwapping {
				get {
					return Owner.State == States.Swapping;
				}
			}

			private Grid Grid { get { return Owner.Grid; } }
			public GridSpace From { get; private set; }


			public GridSpace To { get; private set; }
			/// This needs to be registered too...
			public GridSpace StoppedAt { get; private set; }


			public List<GridSpace> MovingThrough { get; private set; }
			/// This is to get all of the spaces this block needs to be registered with.
			/// i.e. (MovingThrough + StoppedAt).
			public List<GridSpace> Spaces { get; private set; }

			public bool IsSoloSwap { get; private set; }

			public float Duration { get; private set; }
			public float Time { get; private set; }
			public float TimeLeft { get { return Duration - Time; } }

			public int MinX { get; private set; }
			public int MaxX { get; private set; }
			public int MinY { get; private set; }
			public int MaxY { get; private set; }

			public bool IsSwapFrom { get; private set; }

			public Vector2 GridPosition {
				get { return m_GridPosition; }
				private set {
					// GridBounds is a unit cell centred on the position, so position (2, 3) gives
					// a rect from (1.5, 2.5) to (2.5, 3.5).
					if (m_GridPosition == value)
						return;

					m_GridPosition = value;
					GridBounds = new Rect(GridPosition - new Vector2(0.5f, 0.5f), Vector2.one);
				}
			}

			public Vector2 GetPosition(Grid.CoordinateSystems inSystem) {
				return Grid.ConvertPoint(Grids.Grid.CoordinateSystems.Grid, GridPosition, inSystem);
			}

			public Rect GridBounds { get; private set; }

			public Rect GetBounds(Grid.CoordinateSystems inSystem) {
				return Grid.ConvertRect(Grids.Grid.CoordinateSystems.Grid, GridBounds, inSystem);
			}

			public void OnSpawned(GridSpace space) {
				SetStoppedAt(space, States.MovingOn);
			}

			public void OnDespawned() {
				Clear();
			}

			public void Swap(GridSpace to, bool isSolo, bool isFrom) {
				if (!Owner.CanSwap) {
					Debug.LogError("Invalid state to swap from");
					return;
				}

				IsSoloSwap = isSolo;
				IsSwapFrom = isFrom;

				// The swap starts at From, the space where the block last stopped, and lasts the
				// configured swap duration.
				SetMoving(to, Owner.GridConfig.m_Motion.m_SwapDuration, States.Swapping);
			}

			public bool CanFall {
				get {
					return !Owner.Type.IsStatic() && (Owner.State == States.Stopped || Owner.State == States.JustStopped || Owner.State == States.Falling);
				}
			}

			public void Fall(GridSpace to) {
				if (!CanFall) {
					Debug.LogError("Invalid state to fall from");
					return;
				}

				SetMoving(to, Owner.GridConfig.m_Motion.m_FallDuration, States.Falling);

				// Determine the chain that this block has been part of.
				foreach (var otherSpace in MovingThrough) {
					FallChain = ChainState.Max(FallChain, otherSpace.ClearChain);
				}
			}

			public bool IsMovingThrough(GridSpace space) {
				return MovingThrough.Contains(space);
			}

			public void Shift(int x, int y) {
				// Every space reference moves by the offset; for (0, 1), a block at (2, 3) ends at
				// (2, 4) and its cell range moves up one row.
				UnregisterWithSpaces();

				var offset = new Vector2(x, y);

				GridPosition += offset;

				StoppedAt = StoppedAt != null ? StoppedAt.AtOffset(x, y) : null;
				From = From != null ? From.AtOffset(x, y) : null;
				To = To != null		? To.AtOffset(x, y) : null;

				for (int i = 0; i < MovingThrough.Count; ++i) {
					MovingThrough[i] = MovingThrough[i].AtOffset(x, y);
				}

				Spaces.Clear();
				if (StoppedAt != null) {
					Spaces.Add(StoppedAt);
				}
				Spaces.AddRange(MovingThrough);

				MinX += x;
				MinY += y;
				MaxX += x;
				MaxY += y;

				RegisterWithSpaces();
			}

			private void SetStoppedAt(GridSpace space, States state) {
				// The path collapses to one space: From, To and StoppedAt all match, the timing is
				// zero and the range is that single cell.
				UnregisterWithSpaces();

				From = space;
				To = space;
				StoppedAt = space;

				MovingThrough.Clear();
				Spaces.Clear();
				Spaces.Add(StoppedAt);

				Duration = 0.0f;
				Time = 0.0f;

				MinX = MaxX = space.X;
				MinY = MaxY = space.Y;

				GridPosition = space.GetPosition(Grids.Grid.CoordinateSystems.Grid);
				Owner.State = state;

				RegisterWithSpaces();
			}

			private void SetMoving(GridSpace to, float duration, States state) {
				UnregisterWithSpaces();

				// From keeps the last stop, so the path runs from there to the new target; a fall
				// from (2, 5) to (2, 1) gives MinY 1, MaxY 5 and column 2 for both X bounds.
				To = to;
				StoppedAt = null;
				MovingThrough.Clear();
				MovingThrough.AddRange(Grid.SpaceLineSegment(From, To));

				Spaces.Clear();
				Spaces.AddRange(MovingThrough);

				Duration = duration;
				Time = 0.0f;

				MinX = Mathf.Min(From.X, To.X);
				MaxX = Mathf.Max(From.X, To.X);
				MinY = Mathf.Min(From.Y, To.Y);
				MaxY = Mathf.Max(From.Y, To.Y);

				Owner.State = state;

				RegisterWithSpaces();
			}

			private void Clear() {
				UnregisterWithSpaces();

				From = null;
				To = null;
				StoppedAt = null;
				MovingThrough.Clear();
				Spaces.Clear();
				// -1 marks a block that has no position.
				MinX = MinY = -1;
				MaxX = MaxY = -1;
				GridPosition = new Vector2(-1, -1);
			}

			public void UnregisterWithSpaces() {
				// The current Spaces list is used, so this has to run before that list changes,
				// which every mutator here does.
				foreach (var otherSpace in Spaces) {
					otherSpace.UnregisterBlock(Owner);
				}
			}

			public void RegisterWithSpaces() {
				foreach (var otherSpace in Spaces) {
					otherSpace.RegisterBlock(Owner);
				}
			}

			public void Update(float deltaTime) {
				if (!IsMoving) {
					return;
				}

				// The position is a straight lerp over time: at 0.1 of a 0.2 duration the block
				// sits midway between From and To, and at or past the duration it snaps and lands.
				Time += deltaTime;
				if (Time >= Duration) {
					SnapToEnd();
					return;
				}

				var from = From.GetPosition(Grids.Grid.CoordinateSystems.Grid);
				var to = To.GetPosition(Grids.Grid.CoordinateSystems.Grid);
				GridPosition = Vector2.Lerp(from, to, Time / Duration);
			}

			public void CheckForFall() {
				if (!CanFall)
					return;

				if (Owner.State == States.Stopped || Owner.State == States.JustStopped) {
					var result = Grid.Fallcast(Owner);
					// When the block is stopped, To equals StoppedAt, so a fallcast ending there
					// means there is no move.
					if (result.EndSpace == To) {
						return;
					}

					Fall(result.EndSpace);
				}
			}

			public void SnapToEnd() {
				if (IsMoving) {
					SetStoppedAt(To, States.JustStopped);
				}
			}
		}
	}
}
