// The host's part: the fight scene, the boxer, stage and hit prefabs, and the character, skin and stage pickers,
// built as the editor would hold them.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the fight scene and the boxer, stage, effect and picker prefabs, and registers them
    /// with the host by name.
    /// </summary>
    public static class FightScenes
    {
        /// <summary>
        /// The two boxers start 3 units apart along z, on either side of the origin. Both values
        /// are passed to CharacterInstantiator below.
        /// </summary>
        public static readonly Vector3 PlayerStart = new Vector3(0f, 0f, -1.5f), EnemyStart = new Vector3(0f, 0f, 1.5f);

        public static void Register()
        {
            EngineHost.RegisterScene("FightScene", () => BuildFight());
            EngineHost.RegisterPrefab("Boxers/Character", BuildCharacter);
            EngineHost.RegisterPrefab("Boxers/BoxerModel", BuildBoxerModel);
            // Registers Stage_0 to Stage_5. name is copied inside the loop because the for
            // variable i is shared by every pass, and each lambda must keep its own stage name.
            for (int i = 0; i < 6; i++)
            {
                string name = "Stage_" + i;
                EngineHost.RegisterPrefab("Stages/" + name, () => BuildStage(name));
            }
            // The effect prefabs are bare objects carrying only the component they are built
            // around.
            EngineHost.RegisterPrefab("Effects/HitEffect", () => new GameObject("HitEffect").AddComponent<ParticleSystemRenderer>().gameObject);
            EngineHost.RegisterPrefab("Effects/HitSound", () => new GameObject("HitSound").AddComponent<AudioSource>().gameObject);
            EngineHost.RegisterPrefab("Screens/ArcadeModeCharacterPickScreen", BuildCharacterPick);
            EngineHost.RegisterPrefab("Screens/StagePickScreen", BuildStagePick);
            EngineHost.RegisterPrefab("Popups/SkinElementPickPopup", BuildSkinElementPick);
        }

        /// <summary>The FightScene: FightManager wakes first and switches on the instantiator, inputs and battle GUI.</summary>
        public static CustomBattleGUI BuildFight()
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            var cameraController = camera.AddComponent<CameraController>();
            cameraController.Smoothness = 5f;
            // CameraOffset and TargetOffset are paired by index, so both arrays hold three views
            // in the same order.
            cameraController.CameraOffset = new[] { new Vector3(0.6f, 1.7f, -1.6f), new Vector3(-0.8f, 1.4f, -1.2f), new Vector3(0f, 2.6f, -2.4f) };
            cameraController.TargetOffset = new[] { new Vector3(0f, 1.2f, 0f), new Vector3(0f, 1.2f, 0f), new Vector3(0f, 1f, 0f) };
            // Reuses a CameraKOController already on the camera, or adds one. It is configured and
            // then disabled.
            var cameraKO = camera.GetComponent<CameraKOController>() ?? camera.AddComponent<CameraKOController>();
            Wiring.Set(cameraKO, "position", new Vector3(0.5f, 1.2f, 2f));
            Wiring.Set(cameraKO, "rotationEuler", new Vector3(15f, 200f, 0f));
            cameraKO.enabled = false;

            // FightManager is the only one of these objects created active. The others come from
            // Inactive, so their components do not start on their own.
            var fightManager = new GameObject("FightManager").AddComponent<FightManager>();
            var instantiator = Inactive<CharacterInstantiator>("CharacterInstantiator");
            var playerInputs = Inactive<PlayerInputs>("PlayerInputs");
            var zenbetorInput = Wiring.Child<ZenbetorInput>(playerInputs.transform, "ZenbetorInput");
            Wiring.Set(playerInputs, "zenbetorInput", zenbetorInput);
            var cpuInputs = Inactive<CPUInputs>("CpuInputs");
            // CPU behaviour tuning: 0.3 s between state changes and between actions, and every
            // weight at the middle value 0.5.
            cpuInputs.timeBetweenStateChange = 0.3f;
            cpuInputs.timeBetweenActions = 0.3f;
            cpuInputs.aggresivityLevel = 0.5f;
            cpuInputs.blockWeight = 0.5f;
            cpuInputs.competitiveness = 0.5f;
            cpuInputs.stubbornness = 0.5f;

            var gui = Inactive<CustomBattleGUI>("CustomBattleGUI");
            gui.joystick = Wiring.Child<JoystickController>(gui.transform, "Joystick");
            var koGroup = Wiring.Child<KoGroup>(gui.transform, "KoGroup");
            // The Animator is added before Wiring.Fill runs on the KO group.
            koGroup.gameObject.AddComponent<Animator>();
            Wiring.Fill(koGroup);
            var playerKO = Wiring.Child<PlayerKO>(gui.transform, "PlayerKO");
            Wiring.Set(playerKO, "customBattleGUI", gui);
            // Clicks on PlayerKO call AddTap. The object then starts hidden, like FoeKO and the
            // fade.
            Wiring.Click(playerKO.gameObject, playerKO.AddTap);
            playerKO.gameObject.SetActive(false);
            var foeKO = Wiring.Child<FoeKO>(gui.transform, "FoeKO");
            Wiring.Set(foeKO, "customBattleGUI", gui);
            foeKO.gameObject.SetActive(false);
            var fade = Wiring.Child<Image>(gui.transform, "FadeTransition");
            // The fade starts as fully transparent black.
            fade.color = new Color(0f, 0f, 0f, 0f);
            fade.gameObject.AddComponent<FadeTransition>();
            fade.gameObject.SetActive(false);
            var battleStats = Wiring.Child<BattleStats>(gui.transform, "BattleStats");
            battleStats.gameObject.AddComponent<Animator>();
            Wiring.Fill(battleStats);
            // The win and lose objects get their text labels and are hidden.
            foreach (var field in new[] { "win", "lose" })
            {
                var result = Wiring.Get<GameObject>(battleStats, field);
                result.AddComponent<TextMeshProUGUI>().text = field == "win" ? "YOU WIN" : "YOU LOSE";
                result.SetActive(false);
            }
            // The battle-stats buttons are wired before the panel is hidden.
            Wiring.Click(Wiring.Get<GameObject>(battleStats, "videoButton"), battleStats.OnWatchVideoButtonClicked);
            Wiring.Click(battleStats.nextButton, battleStats.OnNextFightButtonClicked);
            Wiring.Click(Wiring.Child<Transform>(battleStats.transform, "FightMenuButton").gameObject, battleStats.OnFightMenuButtonClicked);
            Wiring.Click(Wiring.Child<Transform>(battleStats.transform, "MainMenuButton").gameObject, battleStats.OnGoToMainMenuButtonClicked);
            battleStats.gameObject.SetActive(false);
            // These references are set on the GUI before Wiring.Fill runs on it.
            Wiring.Set(gui, "koGroup", koGroup);
            Wiring.Set(gui, "playerBehaviourKO", playerKO.gameObject);
            Wiring.Set(gui, "foeBehaviourKO", foeKO.gameObject);
            Wiring.Set(gui, "fadeTransition", fade.gameObject);
            Wiring.Set(gui, "battleStats", battleStats);
            Wiring.Set(gui, "cameraController", cameraController);
            Wiring.Set(gui, "fightManager", fightManager);
            Wiring.Fill(gui);
            // Each combo and block label read from the GUI gets an Animation component.
            foreach (var field in new[] { "player1ComboAttack", "player1Block", "player2ComboAttack", "player2Block" })
                Wiring.Get<TextMeshProUGUI>(gui, field).gameObject.AddComponent<Animation>();
            Wiring.Click(Wiring.Get<Button>(gui, "cameraViewButton").gameObject, gui.OnCameraButtonClicked);
            Wiring.Click(Wiring.Child<Transform>(gui.transform, "PauseButton").gameObject, gui.OnPauseButtonClicked);

            // The instantiator receives the start positions, the GUI and both input sources.
            // FightManager then receives the same inputs, the GUI and the instantiator.
            Wiring.Set(instantiator, "playerStartPosition", PlayerStart);
            Wiring.Set(instantiator, "enemyStartPosition", EnemyStart);
            Wiring.Set(instantiator, "customBattleGUI", gui.gameObject);
            Wiring.Set(instantiator, "playerInputs", playerInputs);
            Wiring.Set(instantiator, "cpuInputs", cpuInputs);
            Wiring.Set(fightManager, "playerInputs", playerInputs);
            Wiring.Set(fightManager, "cpuInputs", cpuInputs);
            Wiring.Set(fightManager, "customBattleGUI", gui);
            Wiring.Set(fightManager, "characterInstantiator", instantiator);
            Wiring.Fill(fightManager);
            return gui;
        }

        /// <summary>The boxer: behaviours on the root, the model (with head and hands) is added as a child by CharacterInstantiator.</summary>
        static GameObject BuildCharacter()
        {
            // Rigidbody and MovementBehaviour are read without being added here, so this code
            // relies on adding Character having put them on the object. If it had not, these lines
            // would throw.
            var character = new GameObject("Character").AddComponent<Character>();
            character.GetComponent<Rigidbody>().drag = 10f;
            var movement = character.GetComponent<MovementBehaviour>();
            Wiring.Set(movement, "moveSpeed", 0.3f);
            Wiring.Set(movement, "dodgeSpeed", 0.5f);
            foreach (var type in new[] { typeof(AttackBehaviour), typeof(HealthBehaviour), typeof(StaminaBehaviour), typeof(BlockBehaviour), typeof(DodgeBehaviour) })
                character.gameObject.AddComponent(type);
            // The block behaviour gets an absorbDamagePercentage of 75.
            Wiring.Set(character.GetComponent<BlockBehaviour>(), "absorbDamagePercentage", 75f);
            // Two hitboxes, one per attack side, each of radius 0.15 and offset 0.45 along local
            // z.
            Wiring.Set(character, "hitboxesList", new[] { ComboSystem.AttackSide.Left, ComboSystem.AttackSide.Right }
                .Select(side => new Hitbox { attackSide = side, radius = 0.15f, offSet = new Vector3(0f, 0f, 0.45f) }));
            return character.gameObject;
        }

        static GameObject BuildBoxerModel()
        {
            var model = new GameObject("BoxerModel");
            // If no controller asset is found, Resources.Load returns null and the Animator has no
            // controller.
            model.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animation/BoxerController");
            model.AddComponent<CharacterAnimator>();
            var skin = model.AddComponent<SkinManager>();
            // Only the head gets a collider, a sphere of radius 0.3. The hands sit 0.2 to either
            // side and 0.3 forward, at head height.
            Part(model.transform, BodyPart.Head, new Vector3(0f, 1.5f, 0f)).AddComponent<SphereCollider>().radius = 0.3f;
            Part(model.transform, BodyPart.HandLeft, new Vector3(-0.2f, 1.5f, 0.3f));
            Part(model.transform, BodyPart.HandRight, new Vector3(0.2f, 1.5f, 0.3f));
            foreach (var part in new[] { "skin", "gloves", "pants" })
            {
                Wiring.Set(skin, part + "Renderer", Wiring.Child<MeshRenderer>(model.transform, part));
                // Field names are built from the part name, e.g. glovesRenderer and
                // glovesMaterials. Skin loads 4 materials with format "0" (Skin_0 to Skin_3),
                // gloves 12 with "00" (Gloves_00 to Gloves_11), and pants 16 (Pants_00 to
                // Pants_15).
                Wiring.Set(skin, part + "Materials", Materials(char.ToUpper(part[0]) + part.Substring(1), part == "skin" ? 4 : part == "gloves" ? 12 : 16, part == "skin" ? "0" : "00"));
            }
            // One hair object per HairType name, in enum order, each a child named "Hair" plus
            // that name.
            Wiring.Set(skin, "hairObjects", Enum.GetNames(typeof(HairType)).Select(hair => Wiring.Child<MeshRenderer>(model.transform, "Hair" + hair).gameObject));
            // Six hair materials, Hair_00 to Hair_05.
            Wiring.Set(skin, "hairMaterials", Materials("Hair", 6, "00"));
            return model;
        }

        static GameObject Part(Transform model, BodyPart bodyPart, Vector3 position)
        {
            // The detector's child object is named after its body part, and its bodyPart field is
            // set to that same part.
            var detector = Wiring.Child<AttackHitDetector>(model, bodyPart.ToString());
            detector.transform.localPosition = position;
            Wiring.Set(detector, "bodyPart", bodyPart);
            return detector.gameObject;
        }

        static Material[] Materials(string kind, int count, string format)
        {
            // For example, Materials("Gloves", 12, "00") at i = 3 loads
            // "Materials/Gloves/Gloves_03". A missing asset leaves null in its slot.
            return Enumerable.Range(0, count).Select(i => Resources.Load<Material>("Materials/" + kind + "/" + kind + "_" + i.ToString(format))).ToArray();
        }

        static GameObject BuildStage(string name)
        {
            var stage = new GameObject(name);
            // Each stage is a Ring renderer plus a Light placed 6 units above the stage's origin.
            Wiring.Child<MeshRenderer>(stage.transform, "Ring");
            Wiring.Child<Light>(stage.transform, "Light").transform.localPosition = new Vector3(0f, 6f, 0f);
            return stage;
        }

        static GameObject BuildCharacterPick()
        {
            var screen = Wiring.Make<ArcadeModeCharacterPickScreen>();
            // Passing true includes inactive buttons, so every SkinElementButton gets its click
            // wired.
            foreach (var button in screen.GetComponentsInChildren<SkinElementButton>(true))
                Wiring.Click(button.gameObject, button.OnClicked);
            return Scenes.Titled(screen, "Screen.ArcadeModeCharacterPickScreen");
        }

        static GameObject BuildStagePick()
        {
            // The display template is made clickable before it is stored as the screen's prefab.
            var display = Wiring.Make<StageDisplay>("StageDisplay");
            Wiring.Click(display.gameObject, display.OnClicked);
            var screen = Wiring.Make<StagePickScreen>();
            Wiring.Set(screen, "stageDisplayPrefab", display);
            return Scenes.Titled(screen, "Screen.StagePickScreen");
        }

        static GameObject BuildSkinElementPick()
        {
            var button = Wiring.Make<SkinElementButton>("SkinElementButton");
            Wiring.Click(button.gameObject, button.OnClicked);
            var popup = Wiring.Make<SkinElementPickPopup>();
            // The popup gets the skin definition and a clickable button template to copy.
            Wiring.Set(popup, "skinDefinition", Resources.Load<SkinDefinition>("Data/Skins/SkinDefinition"));
            Wiring.Set(popup, "skinElementButtonPrefab", button);
            return popup.gameObject;
        }

        /// <summary>
        /// The object is deactivated before the component is added, so the component stays dormant
        /// until something activates the object.
        /// </summary>
        static T Inactive<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }
    }
}
