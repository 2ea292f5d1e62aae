/*
 * When its event fires, it waits delay seconds through a Sequencer sequence, then shows the
 * assigned view on the layer named by the UILayers value; without a view it does nothing.
 */
using UnityEngine;

namespace SYLELIX
{
    public class UIShow : EventHandler
    {
        [SerializeField]
        UILayers layer;
        [SerializeField]
        GameObject view;

        public float delay;

        protected override void Action()
        {
            if (view != null)
            {                
                Sequencer.Sequence()
                .Wait(delay)
                .Append(() =>
                {
                    UI.Show(view, layer.ToString());
                }, 0);
            }
        }
    }
}
