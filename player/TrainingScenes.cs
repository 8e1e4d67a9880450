// The host's part: the training scene, its stage prefabs and boxer, and the tutorial scene, built as the editor would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class TrainingScenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene("Training", BuildTraining);
            EngineHost.RegisterPrefab("Training/Boxer", BuildBoxer);
            EngineHost.RegisterPrefab("Stages/Training/Strength", BuildSitups);
            EngineHost.RegisterPrefab("Stages/Training/Endurance", () => new GameObject("EnduranceStage"));
            EngineHost.RegisterPrefab("Stages/Training/Agility", BuildRunning);
            EngineHost.RegisterScene("Tutorial", BuildTutorial);
            EngineHost.RegisterPrefab("Popups/GoTutorialPopUp", BuildGoTutorial);
        }

        /// <summary>The fight scene's objects with the TutorialManager (its instruction panel) under the CustomBattleGUI.</summary>
        static void BuildTutorial()
        {
            // The tutorial reuses the whole fight scene and hangs its manager under the object
            // BuildFight returns. Passing false keeps local placement rather than world placement.
            var gui = FightScenes.BuildFight();
            var tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            tutorial.transform.SetParent(gui.transform, false);
            var panel = new GameObject("centerPanel", typeof(RectTransform));
            panel.transform.SetParent(tutorial.transform, false);
            Wiring.Set(tutorial, "centerPanel", panel);
            Wiring.Set(tutorial, "instructionText", Wiring.Make<TMPro.TextMeshProUGUI>("instructionText", panel.transform));
        }

        /// <summary>The first-start prompt: its two buttons call the live popup (a prefab's listeners would call the asset).</summary>
        static GameObject BuildGoTutorial()
        {
            var popup = Wiring.Make<GoTutorialPopUp>();
            // The listener looks up the popup when the button is clicked instead of capturing
            // popup. The object built here is the registered template, not the copy on screen.
            Wiring.Button(popup.transform, "GoTutorialButton", () => Object.FindObjectOfType<GoTutorialPopUp>().OnGoToTutorialButtonClicked());
            Wiring.Button(popup.transform, "SkipTutorialButton", () => Object.FindObjectOfType<GoTutorialPopUp>().OnSkipTutorialButtonClicked());
            return popup.gameObject;
        }

        static void BuildTraining()
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animation/TrainingCameraController");
            // The boxer anchors sit on the z axis, at 3 for strength and 5 for running.
            new GameObject("BoxerStrenghtPosition").transform.position = new Vector3(0f, 0f, 3f);
            new GameObject("BoxerRunningPosition").transform.position = new Vector3(0f, 0f, 5f);

            var selector = new GameObject("TrainingModeSelector").AddComponent<TrainingModeSelector>();
            // Both fields get the asset at "Training/Boxer", the same path BuildBoxer is
            // registered under.
            selector.strenghtBoxer = selector.runningBoxer = Resources.Load<GameObject>("Training/Boxer");
            // Each canvas gets its own PauseButton wired to the selector and starts inactive.
            selector.strenghtCanvas = Canvas("StrengthCanvas", selector);
            selector.enduranceCanvas = Canvas("EnduranceCanvas", selector);
            selector.speedCanvas = Canvas("SpeedCanvas", selector);

            // The timing bar: RunIteration slides its handle; taps are rated by where the handle is.
            var bar = Wiring.Make<StrengthTrainingUI>("StrengthBar", selector.strenghtCanvas.transform);
            // MoveText lives under an inactive Templates holder so it never shows itself; it only
            // serves as the moveTextPrefab the bar copies.
            var moveText = Wiring.Make<StrengthTrainingUI_Text>("MoveText", Templates(bar.transform));
            moveText.gameObject.AddComponent<RectTransform>();
            Wiring.Set(bar, "moveTextPrefab", moveText);
            // The first letter is upper-cased, so "perfect" becomes the key
            // "StrengthTraining.Perfect".
            foreach (var band in new[] { "bad", "good", "perfect" })
                Wiring.Set(bar, band + "MoveLocalizationKey", "StrengthTraining." + char.ToUpper(band[0]) + band.Substring(1));
            // Bad is red, good is yellow (1, 0.9, 0) and perfect is green.
            Wiring.Set(bar, "badMoveColor", new Color(1f, 0f, 0f));
            Wiring.Set(bar, "goodMoveColor", new Color(1f, 0.9f, 0f));
            Wiring.Set(bar, "perfectMoveColor", new Color(0f, 1f, 0f));

            var endurance = Wiring.Make<EnduranceTrainingController>("EnduranceTraining", selector.enduranceCanvas.transform);
            // characterAnimator was filled by Make as a child Animator; only its controller is set
            // here.
            Wiring.Get<Animator>(endurance, "characterAnimator").runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animation/BoxerController");
            // start is declared before it is assigned so the click lambda can hide the very button
            // it belongs to. One click starts the training and removes the button.
            GameObject start = null;
            start = Wiring.Button(endurance.transform, "StartButton", () => { endurance.StartTraining(); start.SetActive(false); });
        }

        static GameObject Canvas(string name, TrainingModeSelector selector)
        {
            var canvas = new GameObject(name, typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            canvas.transform.SetParent(selector.transform, false);
            Wiring.Button(canvas.transform, "PauseButton", selector.PauseGame);
            // The canvas stays hidden until something activates it.
            canvas.SetActive(false);
            return canvas;
        }

        static GameObject BuildBoxer()
        {
            var boxer = new GameObject("Boxer");
            var animator = boxer.AddComponent<Animator>();
            animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animation/BoxerController");
            // Both speed parameters start at 1, the normal rate.
            animator.SetFloat("SitUpSpeed", 1f);
            animator.SetFloat("speedMultiplier", 1f);
            return boxer;
        }

        /// <summary>The sit-ups stage: a handler sweeps from the left limit to the right one each rep; the green area spans 0.75 to 0.92 of the way.</summary>
        static GameObject BuildSitups()
        {
            var manager = new GameObject("SitupsStage").AddComponent<SitupsSceneManager>();
            // Common must run first. Result parents its objects under the Templates child that
            // Common creates; without it, Find returns null and the results become root objects.
            Common(manager);
            Wiring.Set(manager, "goodResult", Result("goodResult", "Good!", manager));
            Wiring.Set(manager, "badResult", Result("badResult", "Miss", manager));
            var bar = new GameObject("SitupBar", typeof(RectTransform)).transform;
            bar.SetParent(manager.transform, false);
            // The sweep runs from -300 to 300, 600 units in all, and the handler starts on the
            // left limit. The green area at 200 lies (200 + 300) / 600 ≈ 0.83 of the way. Its 40
            // radius covers 160 to 240, about 0.77 to 0.9.
            Wiring.Set(manager, "leftLimit", Mark("leftLimit", bar, -300f));
            Wiring.Set(manager, "rightLimit", Mark("rightLimit", bar, 300f));
            var handler = Mark("handler", bar, -300f);
            // The colliders on the handler and the green area are what let HandleDetection notice
            // the handler entering the green area.
            handler.AddComponent<SphereCollider>().radius = 10f;
            Wiring.Set(manager, "handler", handler);
            var green = Mark("greenArea", bar, 200f);
            green.AddComponent<SphereCollider>().radius = 40f;
            green.AddComponent<HandleDetection>();
            Wiring.Set(manager, "greenArea", green);
            // Both keys have tangent 1, so the curve is the straight line value = time from 0 to
            // 1.
            Wiring.Set(manager, "animationCurve", new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)));
            var tapScreen = new GameObject("tapScreenAnimation");
            tapScreen.transform.SetParent(manager.transform, false);
            tapScreen.AddComponent<SitUpsInput>();
            // The tap prompt stays hidden until a rep asks for input.
            tapScreen.SetActive(false);
            Wiring.Set(manager, "tapScreenAnimation", tapScreen);
            // Fill runs after the explicit Sets, so it only fills fields still empty, such as
            // nextTrainLevel, which Faster needs.
            Wiring.Fill(manager);
            Faster(manager);
            return manager.gameObject;
        }

        /// <summary>The running stage: the tap area (a full-screen button) shows while a round runs.</summary>
        static GameObject BuildRunning()
        {
            var manager = new GameObject("RunningStage").AddComponent<RunningSceneManager>();
            Common(manager);
            var tapScreen = new GameObject("tapScreenAnimation");
            tapScreen.transform.SetParent(manager.transform, false);
            // The tap goes through the static RunningSceneManager.me, which is resolved at click
            // time rather than captured from this template.
            Wiring.Button(tapScreen.transform, "TapButton", () => RunningSceneManager.me.AddTap());
            tapScreen.SetActive(false);
            Wiring.Set(manager, "tapScreenAnimation", tapScreen);
            Wiring.Fill(manager);
            // The margins were filled as children by Fill and are then placed at ±300, the same
            // span as the sit-up limits.
            Wiring.Get<RectTransform>(manager, "leftMargin").anchoredPosition = new Vector2(-300f, 0f);
            Wiring.Get<RectTransform>(manager, "rightMargin").anchoredPosition = new Vector2(300f, 0f);
            Faster(manager);
            return manager.gameObject;
        }

        /// <summary>The summary panel and the sounds both drills hold.</summary>
        static void Common(MonoBehaviour manager)
        {
            var panel = Wiring.Make<EndTrainPanelBehaviour>("trainingSummary", manager.transform);
            // As with the popup buttons, the listener finds the live panel at click time rather
            // than calling this template.
            Wiring.Button(panel.transform, "ContinueButton", () => Object.FindObjectOfType<EndTrainPanelBehaviour>().OnContinueButtonClicked());
            panel.gameObject.SetActive(false);
            Wiring.Set(manager, "trainingSummary", panel.gameObject);
            var templates = Templates(manager.transform);
            // Five silent AudioSource holders go under Templates, and each is stored in the
            // manager field of the same name.
            foreach (var sound in new[] { "sound3", "sound2", "sound1", "winSound", "loseSound" })
            {
                var go = new GameObject(sound, typeof(AudioSource));
                go.transform.SetParent(templates, false);
                Wiring.Set(manager, sound, go);
            }
        }

        static void Faster(MonoBehaviour manager)
        {
            // Get throws if the manager has no nextTrainLevel field; the "Faster!" text starts
            // hidden.
            var next = Wiring.Get<TMPro.TextMeshProUGUI>(manager, "nextTrainLevel");
            next.text = "Faster!";
            next.gameObject.SetActive(false);
        }

        /// <summary>An inactive holder: what lies in it stands for a prefab asset the scripts instantiate.</summary>
        static Transform Templates(Transform parent)
        {
            var holder = new GameObject("Templates");
            holder.transform.SetParent(parent, false);
            // Anything parented here is inactive in the hierarchy, so templates never run or
            // render until they are copied.
            holder.SetActive(false);
            return holder.transform;
        }

        static GameObject Result(string name, string text, MonoBehaviour manager)
        {
            var result = new GameObject(name, typeof(RectTransform), typeof(AudioSource));
            result.AddComponent<TMPro.TextMeshProUGUI>().text = text;
            // Find only searches direct children, so Templates must be an immediate child of the
            // manager.
            result.transform.SetParent(manager.transform.Find("Templates"), false);
            return result;
        }

        static GameObject Mark(string name, Transform parent, float x)
        {
            var mark = new GameObject(name, typeof(RectTransform));
            mark.transform.SetParent(parent, false);
            ((RectTransform)mark.transform).anchoredPosition = new Vector2(x, 0f);
            return mark;
        }
    }
}
