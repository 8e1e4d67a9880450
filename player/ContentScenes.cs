// The host's part: the content managers' settings in the GameManager prefab, and the Library scene holding the
// author's library components, the Facebook example menus and the log reporter as a scene would hold them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class ContentScenes
    {
        /// <summary>This machine has no outside network: the NTP requests go to it and fall back to local time.</summary>
        public const string NtpServer = "127.0.0.1";

        /// <summary>The labels of the example menus' GUI buttons; the scene gives each a host button of that name.</summary>
        public static readonly string[] GuiButtons = { "Log FB App Event", "Get App Link", "Fetch Deferred App Link" };

        public static void Register()
        {
            EngineHost.RegisterScene("Library", BuildLibrary);
        }

        /// <summary>Called by Scenes.BuildGameManager: the time managers' server and the realtime resources.</summary>
        public static void SetUpManagers(GameManager manager)
        {
            Wiring.Set(manager.GetComponentInChildren<TimeManager>(), "ntpServer", NtpServer);
            var resources = manager.GetComponentInChildren<RealtimeResourceManager>();
            Wiring.Set(resources, "ntpServer", NtpServer);
            Wiring.Set(resources, "resourceList", new[] { Resource("Energy", 10, 300, 10, 10) });
        }

        public static RealtimeResource Resource(string name, int value, int chargeInterval, int chargableMaximum, int obtainableMaximum)
        {
            var resource = new RealtimeResource();
            Wiring.Set(resource, "name", name);
            Wiring.Set(resource, "currentValue", value);
            Wiring.Set(resource, "secondsToCharge", chargeInterval);
            Wiring.Set(resource, "chargeInterval", chargeInterval);
            Wiring.Set(resource, "chargableMaximum", chargableMaximum);
            Wiring.Set(resource, "obtainableMaximum", obtainableMaximum);
            return resource;
        }

        static void BuildLibrary()
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>().Smoothness = 5f;
            camera.AddComponent<CameraKOController>().enabled = false;

            var switcher = new GameObject("Panels").AddComponent<CanvasGroupSwitcher>();
            for (int i = 0; i < 3; i++) Wiring.Child<CanvasGroup>(switcher.transform, "Panel" + i);
            Wiring.Child<Image>(null, "Gauge").gameObject.AddComponent<Gauge>();
            new GameObject("Trophy").AddComponent<Rotate>();
            new GameObject("Sky").AddComponent<SetUpSkybox>().skybox = Resources.Load<Material>("Materials/Skyboxes/Skybox");

            // The ring's materials carry a copy of the shader, as materials from a bundle do, until ReassignSader swaps it.
            var bundledShader = UnityEngine.Object.Instantiate(Shader.Find("Standard"));
            bundledShader.name = "Standard";
            var ring = new GameObject("Ring").AddComponent<ReassignSader>();
            foreach (var type in new[] { typeof(MeshRenderer), typeof(SpriteRenderer), typeof(ParticleSystemRenderer) })
                ((Renderer)Wiring.Child(type, ring.transform, type.Name)).sharedMaterials = new[] { new Material(bundledShader) };
            ring.GetComponentInChildren<ParticleSystemRenderer>().sharedMaterials = new[] { new Material(bundledShader), null };

            var floor = Wiring.Child<MeshRenderer>(null, "Floor");
            var floorMaterial = new Material(Shader.Find("Standard")) { mainTexture = Resources.Load<Texture2D>("Textures/Stages/Screenshot") };
            floorMaterial.mainTextureScale = new Vector2(4f, 4f);
            floor.sharedMaterials = new[] { floorMaterial };
            floor.lightmapIndex = 0;
            floor.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0.25f, 0f);
            var baker = floor.gameObject.AddComponent<TextureExporterImporter>();
            baker.path = "Textures/Lightmaps/";
            baker.shadowIntensity = 1.5f;
            baker.shadowPower = 0.9f;
            baker.shadowOffset = 0.4f;
            baker.GetMyLightMapData();

            var tools = Wiring.Child<Text>(null, "EditorTools");
            tools.text = "editor tools";
            tools.gameObject.AddComponent<HideIfNotEditor>();

            var menus = new GameObject("FacebookExample");
            foreach (var name in new[] { "AppEvents", "AppLinks" })
                menus.AddComponent(typeof(GameManager).Assembly.GetType("Facebook.Unity.Example." + name));
            var reporter = new GameObject("Reporter");
            reporter.AddComponent<Reporter>();
            reporter.AddComponent<ReporterGUI>();
            foreach (var label in GuiButtons)
                Wiring.Child<Button>(null, label).onClick.AddListener(() => GUILayout.PressNext(label));
            Wiring.Child<GuiLines>(null, "GUI");
        }
    }

    /// <summary>The host's eyes on the immediate-mode GUI: shows what the GUI drew last frame in a Text.</summary>
    public class GuiLines : MonoBehaviour
    {
        Text text;

        void Awake() => text = gameObject.AddComponent<Text>();

        void LateUpdate() => text.text = string.Join("\n", GUI.LastFrame);
    }
}
