/*
 * Runs a 15-repetition sit-up timing drill. After a countdown, each StartSitup run sweeps a
 * handler across a bar along an animation curve. A tap, delivered through SitUpsInput, freezes the
 * handler and is scored by CheckHandlerCollider using the trigger flag that HandleDetection sets.
 * A repetition with no tap counts as a miss. After each repetition the success ratio sets the
 * level and points. Every fifth repetition the boxer speeds up, and after the fifteenth the
 * summary panel and the win or lose ending play.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SitupsSceneManager : MonoBehaviour
{
    /// <summary>
    /// Written by HandleDetection's trigger callbacks; read only at the moment a tap is scored.
    /// </summary>
    public bool isHandlerIn;
    /// <summary>
    /// True once the current repetition has been tapped; it stops the handler and blocks further
    /// taps.
    /// </summary>
    public bool stopHandler;
    public bool finishTraining;
    public int totalSitups;
    public int succesfullSitups;
    public int missedSitups;

    [SerializeField]
    private GameObject trainingSummary;

    [SerializeField]
    private GameObject winSound;

    [SerializeField]
    private GameObject loseSound;

    [SerializeField]
    private GameObject sound3;

    [SerializeField]
    private GameObject sound2;

    [SerializeField]
    private GameObject sound1;

    /// <summary>
    /// Static handle read by HandleDetection and SitUpsInput.
    /// </summary>
    public static SitupsSceneManager me;

    [SerializeField]
    private Animator characterAnimator;

    [SerializeField]
    private Animator cameraAnimator;

    [SerializeField]
    private TextMeshProUGUI totalSitupsValue;

    [SerializeField]
    private TextMeshProUGUI succesfullSitupsValue;

    [SerializeField]
    private TextMeshProUGUI missedSitupsValue;

    [SerializeField]
    private TextMeshProUGUI trainLevelValue;

    [SerializeField]
    private TextMeshProUGUI startCountDown;

    [SerializeField]
    private TextMeshProUGUI nextTrainLevel;

    [SerializeField]
    private TrainLevel trainlevel;

    [SerializeField]
    private GameObject tapScreenAnimation;

    [SerializeField]
    private GameObject resultPosition;

    [SerializeField]
    private GameObject goodResult;

    [SerializeField]
    private GameObject badResult;

    [SerializeField]
    private GameObject handler;

    [SerializeField]
    private GameObject leftLimit;

    [SerializeField]
    private GameObject rightLimit;

    [SerializeField]
    private GameObject greenArea;

    [SerializeField]
    private AnimationCurve animationCurve;

    private int points;
    /// <summary>
    /// Length of one sit-up animation at speed 1, used to time the handler sweep.
    /// </summary>
    private readonly float animDurationInSeconds = 2.5416f;

    private void Awake()
    {
        me = this;
        // Relies on an object named "Boxer2", the name TrainingModeSelector gives the boxer it
        // spawns.
        characterAnimator = GameObject.Find("Boxer2").GetComponent<Animator>();
        StartCoroutine(nameof(StartCountDown));
        OWDataStorage.Instance.Save();
    }

    private void Start()
    {
        // The camera animator is only needed when the drill finishes, at the end of StartSitup.
        cameraAnimator = GameObject.Find("Main Camera").GetComponent<Animator>();
    }

    private IEnumerator StartCountDown()
    {
        startCountDown.SetText("3");
        if (OWDataStorage.Instance.SavedData.isSoundOn)
        {
            GameObject soundTap = Instantiate(sound3);
            Destroy(soundTap, 1f);
        }
        yield return new WaitForSeconds(1);
        startCountDown.SetText("2");
        if (OWDataStorage.Instance.SavedData.isSoundOn)
        {
            GameObject soundTap = Instantiate(sound2);
            Destroy(soundTap, 1f);
        }
        yield return new WaitForSeconds(1);
        startCountDown.SetText("1");
        if (OWDataStorage.Instance.SavedData.isSoundOn)
        {
            GameObject soundTap = Instantiate(sound1);
            Destroy(soundTap, 1f);
        }
        yield return new WaitForSeconds(1);
        startCountDown.SetText("GO!");
        yield return new WaitForSeconds(0.5f);
        while (startCountDown.color.a > 0)
        {
            startCountDown.color = new Color(startCountDown.color.r, startCountDown.color.g, startCountDown.color.b, startCountDown.color.a - 0.05f);
            yield return new WaitForSeconds(0.025f);
        }
        // The first sit-up starts only after "GO!" has fully faded, about 1 s after it appears.
        StartCoroutine(nameof(StartSitup));
    }

    IEnumerator StartSitup()
    {
        float timer = 0f;
        float percentage = 0f;
        // Reopens tapping for this repetition.
        stopHandler = false;

        tapScreenAnimation.gameObject.SetActive(true);
        handler.GetComponent<RectTransform>().anchoredPosition = leftLimit.GetComponent<RectTransform>().anchoredPosition;

        characterAnimator.SetTrigger("NextSitUp");
        // At SitUpSpeed 1 the sweep lasts 2.5416 / 1 / 1.8 ≈ 1.41 s, about 71 steps of 0.02 s.
        // Raising the speed shortens it proportionally.
        while (timer < animDurationInSeconds / characterAnimator.GetFloat("SitUpSpeed") / 1.8f)
        {
            // Advances by a fixed 0.02 per step rather than by measured time.
            timer += 0.02f;

            // Curve input runs from 0 to 2 / 1.8 ≈ 1.11 by the end of the sweep. Mathf.Lerp clamps
            // the curve's output to the range between the two limits.
            percentage = timer / (animDurationInSeconds / characterAnimator.GetFloat("SitUpSpeed")) * 2;
            if (!stopHandler)
            {
                handler.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Lerp(leftLimit.GetComponent<RectTransform>().anchoredPosition.x
                                        , rightLimit.GetComponent<RectTransform>().anchoredPosition.x,
                                        animationCurve.Evaluate(percentage)), 0);
            }
            yield return new WaitForSeconds(0.02f);
        }
        // Counted whether or not the repetition was tapped.
        totalSitups++;
        totalSitupsValue.text = totalSitups.ToString();
        // No tap during the sweep means the repetition is scored as a miss here.
        if (!stopHandler)
        {
            missedSitups++;
            GameObject result = Instantiate(badResult);
            result.GetComponent<AudioSource>().mute = !OWDataStorage.Instance.SavedData.isSoundOn;
            result.transform.SetParent(resultPosition.transform);
            result.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            result.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
            Destroy(result, 1f);
            missedSitupsValue.text = missedSitups.ToString();
        }
        tapScreenAnimation.gameObject.SetActive(false);
        // totalSitups is at least 1 here, so the ratio in CheckTrainLevel never divides by zero.
        CheckTrainLevel();
        yield return new WaitForSeconds(0.5f);
        // After repetitions 5 and 10 the boxer speeds up by 0.5 and a banner fades out; the final
        // repetition skips this.
        if (totalSitups % 5 == 0 && totalSitups != 15)
        {
            characterAnimator.SetFloat("SitUpSpeed", characterAnimator.GetFloat("SitUpSpeed") + 0.5f);

            nextTrainLevel.color = new Color(nextTrainLevel.color.r, nextTrainLevel.color.g, nextTrainLevel.color.b, 1f);
            nextTrainLevel.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            while (nextTrainLevel.color.a > 0)
            {
                nextTrainLevel.color = new Color(nextTrainLevel.color.r, nextTrainLevel.color.g, nextTrainLevel.color.b, nextTrainLevel.color.a - 0.05f);
                yield return new WaitForSeconds(0.025f);
            }
        }
        if (totalSitups == 15)
        {
            finishTraining = true;
            trainingSummary.SetActive(true);
            // Passes the success count in both of the first two slots, along with the points from
            // the last CheckTrainLevel.
            trainingSummary.GetComponent<EndTrainPanelBehaviour>().SetPanel(succesfullSitups, succesfullSitups, points);
        }
        if (finishTraining == false) StartCoroutine(nameof(StartSitup));
        else
        {
            characterAnimator.SetTrigger("GetUp");
            cameraAnimator.SetTrigger("finishTraining");
            // Any level above Low plays the win ending; Low plays only the lose sound.
            if (trainlevel != TrainLevel.Low)
            {
                characterAnimator.SetBool("Win", true);
                if (OWDataStorage.Instance.SavedData.isSoundOn)
                {
                    GameObject sound = Instantiate(winSound);
                    Destroy(sound, 3f);
                }
            }
            else
            {
                if (OWDataStorage.Instance.SavedData.isSoundOn)
                {
                    GameObject sound = Instantiate(loseSound);
                    Destroy(sound, 3f);
                }
            }
        }
    }

    private void CheckTrainLevel()
    {
        // Example: 10 of 15 gives 0.6666667f, which equals the High threshold, so it rates High; 5
        // of 15 equals the Low threshold, so it rates Low.
        float percent = ((float)succesfullSitups / totalSitups);

        if (percent <= 0.33333334f)
        {
            trainlevel = TrainLevel.Low;
            points = 0;
        }
        if (percent > 0.33333334f && percent < 0.66666670f)
        {
            trainlevel = TrainLevel.Medium;
            points = 50;
        }
        if (percent >= 0.66666670f)
        {
            trainlevel = TrainLevel.High;
            points = 100;
        }
        trainLevelValue.text = trainlevel.ToString();
    }

    public void CheckHandlerCollider()
    {
        if (isHandlerIn)
        {
            succesfullSitups++;
            // The result prefab's sound follows the sound setting, and the prefab is removed after
            // 1 s.
            GameObject result = Instantiate(goodResult);
            result.GetComponent<AudioSource>().mute = !OWDataStorage.Instance.SavedData.isSoundOn;
            result.transform.SetParent(resultPosition.transform);
            // Scale is reset after reparenting into the UI so the parent's scale does not distort
            // the prefab.
            result.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            result.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
            Destroy(result, 1f);
            succesfullSitupsValue.text = succesfullSitups.ToString();
        }
        else
        {
            missedSitups++;
            GameObject result = Instantiate(badResult);
            result.GetComponent<AudioSource>().mute = !OWDataStorage.Instance.SavedData.isSoundOn;
            result.transform.SetParent(resultPosition.transform);
            result.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            result.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
            Destroy(result, 1f);
            missedSitupsValue.text = missedSitups.ToString();
        }
    }
}
