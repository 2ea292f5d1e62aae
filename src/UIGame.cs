/*
 * Runs the in-game HUD: it builds the grid frame once from the grid config, shows the level title,
 * moves left and owned hints, and handles the hint button. Update polls moves left and the
 * metagame hint count; on a change it refreshes the text and recalculates the hint button state,
 * which sets a color and shows either a wobbling ad button or the hint count. OMPApp calls Init
 * when a game starts and AnimateSpawn on the initial spawn, and the buttons forward to OMPApp's
 * actions.
 */
using NorvaFen.Tools;

using UnityEngine;
using UnityEngine.UI;

using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.Games.Grids;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.UI.Games.Grids;

using Grid = MelvaTia.JuicyBlocks.Games.Grids.Grid;
using Game = MelvaTia.JuicyBlocks.Games.Game;
using App = MelvaTia.JuicyBlocks.App;
using System.Collections.Generic;
using System.Linq;
using SYLELIX;

public class UIGame : MonoBehaviour
{
    [SerializeField]private Text title;
    [SerializeField]private Text moves;
    [SerializeField]private Text hints;
    [SerializeField]private Button B_Pause;
    [SerializeField]private Button B_Hint;
    [SerializeField]private Button B_Replay;
    [SerializeField]private Button B_Quit;

    [SerializeField]private Transform grid;
    [SerializeField]private Transform hintParent;
    [SerializeField]private Transform row_top;
    [SerializeField]private Transform row_bottom;
    [SerializeField]private Transform row_top_section;
    [SerializeField]private Transform row_top_end;
    [SerializeField]private Transform row_bottom_section;
    [SerializeField]private Transform row_bottom_end;

    [SerializeField]private GridUI gridUI;

    [SerializeField]private UIColorSetter m_hintColor;

    private TSequence m_hintWobble;

    private Grid Grid { get { return Game.Instance.Grid; } }

    private int m_moves;
    private int m_hints;

    private Level m_level;

    private void Awake()
    {
        B_Replay.onClick.AddListener(OMPApp.Instance.QuitAndRestart);
        B_Quit.onClick.AddListener(OMPApp.Instance.Quit);
        B_Pause.onClick.AddListener(OMPApp.Instance.Pause);
        B_Hint.onClick.AddListener(Hint);

        GridConfig gridConfig = App.Instance.Metagame.Game.Grid.Config;
        // Level height is passed as rows and level width as columns.
        InitGrid(gridConfig.m_LevelHeight, gridConfig.m_LevelWidth);
    }

    public void Init(Level level)
    {
        // -1 is never a real count, so the next Update refreshes both labels and the hint state.
        m_moves = -1;
        m_hints = -1;
        m_level = level;

        title.text = string.Format("{0}", OMPApp.LevelDisplayNameColored(level));

        SetHintsEnabled(false);
        CalibrateHintState();
    }

    private void CalibrateHintState()
    {
        // Color index 1 when a hint can be earned by ad, 0 when one can be spent, otherwise 3.
        m_hintColor.Index = (OMPApp.HintAdAvailable == true) ? 1 : (OMPApp.HintSpendable == true) ? 0 : 3;


        // Resetting first kills any earlier wobble, so repeated calls do not stack tweens.
        SetAdAvailable(false);

        if (OMPApp.HintAdAvailable == true)
        {
            SetAdAvailable(true);
        }
    }

    private void SetAdAvailable(bool isAvailable)
    {
        if (isAvailable)
        {
            // In the ad state, a wobbling button replaces the hint count; the tween handle is kept
            // so the reset path can kill it.
            m_hintWobble = B_Hint.transform.Wobble(0.06f, 6f, 3, 1.5f).Delay(0.5f);
            hints.gameObject.SetActive(false);
        }
        else
        {
            if (m_hintWobble != null)
            {
                m_hintWobble.Kill();
                m_hintWobble = null;
            }

            // Zeroing the rotation stops a wobble killed mid-swing from leaving the button tilted.
            B_Hint.transform.eulerAngles = Vector3.zero;
            hints.gameObject.SetActive(true);
        }
    }

    public void AnimateSpawn()
    {
        // Blocks spawn in random order, the i-th delayed by blockSpawnDelay + i *
        // blockSpawnInterval; with the defaults 0.15 and 0.05, block i=3 starts at 0.3 s.
        List<BlockUI> blocks = gridUI.Blocks.Values.ToList();
        blocks.ShuffleInPlace();

        for (int i = 0; i < blocks.Count; i++)
        {
            BlockUI block = blocks[i];
            block.Spawn(OMPApp.Config.blockSpawnDelay + i * OMPApp.Config.blockSpawnInterval);
        }
    }

    private void Hint()
    {
        // Three branches. With an ad hint available: watch the ad, then recalculate. With a
        // spendable hint: use one and show the hints if that succeeded. Otherwise: toggle the hint
        // display.
        if (OMPApp.HintAdAvailable == true)
        {
            OMPApp.Instance.WatchAdForHint( () =>
            {
                CalibrateHintState();
            });
        }
        else if (OMPApp.HintSpendable == true)
        {
            // When UnlimitedHints is set, granting a hint before OMPApp.Hint means the owned count
            // cannot run out.
            if (OMPApp.Config.UnlimitedHints == true)
            {
                App.Instance.Metagame.BuyHints(1);
            }

        if (OMPApp.Instance.Hint())
        {
            SetHintsEnabled(true);
        }
        }
        else
        {
            ToggleHints();
        }
    }

    private void ToggleHints()
    {
        // Whether the overlay is shown is read from hintParent's own active flag.
        SetHintsEnabled(!hintParent.gameObject.activeSelf);
    }

    private void SetHintsEnabled(bool isEnabled)
    {
        // The grid flag and the overlay object are set together so they stay in step.
        Grid.IsHintsDisplayed = isEnabled;
    
        hintParent.gameObject.SetActive(isEnabled);
    }

    /// <summary>
    /// Builds the frame from template rows. Each row gets cols-1 cloned sections plus an end piece,
    /// the templates are hidden, and rows-2 copies of the top row go between top and bottom. For
    /// example, 5 rows and 4 columns give rows of 3 sections plus an end, and 3 middle rows.
    /// </summary>
    private void InitGrid(int rows, int cols)
    {
        // The templates are switched on for cloning and off again afterwards, so only the clones
        // stay visible.
        row_top_section.gameObject.SetActive(true);
        row_top_end.gameObject.SetActive(true);
        row_bottom_section.gameObject.SetActive(true);
        row_bottom_end.gameObject.SetActive(true);

        for (int i = 0; i < cols - 1; i++)
        {
            row_top_section.Clone(row_top);
            row_bottom_section.Clone(row_bottom);
        }

        // End pieces are moved after every cloned section.
        row_top_end.Clone(row_top).SetAsLastSibling();
        row_bottom_end.Clone(row_bottom).SetAsLastSibling();

        row_top_section.gameObject.SetActive(false);
        row_top_end.gameObject.SetActive(false);
        row_bottom_section.gameObject.SetActive(false);
        row_bottom_end.gameObject.SetActive(false);

        for (int i = 0; i < rows - 2; i++)
        {
            row_top.Clone(grid);
        }

        // Puts the bottom row back in last place after the middle rows are added to grid.
        row_bottom.SetAsLastSibling();
    }

    private void Update()
    {
        if (m_moves != Grid.MovesLeft)
        {
            m_moves = Grid.MovesLeft;
            // Zero moves shows an empty label; a count of 1 uses the singular word.
            moves.text = (m_moves == 0 ? string.Empty : string.Format("{0} {1}", m_moves, m_moves == 1 ? "Move" : "Moves"));

            CalibrateHintState();
        }

        if (m_hints != App.Instance.Metagame.Hints)
        {
            m_hints = App.Instance.Metagame.Hints;
            hints.text = m_hints.ToString();

            CalibrateHintState();
        }
    }
}
