/*
 * Shows one child CanvasGroup at a time and raises OnCanvasGroupSwitched with the new index. Awake
 * collects the children that have a CanvasGroup. The one-argument switch sets every group's alpha
 * and interaction at once. The two-argument switch fades the old and new groups over a given time.
 * While a crossfade runs, every switch request is ignored; OnDisable finishes a running fade at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extensions.UnityEngine.UI;

public class CanvasGroupSwitcher : MonoBehaviour
{
    /// <summary>
    /// Holds only the children that have a CanvasGroup, in hierarchy order, and every switch index
    /// refers to a position in this list.
    /// </summary>
    private List<CanvasGroup> childrenCanvasGroups;
    private int activeIndex;

    private bool crossfading;
    private int crossfadeTargetIndex;

    /// <summary>
    /// Starts with an empty handler so it can be raised with no subscribers.
    /// </summary>
    public event Action<int> OnCanvasGroupSwitched = (a) => { };

    public int ActiveIndex
    {
        get { return activeIndex; }
    }

    private void Awake()
    {
        childrenCanvasGroups = new List<CanvasGroup>();
        for (int i = 0; i < transform.childCount; i++)
        {
            CanvasGroup canvasGroup = transform.GetChild(i).GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                childrenCanvasGroups.Add(canvasGroup);
                if (i == activeIndex)
                {
                    canvasGroup.alpha = 1f;
                    canvasGroup.EnableAllInteraction();
                }
                else
                {
                    canvasGroup.alpha = 0f;
                    canvasGroup.DisableAllInteraction();
                }
            }
        }

        SwitchToCanvasGroup(0);
    }

    private void OnDisable()
    {
        // Deactivation stops a running crossfade, so it is finished at once here; else the flag
        // would stay set and every later switch would be ignored.
        if (crossfading)
        {
            // Cleared first because SwitchToCanvasGroup ignores every call while the flag is set.
            crossfading = false;
            SwitchToCanvasGroup(crossfadeTargetIndex);
        }
    }

    public void SwitchToCanvasGroup(int targetIndex)
    {
        // A request for the group already shown does nothing and raises no event.
        if (crossfading == false && targetIndex != activeIndex)
        {
            for (int i = 0; i < childrenCanvasGroups.Count; i++)
            {
                childrenCanvasGroups[i].alpha = (targetIndex == i) ? 1f : 0f;
                childrenCanvasGroups[i].interactable = (targetIndex == i);
                childrenCanvasGroups[i].blocksRaycasts = (targetIndex == i);
            }
            activeIndex = targetIndex;
            OnCanvasGroupSwitched(targetIndex);
        }
    }

    public void SwitchToCanvasGroup(int targetIndex, float crossfadeTime)
    {
        if (crossfading == false && targetIndex != activeIndex)
        {
            // A time of zero or less falls back to the instant switch.
            if (crossfadeTime > 0)
            {
                // Stops every coroutine on this component before the new fade starts.
                StopAllCoroutines();
                StartCoroutine(CrossfadeCanvasGroup(targetIndex, crossfadeTime));
            }
            else
            {
                SwitchToCanvasGroup(targetIndex);
            }
        }
    }

    IEnumerator CrossfadeCanvasGroup(int targetIndex, float crossfadeTime)
    {
        crossfading = true;
        crossfadeTargetIndex = targetIndex;
        // Both groups stop taking input for the whole fade; the target's input returns only at the
        // end.
        childrenCanvasGroups[activeIndex].DisableAllInteraction();
        childrenCanvasGroups[targetIndex].DisableAllInteraction();
        float time = 0f;
        float inverseTotalTime = 1f / crossfadeTime;
        // time is fade progress from 0 to 1. Example: crossfadeTime 0.5 gives inverseTotalTime 2,
        // so at 60 frames a second the progress grows by about 0.033 a frame and the fade takes
        // about 30 frames.
        while (time < 1f)
        {
            childrenCanvasGroups[activeIndex].alpha = 1f - time;
            childrenCanvasGroups[targetIndex].alpha = time;
            time += Time.deltaTime * inverseTotalTime;
            yield return null;
        }
        // The last step can overshoot 1, so the final alphas are set exactly here.
        childrenCanvasGroups[activeIndex].alpha = 0f;
        childrenCanvasGroups[targetIndex].alpha = 1f;
        childrenCanvasGroups[targetIndex].EnableAllInteraction();
        // activeIndex changes only now, so during the fade it still names the outgoing group.
        activeIndex = targetIndex;
        OnCanvasGroupSwitched(targetIndex);
        crossfading = false;
    }
}
