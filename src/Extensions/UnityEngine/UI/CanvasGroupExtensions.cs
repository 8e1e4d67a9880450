/*
 * Switch a CanvasGroup's input on or off by setting interactable and blocksRaycasts together.
 */
namespace Extensions.UnityEngine.UI
{
    using global::UnityEngine;

    public static class CanvasGroupExtensions
    {
        public static void EnableAllInteraction(this CanvasGroup canvasGroup)
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        public static void DisableAllInteraction(this CanvasGroup canvasGroup)
        {
            // With blocksRaycasts off, pointer events pass through the group to whatever lies
            // behind it.
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }
}
