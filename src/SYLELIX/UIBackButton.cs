/*
 * On click, runs a back transition on the most recently shown view in any layer.
 */
using SYLELIX;
using UnityEngine;

namespace SYLELIX
{
    public class UIBackButton : ClickHandler
    {
        protected override void onClick()
        {
            UI.BackAny();
        }
    }
}
