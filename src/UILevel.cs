/*
 * Represents one level button in a level list. Setting Level sets the title and click handler and
 * passes the level to the UIContext on the same object. Calibrate sets the stars, interactability
 * and click sound from the level's star count and unlock state, and runs on Init and each time the
 * object is enabled. A click starts a new game with the level.
 */
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.UI;
using NorvaFen.Tools;

using App = MelvaTia.JuicyBlocks.App;

public class UILevel : MonoBehaviour
{
    [SerializeField]private Button B_Level;
    [SerializeField]private Text title;
    [SerializeField]private Image[] stars;

    [SerializeField]private AudioPlay audio;

    private Level m_level;

    public Level Level
    {
        get { return m_level; }
        set
        {
            // Assigning the same level again does nothing, which avoids repeating the setup.
            if (m_level != value)
            {
                Init(value.DisplayName, value);
                GetComponent<UIContext>().Level = value;
            }
        }
    }

    public void Init(string Name, Level level)
    {
        m_level = level;

        title.text = Name;
        B_Level.onClick.SetListener(LoadLevel);

        Calibrate();
    }

    private void OnEnable()
    {
        Calibrate();
    }

    public void Calibrate()
    {
        if (m_level != null)
        {
            SetStars(m_level.Stars);
            B_Level.interactable = m_level.IsUnlocked;

            // Locked levels keep a click sound of their own even though the button is not
            // interactable.
            audio.key = (m_level.IsUnlocked) ? "button_click_standard" : "button_click_level_locked";
        }
    }

    private void LoadLevel()
    {
        if (m_level == null)
        {
            Debug.LogError("Null Level!");
            return;
        }

        App.Instance.StartNewGame(m_level);
    }

    private void SetStars(int count)
    {
        for (int i = 0; i < stars.Length; i++)
        {
            // The first count stars use the on color; for example, 2 of 3 stars lights the first
            // two.
            stars[i].color = (i < count) ? OMPApp.Config.starColorOn : OMPApp.Config.starColorOff;
        }
    }
}
