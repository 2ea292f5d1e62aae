/*
 * Wires up the pause menu's two buttons: Resume resumes the app, and Quit resumes it first and
 * then asks it to quit.
 */
using UnityEngine;
using UnityEngine.UI;

using SYLELIX;

public class UIPause : MonoBehaviour
{
    [SerializeField]private Button B_Resume;
    [SerializeField]private Button B_Quit;

    private void Awake()
    {
        B_Resume.onClick.SetListener(OMPApp.Instance.Resume);
        B_Quit.onClick.SetListener(Quit);
    }

    private void Quit()
    {
        OMPApp.Instance.Resume();
        OMPApp.Instance.Quit();
    }
}
