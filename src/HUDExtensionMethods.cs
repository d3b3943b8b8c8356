using UnityEngine;

namespace HUDExtensionMethods
{
    public static class CanvasGroupExtensions
    {
        /// <summary>
        /// Shows or hides a canvas group: alpha, interactable and raycast blocking follow the state.
        /// </summary>
        public static void SetState(this CanvasGroup canvasGroup, bool state)
        {
            canvasGroup.alpha = state ? 1 : 0;
            canvasGroup.interactable = state;
            canvasGroup.blocksRaycasts = state;
        }
    }
}
