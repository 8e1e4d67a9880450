// The host's part: the scenes and Resources prefabs, built as the editor would hold them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Registers every scene and the Resources prefabs the game loads, built in code.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// All builders are registered before Program loads the first scene.
        /// </summary>
        public static void Register()
        {
            RegisterManagers();
            EngineHost.RegisterScene("MainMenu", BuildMainMenu);
            FightScenes.Register();
            TrainingScenes.Register();
            AccountScenes.Register();
            ContentScenes.Register();
            StoryScenes.Register();
        }

        /// <summary>
        /// Each screen, decoration and popup type gets a prefab under its folder and type name,
        /// e.g. "Screens/MainScreen".
        /// </summary>
        static void RegisterManagers()
        {
            foreach (var type in Screens)
                EngineHost.RegisterPrefab("Screens/" + type.Name, () => Titled(Wiring.Make(type), "Screen." + type.Name));
            foreach (var type in Wiring.TypesOf<BaseDecoration>())
                EngineHost.RegisterPrefab("Decorations/" + type.Name, () => Wiring.Make(type).gameObject);
            foreach (var type in Wiring.TypesOf<Popup>())
                EngineHost.RegisterPrefab("Popups/" + type.Name, () => Wiring.Make(type).gameObject);

            // The manager gets a Canvas with its own interface camera. The screen and decoration
            // holders are moved under that canvas.
            EngineHost.RegisterPrefab("Managers/ScreenManager", () =>
            {
                var manager = Wiring.Make<ScreenManager>("ScreenManager");
                var canvas = new GameObject("Canvas").AddComponent<Canvas>();
                canvas.transform.SetParent(manager.transform, false);
                canvas.worldCamera = new GameObject("InterfaceCamera").AddComponent<Camera>();
                canvas.worldCamera.transform.SetParent(manager.transform, false);
                Wiring.Get<Transform>(manager, "screenHolder").SetParent(canvas.transform, false);
                Wiring.Get<Transform>(manager, "decorationHolder").SetParent(canvas.transform, false);
                // Loads each screen through the prefabs registered above, keeping the order of
                // Screens.
                Wiring.Set(manager, "screens", Screens.Select(t => (BaseScreen)Resources.Load("Screens/" + t.Name, t)));
                Wiring.Set(manager, "decorations", Wiring.TypesOf<BaseDecoration>().Select(t => (BaseDecoration)Resources.Load("Decorations/" + t.Name, t)));
                return manager.gameObject;
            });
            EngineHost.RegisterPrefab("Popups/RateMePopup", () =>
            {
                var popup = Wiring.Make<RateMePopup>();
                // Five star images, Star0 to Star4, are created under the popup's starHolder.
                for (int i = 0; i < 5; i++) Wiring.Make<Image>("Star" + i, Wiring.Get<Transform>(popup, "starHolder"));
                Wiring.Set(popup, "enabledStarGraphic", Resources.Load<Sprite>("Sprites/UI/StarOn"));
                Wiring.Set(popup, "disabledStarGraphic", Resources.Load<Sprite>("Sprites/UI/StarOff"));
                return popup.gameObject;
            });
            EngineHost.RegisterPrefab("Managers/PopupManager", () =>
            {
                var manager = Wiring.Make<PopupManager>("PopupManager");
                // Loads every Popup type's registered prefab into the manager's list.
                Wiring.Set(manager, "popups", Wiring.TypesOf<Popup>().Select(t => (Popup)Resources.Load("Popups/" + t.Name, t)));
                return manager.gameObject;
            });
            EngineHost.RegisterPrefab("Managers/GameManager", BuildGameManager);
        }

        /// <summary>The screens in the order of ScreenManager's list, which the main screen's buttons name by index.</summary>
        public static readonly Type[] Screens =
        {
            typeof(MainScreen), typeof(VersusModeScreen), typeof(ArcadeModeCharacterPickScreen), typeof(StagePickScreen),
            typeof(StorySelectionScreen), typeof(StoryProgressScreen), typeof(SurvivalProgressScreen), typeof(ShopScreen),
            typeof(SettingsScreen), typeof(GymScreen)
        };

        /// <summary>A title label that follows the language.</summary>
        internal static GameObject Titled(Component screen, string key)
        {
            // Adds a child object named "title" whose LocalizedText key is, for example,
            // "Screen.MainScreen". The screen's own object is returned, not the title.
            var title = Wiring.Make<TMPro.TextMeshProUGUI>("title", screen.transform);
            Wiring.Set(title.gameObject.AddComponent<LocalizedText>(), "originalKey", key);
            return screen.gameObject;
        }

        static GameObject BuildGameManager()
        {
            // Each sub-manager is made on its own child object named after its type.
            var manager = Wiring.Make<GameManager>("GameManager");
            manager.engChampionshipNames = Championships("en");
            manager.espChampionshipNames = Championships("es");
            foreach (var type in new[] { typeof(BoxerManager), typeof(StageManager), typeof(TrainingStageManager), typeof(DynamicAssetManager),
                typeof(StoryModeManager), typeof(TimeManager), typeof(RealtimeResourceManager) })
                Wiring.Make(type, type.Name, manager.transform);
            Wiring.Set(manager, "audioMixer", new UnityEngine.Audio.AudioMixer());
            manager.hitEffect = Resources.Load<GameObject>("Effects/HitEffect");
            manager.hitSound = Resources.Load<GameObject>("Effects/HitSound");
            // Loads eleven number clips, Number_0 to Number_10, and twelve glove and twelve pants
            // icons numbered 00 to 11.
            manager.numbers = Enumerable.Range(0, 11).Select(i => Resources.Load<AudioClip>("Audio/Numbers/Number_" + i)).ToArray();
            manager.glovesIcons = Enumerable.Range(0, 12).Select(i => Resources.Load<Sprite>("Sprites/Skins/Gloves_" + i.ToString("00"))).ToArray();
            manager.pantsIcons = Enumerable.Range(0, 12).Select(i => Resources.Load<Sprite>("Sprites/Skins/Pants_" + i.ToString("00"))).ToArray();
            manager.GetComponentInChildren<BoxerManager>().boxerSet = Resources.Load<BoxerSet>("Data/Boxers/BoxerSet");
            manager.GetComponentInChildren<StageManager>().stageSet = Resources.Load<StageSet>("Data/Stages/StageSet");
            manager.GetComponentInChildren<TrainingStageManager>().stageSet = Resources.Load<StageSet>("Data/Stages/TrainingStageSet");
            // The time and resource managers are set up last, after the stage sets.
            ContentScenes.SetUpManagers(manager);
            return manager.gameObject;
        }

        /// <summary>
        /// Any language other than "en" gets the Spanish list. Both lists hold nine names in the
        /// same order.
        /// </summary>
        static string[] Championships(string language)
        {
            return language == "en"
                ? new[] { "Rookie Cup", "Amateur League", "Regional Championship", "National Championship", "Continental Championship",
                    "Intercontinental Title", "World Championship", "Undisputed Championship", "Hall of Fame Classic" }
                : new[] { "Copa Novato", "Liga Amateur", "Campeonato Regional", "Campeonato Nacional", "Campeonato Continental",
                    "Título Intercontinental", "Campeonato Mundial", "Campeonato Indiscutido", "Clásico del Salón de la Fama" };
        }

        static void BuildMainMenu()
        {
            // The main menu scene holds only its scene manager object.
            Wiring.Make<MainMenuSceneManager>("MainMenuSceneManager");
        }

        
    }
}
