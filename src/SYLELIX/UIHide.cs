/*
 * Two components that hide a configured view. The button hides it on click, using the default
 * showPreviousOnHide. The event handler waits delay seconds and then hides it without revealing a
 * previous view.
 */
using UnityEngine;
using SYLELIX;

namespace SYLELIX
{
    public class UIHideButton : ClickHandler
    {
        [SerializeField]
        GameObject view;

        protected override void onClick()
        {
            if(view != null)
            {
                UI.Hide(view);
            }
        }
    }

    public class UIHide : EventHandler
    {
        [SerializeField]
        GameObject view;

        public float delay = 0;
        protected override void Action()
        {
            if (view != null)
            {
                // The view is looked up when the sequence fires, after the delay, not when Action
                // runs.
                Sequencer.Sequence().Wait(delay).Append(
                () =>
                {
                    UI.Hide(view, false);
                });
            }
        }
    }
}
