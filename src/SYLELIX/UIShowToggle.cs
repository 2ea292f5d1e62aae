/*
 * Each time its event fires, it alternately shows the assigned view on the chosen layer and hides
 * it, starting with show; the flag tracks only its own calls.
 */
using UnityEngine;

namespace SYLELIX
{
    public class UIShowToggle : EventHandler
    {
        [SerializeField]
        UILayers layer;
        [SerializeField]
        GameObject view;

        bool m_didShow;
        protected override void Action()
        {
            if (view != null)
            {
                if (!m_didShow)
                {
                    UI.Show(view, layer.ToString());
                }
                else
                {
                    UI.Hide(view);
                }
                m_didShow = !m_didShow;
            }
        }
    }
}
