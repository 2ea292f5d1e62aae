/*
 * Fills the end-of-level screen from a finished Game: a title with a colored status, the play
 * count, elapsed time and stars, followed by a star sound after a short delay. Its buttons forward
 * to OMPApp's quit, next level, restart and settings actions.
 */
using UnityEngine;
using UnityEngine.UI;

using SYLELIX;

using NorvaFen.Tools;

public class UILevelComplete : MonoBehaviour
{
    [SerializeField]private Text title;
    [SerializeField]private Text time;
    [SerializeField]private Text tries;

    [SerializeField]private Button B_Back;
    [SerializeField]private Button B_Play;
    [SerializeField]private Button B_Restart;
    [SerializeField]private Button B_Share;

    [SerializeField]private Image[] stars;

    private void Awake()
    {
        B_Back.onClick.SetListener(OMPApp.Instance.Quit);
        B_Play.onClick.SetListener(OMPApp.Instance.StartNextLevel);
        B_Restart.onClick.SetListener(OMPApp.Instance.Restart);
        B_Share.onClick.SetListener(OMPApp.Instance.Settings);
    }

    public void Init(MelvaTia.JuicyBlocks.Games.Game Game)
    {
        // The next-level button can only be clicked after a win.
        B_Play.interactable = Game.PlayerWon;

        title.text = string.Format("{0}\n{1}", 
            OMPApp.LevelDisplayNameColored(Game.Level),
            (Game.PlayerWon ? "Complete" : "Failed").SetColor(OMPApp.Config.GetUXColor(7)));

        tries.text = Game.Level.Plays.ToString();

        // Elapsed time is cut to whole seconds before formatting.
        time.text = Util.TimeStringMS((int)Game.TimeElapsed);

        SetStars(Game.StarsObtained);
    }

    private void SetStars(int count)
    {
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].color = (i < count) ? OMPApp.Config.starColorOn : OMPApp.Config.starColorOff;
        }

        // The sound key includes the star count; for example, 2 stars plays ingame_stars_2 after
        // 0.4 s.
        Sequencer.Sequence().Wait(0.4f).Append(() => Audio.Play("ingame_stars_" + count));
    }
}
