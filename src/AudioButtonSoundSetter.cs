/*
 * Collects UI buttons in the editor and attaches AudioPlay components that play a named clip when
 * clicked. While not playing, OnDrawGizmos rebuilds the button lists from every canvas. SetAudio,
 * called separately, gives all buttons the general clip's name and back buttons the back clip's
 * name, and records each AudioPlay so RemoveAudio can destroy them later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SYLELIX;

public class AudioButtonSoundSetter : MonoBehaviour
{
    [SerializeField] AudioClip clip, clipBack;
    [SerializeField] List<Button> buttons = new List<Button>();
    [SerializeField] List<Button> backButtons = new List<Button>();
    [SerializeField] List<AudioPlay> audioPlayers = new List<AudioPlay>();

    private void OnDrawGizmos()
    {
        // Gizmos are drawn in the editor, and this guard limits the rebuild to edit mode, so the
        // lists are refreshed over and over while the scene is being edited.
        if (!Application.isPlaying)
        {
            buttons.Clear();
            backButtons.Clear();

            //get all buttons (active and inactive) on canvases

            //get all canvases

            Canvas[] canvases = FindObjectsOfType<Canvas>();
            foreach (Canvas canvas in canvases)
            {
                //get all containers
                foreach (Transform container in canvas.transform.GetChildren())
                {
                    //get all buttons
                    foreach (Button button in container.GetComponentsInChildren<Button>(true))
                    {
                        buttons.AddDistinct(button);

                        // The match ignores case. A back button also stays in buttons, and the
                        // back loop in SetAudio runs after the general one, so its key is the one
                        // written last.
                        if (button.name.ToLower().Contains("back"))
                            backButtons.AddDistinct(button);
                    }
                }
            }
        }
    }
    public void SetAudio()
    {
        audioPlayers.RemoveDestroyedObjects();

        // If a clip is unassigned, that group of buttons is left as it is.
        if (clip != null)
        {
            foreach (Button button in buttons)
            {
                AudioPlay audioPlay = button.gameObject.GetOrAddComponent<AudioPlay>();
                audioPlay.key = clip.name;
                audioPlay.theEvent = SYLELIX.EventType.OnClick;
                audioPlayers.AddDistinct(audioPlay);
            }
        }

        if (clipBack != null)
        {
            foreach (Button button in backButtons)
            {
                AudioPlay audioPlay = button.gameObject.GetOrAddComponent<AudioPlay>();
                audioPlay.key = clipBack.name;
                audioPlay.theEvent = SYLELIX.EventType.OnClick;
                audioPlayers.AddDistinct(audioPlay);
            }
        }

    }
    public void RemoveAudio()
    {
        audioPlayers.RemoveDestroyedObjects();
        foreach (AudioPlay audioPlay in audioPlayers)
            Destroy(audioPlay);
        audioPlayers.Clear();
    }
}
