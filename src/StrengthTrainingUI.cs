/*
 * RunIteration starts a coroutine that moves the handle's anchor x from 0 toward 1 over the given
 * time while accepting touches. Update turns the began phase of the first touch into ProcessInput.
 * ProcessInput rates at most two taps per iteration by handle position, spawns a fading text at
 * that spot, raises OnInput, then blocks taps for half a second. When the handle finishes its run,
 * input stops and OnIterationEnd is raised. The rating bands are symmetric around the centre of
 * the line.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using Extensions.System;
using Extensions.UnityEngine;

///<summary>
///Manage user input in select strength training mode. 
///A handle slides along a line during each iteration; up to two taps per iteration are rated bad, good or perfect by the handle position.
///</summary>
public class StrengthTrainingUI : MonoBehaviour
{
    //============================================================================================================//
    
    public event System.Action<StengthTraining_Result> OnInput = (StengthTraining_Result a) => { };
    public event System.Action OnIterationEnd = () => { };

    //============================================================================================================//

    [SerializeField]
    private Transform lineTransform = null;
    [SerializeField]
    private RectTransform handleTransform = null;
    [SerializeField]
    private StrengthTrainingUI_Text moveTextPrefab = null;

    [SerializeField]
    private Color badMoveColor = default(Color);
    [SerializeField]
    private Color goodMoveColor = default(Color);
    [SerializeField]
    private Color perfectMoveColor = default(Color);

    [SerializeField]
    private string badMoveLocalizationKey = null;
    [SerializeField]
    private string goodMoveLocalizationKey = null;
    [SerializeField]
    private string perfectMoveLocalizationKey = null;

    /// <summary>
    /// Reset to 0 at the start of each iteration and capped at two rated taps.
    /// </summary>
    private int processedInputCount = 0;
    private bool receivingInput = false;
    /// <summary>
    /// Separate from receivingInput: it blocks taps for 0.5 s after each rated tap, even while the
    /// iteration is still running.
    /// </summary>
    private bool ignoringInput = false;
     
    //============================================================================================================//

    public float HandlePosition
    {
        get
        {
            return handleTransform.anchorMin.x;
        }
        private set
        {
            handleTransform.SetAnchorX(value);
        }
    }

    //============================================================================================================//

    /// <summary>
    /// Moves sliding handle from 0 to 1 on two-dimensional scale in specific time, defined in parameter.
    /// </summary>
    /// <param name="iterationTime">The total time during which user input should be accepted and calculated.</param>
    public void RunIteration(float iterationTime)
    {
        // Each call starts a new StartIteration coroutine, which resets the tap count and restarts
        // the handle at 0.
        StartCoroutine(StartIteration(iterationTime));
    }

    //============================================================================================================//
    
    private void Update()
    {
        if (receivingInput)
        {
            bool didTapHappen = false;

            if (Input.touchCount > 0)
            {
                // Only touch 0 and only its Began phase count, so a held finger registers once;
                // mouse clicks are not read here.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    didTapHappen = true;
                }
            }

            if (didTapHappen)
            {
                ProcessInput();
            }
        }
    }

    private void ProcessInput()
    {
        if (ignoringInput)
            return;

        // A third tap in the same iteration is ignored without any text or event.
        if (processedInputCount < 2)
        {
            processedInputCount++;
            var moveText = Instantiate(moveTextPrefab);
            moveText.transform.SetParent(lineTransform, false);

            float handleAnchorX = HandlePosition;

            moveText.GetComponent<RectTransform>().SetAnchorX(handleAnchorX);

            // Perfect bands are checked first because they lie inside the good ones. Perfect is
            // 0.2–0.3 or 0.7–0.8, good is 0.1–0.4 or 0.6–0.9, and everything else is bad,
            // including the centre and the ends. For example, 0.75 is perfect, 0.35 good and 0.5
            // bad.
            if (handleAnchorX.InRange(0.2f, 0.3f) || handleAnchorX.InRange(0.7f, 0.8f))
            {
                moveText.Color = perfectMoveColor;
                moveText.Text = Localization.GetString(perfectMoveLocalizationKey);
                OnInput(StengthTraining_Result.Perfect);
            }
            else if (handleAnchorX.InRange(0.1f, 0.4f) || handleAnchorX.InRange(0.6f, 0.9f))
            {
                moveText.Color = goodMoveColor;
                moveText.Text = Localization.GetString(goodMoveLocalizationKey);
                OnInput(StengthTraining_Result.Good);
            }
            else
            {
                moveText.Color = badMoveColor;
                moveText.Text = Localization.GetString(badMoveLocalizationKey);
                OnInput(StengthTraining_Result.Bad);
            }

            // A tap during this lockout is dropped before the count, so it does not use up one of
            // the two ratings.
            StartCoroutine(IgnoreInputForSeconds(0.5f));
        }
    }
    
    private IEnumerator StartIteration(float totalTime)
    {
        processedInputCount = 0;
        receivingInput = true;
        float time = 0.0f;
        // A totalTime of 0 makes this infinite, so time passes 1 after one frame and the loop
        // ends.
        float inverseTotalTime = 1.0f / totalTime;

        while (time < 1.0f)
        {
            // The handle is set before time advances, so it never shows exactly 1. For example, 2
            // s at 60 fps moves it about 0.0083 per frame.
            HandlePosition = time;
            time += Time.deltaTime * inverseTotalTime;
            yield return null;
        }

        receivingInput = false;
        OnIterationEnd();
    }

    private IEnumerator IgnoreInputForSeconds(float seconds)
    {
        ignoringInput = true;
        yield return new WaitForSeconds(seconds);
        ignoringInput = false;
    }
}
