// The host's part: the scenes and Resources prefabs, built as the editor would hold them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        public static void Register()
        {
            RegisterManagers();
            EngineHost.RegisterScene("MainMenu", BuildMainMenu);
        }

        static void RegisterManagers()
        {
            foreach (var type in Wiring.TypesOf<BaseScreen>())
                EngineHost.RegisterPrefab("Screens/" + type.Name, () => Wiring.Make(type).gameObject);
            foreach (var type in Wiring.TypesOf<BaseDecoration>())
                EngineHost.RegisterPrefab("Decorations/" + type.Name, () => Wiring.Make(type).gameObject);
            foreach (var type in Wiring.TypesOf<Popup>())
                EngineHost.RegisterPrefab("Popups/" + type.Name, () => Wiring.Make(type).gameObject);

            EngineHost.RegisterPrefab("Managers/ScreenManager", () =>
            {
                var manager = Wiring.Make<ScreenManager>("ScreenManager");
                var canvas = new GameObject("Canvas").AddComponent<Canvas>();
                canvas.transform.SetParent(manager.transform, false);
                canvas.worldCamera = new GameObject("InterfaceCamera").AddComponent<Camera>();
                canvas.worldCamera.transform.SetParent(manager.transform, false);
                Wiring.Get<Transform>(manager, "screenHolder").SetParent(canvas.transform, false);
                Wiring.Get<Transform>(manager, "decorationHolder").SetParent(canvas.transform, false);
                Wiring.Set(manager, "screens", Wiring.TypesOf<BaseScreen>().Select(t => (BaseScreen)Resources.Load("Screens/" + t.Name, t)));
                Wiring.Set(manager, "decorations", Wiring.TypesOf<BaseDecoration>().Select(t => (BaseDecoration)Resources.Load("Decorations/" + t.Name, t)));
                return manager.gameObject;
            });
            EngineHost.RegisterPrefab("Managers/PopupManager", () =>
            {
                var manager = Wiring.Make<PopupManager>("PopupManager");
                Wiring.Set(manager, "popups", Wiring.TypesOf<Popup>().Select(t => (Popup)Resources.Load("Popups/" + t.Name, t)));
                return manager.gameObject;
            });
            EngineHost.RegisterPrefab("Managers/GameManager", BuildGameManager);
        }

        static GameObject BuildGameManager()
        {
            var manager = Wiring.Make<GameManager>("GameManager");
            manager.engChampionshipNames = Championships("en");
            manager.espChampionshipNames = Championships("es");
            foreach (var type in new[] { typeof(BoxerManager), typeof(StageManager), typeof(TrainingStageManager), typeof(DynamicAssetManager),
                typeof(StoryModeManager), typeof(TimeManager), typeof(RealtimeResourceManager) })
                Wiring.Make(type, type.Name, manager.transform);
            return manager.gameObject;
        }

        static string[] Championships(string language)
        {
            return new string[9];
        }

        static void BuildMainMenu()
        {
            var bundles = Wiring.Make<BundleManager>("BundleManager");
            var start = Wiring.Make<MainMenuSceneManager>("MainMenuSceneManager");
            Wiring.Set(start, "bundleManager", bundles);
        }

        
    }
}
