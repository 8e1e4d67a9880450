// The host's part: the story and survival screens and the game services object, built as the editor would hold them.
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class StoryScenes
    {
        public static void Register()
        {
            // Each resource path is paired with a builder that returns the root object. The story
            // selection uses a named method because it builds five chapter displays in a loop.
            EngineHost.RegisterPrefab("Screens/StorySelectionScreen", BuildStorySelection);
            EngineHost.RegisterPrefab("Screens/StoryProgressScreen", () =>
            {
                var screen = Wiring.Make<StoryProgressScreen>();
                // The display becomes the tree's storyOpponentDisplayPrefab. Fill skips any field
                // whose name contains "prefab", so Make leaves that field empty and it is set by
                // hand two lines below.
                var display = Wiring.Make<StoryOpponentDisplay>();
                Label(display, "winGroup", "DEFEATED");
                Wiring.Set(Wiring.Get(screen, "storyFightTree"), "storyOpponentDisplayPrefab", display);
                // Gives the screen's starHolder nine "*" texts, named Star0 to Star8.
                Stars(Wiring.Get<Transform>(screen, "starHolder"), 9);
                return Scenes.Titled(screen, "Screen.StoryProgressScreen");
            });
            EngineHost.RegisterPrefab("Screens/SurvivalProgressScreen", () =>
            {
                var screen = Wiring.Make<SurvivalProgressScreen>();
                var display = Wiring.Make<SurvivalOpponentDisplay>();
                Label(display, "winGroup", "WON");
                Label(display, "unknownIcon", "?");
                // In survival the star holder sits on each opponent display, not on the screen.
                Stars(Wiring.Get<Transform>(display, "starHolder"), 9);
                Wiring.Set(screen, "survivalOpponentDisplayPrefab", display);
                return Scenes.Titled(screen, "Screen.SurvivalProgressScreen");
            });
            EngineHost.RegisterPrefab("Managers/PriledexUnit", () =>
            {
                // The adapter is added with AddComponent rather than Make, so nothing fills its
                // fields. The three identifier strings are set by field name.
                var ads = new GameObject("PriledexUnit").AddComponent<WelbeVo.AdmobAdsAdapter>();
                Wiring.Set(ads, "bannerIdentifier", "YOUR_ADMOB_BANNER_ID");
                Wiring.Set(ads, "interstitialIdentifier", "YOUR_ADMOB_INTERSTITIAL_ID");
                Wiring.Set(ads, "rewardedVideoIdentifier", "YOUR_ADMOB_REWARDED_VIDEO_ID");
                return ads.gameObject;
            });
        }

        /// <summary>Five chapter buttons, Chapter0 to Chapter4, over the five chapter assets.</summary>
        static GameObject BuildStorySelection()
        {
            var screen = new GameObject("StorySelectionScreen").AddComponent<StorySelectionScreen>();
            // Loads Data/Story/Chapter_0 to Chapter_4. Set copies the lazy Select into whatever
            // array or list type the chapters field has.
            Wiring.Set(screen, "chapters", Enumerable.Range(0, 5).Select(i => Resources.Load<StoryChapter>("Data/Story/Chapter_" + i)));
            Wiring.Set(screen, "chapterDisplays", Enumerable.Range(0, 5).Select(i =>
            {
                // Each display sits under the screen as Chapter0 to Chapter4. Its
                // chapterIdentifier i is the number OnClicked reports.
                var display = Wiring.Make<ChapterDisplay>("Chapter" + i, screen.transform);
                Wiring.Set(display, "chapterIdentifier", i);
                Wiring.Click(display.gameObject, display.OnClicked);
                Label(display, "wonIcon", "WON");
                Label(display, "lockedIcon", "LOCKED");
                Label(display, "availableEffect", "AVAILABLE");
                Label(display, "selectionHighlight", "SELECTED");
                return display;
            }));
            // The screen was made with AddComponent, not Make, so nothing was filled yet. Fill
            // leaves the two fields already set and fills the rest, which gives starHolder an
            // object for the next line.
            Wiring.Fill(screen);
            Stars(Wiring.Get<Transform>(screen, "starHolder"), 9);
            return Scenes.Titled(screen, "Screen.StorySelectionScreen");
        }

        /// <summary>An icon the screen switches on: hidden at first, shown by its word.</summary>
        static void Label(Component owner, string field, string word)
        {
            // The icon must already be a filled GameObject field; Get throws MissingFieldException
            // if the field name is unknown.
            var icon = Wiring.Get<GameObject>(owner, field);
            icon.AddComponent<TMPro.TextMeshProUGUI>().text = word;
            icon.SetActive(false);
        }

        static void Stars(Transform holder, int count)
        {
            for (int i = 0; i < count; i++) Wiring.Make<TMPro.TextMeshProUGUI>("Star" + i, holder).text = "*";
        }
    }
}
