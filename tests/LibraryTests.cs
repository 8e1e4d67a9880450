/*
 * Tests the Library scene's scripts and a set of standalone helpers. Scene tests load Library, let
 * the engine run, then read transforms, materials, canvas groups or the camera. Helper tests build
 * CSV data, two-key tables, observed collections and values, polar vectors, combo trees and
 * resource paths directly, and check return values and the events they raise.
 */
using System.Collections.Generic;
using System.Linq;
using ComboSystem;
using Extensions.Geometry;
using Extensions.ObservedList;
using Extensions.ObservedValue;
using Extensions.UnityEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : Game
{
    [Fact]
    public void LibrarySceneSpinsReassignsShadersAndRebuildsTheLightmapMaterial()
    {
        Load("Library", 1f);
        // After one second of play the trophy's yaw is expected between 95 and 100 degrees, and
        // the EditorTools object must be gone from the running scene.
        Assert.InRange(GameObject.Find("Trophy").transform.eulerAngles.y, 95f, 100f);
        Assert.Null(GameObject.Find("EditorTools"));
        var sky = Newest<SetUpSkybox>().skybox;
        Assert.Same(sky, RenderSettings.skybox);
        // Looking the shader up by its own name must return that same object, so the skybox ends
        // up with the shader the engine knows by that name.
        Assert.Same(Shader.Find(sky.shader.name), sky.shader);
        foreach (var renderer in GameObject.Find("Ring").GetComponentsInChildren<Renderer>())
            Assert.Same(Shader.Find("Standard"), renderer.sharedMaterials[0].shader);

        // The floor is expected to hold one rebuilt material whose shadow texture is the lightmap
        // at half scale, while its main and bump maps tile four times.
        var floor = GameObject.Find("Floor").GetComponent<MeshRenderer>().sharedMaterials.Single();
        Assert.Equal("Mobile/DiffuseShadowMask", floor.shader.name);
        Assert.Equal("Lightmap-0_comp_light", floor.GetTexture("_ShadowTex").name);
        Assert.Equal(new Vector2(0.5f, 0.5f), floor.GetTextureScale("_ShadowTex"));
        Assert.Equal(new Vector2(4f, 4f), floor.GetTextureScale("_MainTex"));
        Assert.Equal(new Vector2(4f, 4f), floor.GetTextureScale("_BumpMap"));
        Assert.Equal(1.5f, floor.GetFloat("_ShadowIntensity"));
        Assert.Equal(2000, floor.renderQueue);
        // The rebuilt material starts in queue 2000; ChangeRenderQueue is expected to move it to
        // 3000.
        Newest<TextureExporterImporter>().ChangeRenderQueue();
        Assert.Equal(3000, floor.renderQueue);
    }

    [Fact]
    public void GaugeFillsAndPanelsSwitchAtOnceOrByCrossfade()
    {
        Load("Library", 0.1f);
        // Call passes the value as the string "0.4" and runs one frame before the fill is read.
        Call("Gauge", "OnChange", "0.4");
        Assert.Equal(0.4f, GameObject.Find("Gauge").GetComponent<Image>().fillAmount);
        var switcher = Newest<CanvasGroupSwitcher>();
        var panels = switcher.GetComponentsInChildren<CanvasGroup>();
        var switched = new List<int>();
        switcher.OnCanvasGroupSwitched += switched.Add;
        Assert.Equal(new[] { 1f, 0f, 0f }, panels.Select(p => p.alpha));
        // A second switch issued halfway through the 0.5 s crossfade is ignored: panel 2 stays
        // mid-fade, neither panel can be clicked, the fade ends on panel 2, and the event list
        // never records 1.
        switcher.SwitchToCanvasGroup(2, 0.5f);
        EngineHost.Advance(0.25f);
        switcher.SwitchToCanvasGroup(1);
        Assert.InRange(panels[2].alpha, 0.3f, 0.7f);
        Assert.False(panels[2].interactable || panels[0].interactable);
        EngineHost.Advance(0.5f);
        Assert.Equal(new[] { 0f, 0f, 1f }, panels.Select(p => p.alpha));
        Assert.True(panels[2].interactable);
        // A duration of 0 switches at once and raises the event, so the list ends as 2 then 0.
        switcher.SwitchToCanvasGroup(0, 0f);
        Assert.Equal(new[] { 2, 0 }, switched);
        Assert.Equal(1f, panels[0].alpha);
    }

    [Fact]
    public void CameraFollowsThePlayerAndWatchesTheKnockedOutBoxerUntilTheKnockdownEnds()
    {
        Load("Library", 0.1f);
        Character Boxer(string name, Vector3 position)
        {
            // Active, as the camera is parented to the downed boxer (under an inactive one it would miss its OnDisable
            // and stay subscribed to the static OnKOend); its scripts disabled, as they need a whole fighter.
            var go = new GameObject(name);
            go.transform.position = position;
            var boxer = go.AddComponent<Character>();
            foreach (var script in go.GetComponents<MonoBehaviour>()) script.enabled = false;
            return boxer;
        }
        var player = Boxer("Player", Vector3.zero);
        var enemy = Boxer("Enemy", new Vector3(0f, 0f, 2f));
        Player.Wiring.Set(new GameObject("Fight").AddComponent<CharacterInstantiator>(), "playerCharacter", player);
        var follow = Newest<CameraController>();
        Player.Wiring.Set(follow, "player", player);
        Player.Wiring.Set(follow, "enemy", enemy);
        // With the player at the origin, the first offset is where the camera is expected to
        // settle within 1 cm after three seconds.
        follow.CameraOffset = new[] { new Vector3(0f, 1f, -3f), Vector3.zero, Vector3.zero };
        EngineHost.Advance(3f);
        Assert.InRange(Vector3.Distance(follow.transform.position, new Vector3(0f, 1f, -3f)), 0f, 0.01f);

        // Starting the knockout hands the camera to CameraKOController and parents it to the
        // downed boxer; ending it swaps the two controllers back.
        Character.OnKOstart(enemy);
        var knockout = follow.GetComponent<CameraKOController>();
        Assert.True(knockout.enabled && !follow.enabled);
        Assert.Same(enemy.transform, follow.transform.parent);
        Character.OnKOend(enemy);
        Assert.True(follow.enabled && !knockout.enabled);
    }

    [Fact]
    public void ComboMovesCountTheirStepAndTheTreeDropsDeletedMoves()
    {
        var tree = Resources.Load<ComboTree>("Data/ComboTrees/Rookie/Rookie");
        var left = tree.mainLeftAttack;
        var leftRight = left.NextRightAttack;
        // Linking the left-right move back to its trigger gives it step 2, while the left move,
        // the tree's root, keeps step 1.
        leftRight.AttackTrigger = left;
        leftRight.CalculateComboStep();
        left.CalculateComboStep();
        Assert.Equal(new[] { 2, 1 }, new[] { leftRight.ComboStep, left.ComboStep });

        // ClearNodeCurves unlinks the move from its parent; after it is destroyed, OnValidate is
        // expected to drop its entry, leaving 3 moves and none that compare equal to null.
        tree.ClearNodeCurves(leftRight);
        Assert.Null(left.NextRightAttack);
        Object.DestroyImmediate(leftRight);
        tree.OnValidate();
        Assert.Equal(3, tree.attacks.Count);
        Assert.DoesNotContain(tree.attacks, move => move == null);
    }

    [Fact]
    public void CsvRowsKeepQuotedSeparatorsAndTwoKeyLookupsAddNothing()
    {
        // Rows split at line breaks, so the count includes the header and the blank line, which
        // becomes a row with one empty item. Commas inside quotes stay in the item, and doubled
        // quotes inside a quoted item are kept doubled.
        var csv = new CsvData("key,en\n\"Hi, you\",\"say \"\"x\"\"\"\n\nlast,\"a,b,c\"");
        Assert.Equal(4, csv.Count);
        Assert.Equal(new[] { "Hi, you", "say \"\"x\"\"" }, csv[1]);
        Assert.Equal(new[] { "" }, csv[2]);
        Assert.Equal(new[] { "last", "a,b,c" }, csv[3]);
        // The same quoting rules apply with a semicolon passed as the separator.
        Assert.Equal(new[] { "a", "b;c" }, new CsvRow("a;\"b;c\"", ';'));

        var table = new MultiKeyDictionary<string, string, string>();
        table["en"]["Title"] = "Boxing";
        // Checking both keys adds nothing, as the single outer entry shows; reading the indexer
        // with a new outer key does add an empty inner table, so the count becomes 2.
        Assert.True(table.ContainsKey("en", "Title"));
        Assert.False(table.ContainsKey("es", "Title"));
        Assert.Single(table);
        Assert.Empty(table["es"]);
        Assert.Equal(2, table.Count);
    }

    [Fact]
    public void ObservedCollectionsAndValuesReportOnlyRealChanges()
    {
        var list = new ObservedList<int> { 1, 2 };
        var changes = new List<ListChanges<int>>();
        list.OnListChanged += changes.Add;
        // Writing the same value raises nothing; replacing 1 with 5 is reported as one Insertion
        // carrying both items, and a failed Remove raises nothing.
        list[0] = 1;
        list[0] = 5;
        Assert.False(list.Remove(9));
        list.RemoveAt(1);
        list.Clear();
        Assert.Equal(new[] { ListChangeType.Insertion, ListChangeType.Deletion, ListChangeType.Deletion }, changes.Select(c => c.ChangeType));
        Assert.Equal((5, 1), (changes[0].AddedItems.Single(), changes[0].RemovedItems.Single()));
        Assert.Equal(new[] { 5 }, changes[2].RemovedItems);

        var dictionary = new ObservedDictionary<string, int> { { "a", 1 } };
        var removed = new List<KeyValuePair<string, int>>();
        dictionary.OnDictionaryChanged += change => removed.AddRange(change.RemovedItems);
        // A pair whose value differs and a missing key both fail without an event; only the real
        // removal reports the pair it removed.
        Assert.False(dictionary.Remove(new KeyValuePair<string, int>("a", 2)));
        Assert.False(dictionary.Remove("b"));
        Assert.True(dictionary.Remove("a"));
        Assert.Equal(new KeyValuePair<string, int>("a", 1), removed.Single());

        var value = new ObservedValue<string>(null);
        int raised = 0;
        value.OnValueChanged += () => raised++;
        // Only null to "x" and "y" to null raise: equal writes and SetSilently do not, so the
        // count is 2.
        value.Value = null;
        value.Value = "x";
        value.Value = "x";
        value.SetSilently("y");
        value.Value = null;
        Assert.Equal(2, raised);
    }

    [Fact]
    public void PolarAndVectorHelpersWrapRotateAndProject()
    {
        // Azimuths are expected in radians and wrapped: 3π/2 becomes -π/2 and Left reads -π.
        Assert.Equal(-Mathf.PI / 2, new PolarVector2(1, 3 * Mathf.PI / 2).azimuth, 4);
        Assert.Equal(-Mathf.PI, PolarVector2.Left.azimuth, 4);
        // Conversions run both ways: (0, -2) gives radius 2 at -π/2, and radius 2 at π/2 gives
        // back (0, 2).
        PolarVector2 polar = new Vector2(0f, -2f);
        Assert.Equal(2f, polar.radius);
        Assert.Equal(-Mathf.PI / 2, polar.azimuth, 4);
        Vector2 back = new PolarVector2(2f, Mathf.PI / 2);
        Assert.InRange((back - new Vector2(0f, 2f)).magnitude, 0f, 1e-5f);

        Assert.InRange((new Vector2(1f, 0f).Rotate(90f) - Vector2.up).magnitude, 0f, 1e-5f);
        // Rotation is in degrees and counterclockwise: (2, 0) lies 1 to the right of the pivot (1,
        // 0), so a quarter turn lands 1 above it at (1, 1).
        Assert.InRange((new Vector2(2f, 0f).RotateAround(90f, new Vector2(1f, 0f)) - new Vector2(1f, 1f)).magnitude, 0f, 1e-5f);
        Assert.Equal(new Vector2(0f, -1f), new Vector2(1f, 0f).Rotate90CW());
        Assert.Equal(new Vector2(3f, 0f), new Vector2(3f, 4f).ProjectTo(new Vector2(2f, 0f)));
        Assert.Equal(new Vector2(0f, 4f), new Vector2(3f, 4f).RejectTo(new Vector2(2f, 0f)));
        // The bounds may come in either order: (5, 1) clamps (0, 9) to (1, 5).
        Assert.Equal(new Vector2(1f, 5f), new Vector2(0f, 9f).ClampComponents(5f, 1f));
        Assert.Equal(new Vector3(0f, 1f, 1f), new Vector3(-2f, 1f, 7f).ClampComponents(0f, 1f));
        Assert.Equal(new Vector2(1f, 3f), new Vector3(1f, 2f, 3f).XZ());
    }

    [Fact]
    public void ResourcePathsCompareBundleUrisOnlyForBundles()
    {
        var resource = new ResourcePath(ResourceLocation.Resources, "old.bundle", "Data/Stages/Stage_0");
        var same = new ResourcePath(ResourceLocation.Resources, "new.bundle", "Data/Stages/Stage_0");
        var bundle = new ResourcePath(ResourceLocation.AssetBundle, "old.bundle", "Data/Stages/Stage_0");
        // Paths in Resources compare and hash without the bundle URI, asset-bundle paths include
        // it, and a different location, a string or null never compare equal.
        Assert.True(resource.Equals(same) && resource.GetHashCode() == same.GetHashCode());
        Assert.False(bundle.Equals(new ResourcePath(ResourceLocation.AssetBundle, "new.bundle", "Data/Stages/Stage_0")));
        Assert.False(resource.Equals(bundle) || resource.Equals((object)"Data/Stages/Stage_0") || resource.Equals(null));
    }

    [Fact]
    public void ADeactivationDuringACrossfadeFinishesTheSwitchAndLaterSwitchesWork()
    {
        Load("Library", 0.1f);
        var switcher = Newest<CanvasGroupSwitcher>();
        var panels = switcher.GetComponentsInChildren<CanvasGroup>();
        switcher.SwitchToCanvasGroup(1, 0.5f);
        EngineHost.Advance(0.25f);
        // Deactivating halfway through a fade is expected to finish it at once, so panel 1 ends
        // fully shown and a later instant switch still works.
        switcher.gameObject.SetActive(false);
        Assert.Equal(new[] { 0f, 1f, 0f }, panels.Select(p => p.alpha));
        switcher.gameObject.SetActive(true);
        switcher.SwitchToCanvasGroup(2);
        Assert.Equal(new[] { 0f, 0f, 1f }, panels.Select(p => p.alpha));
        Assert.True(panels[2].interactable);
    }

    [Fact]
    public void CsvRowKeepsAQuotedItemThatBeginsWithTheSeparator()
    {
        // A quoted item that starts with the separator stays a single item.
        Assert.Equal(new[] { "a", ",b", "c" }, new CsvRow("a,\",b\",c"));
    }

    [Fact]
    public void ObservedCollectionsReportIndexerSetsAndReadARangeOnce()
    {
        var dictionary = new ObservedDictionary<string, int>();
        var changes = new List<DictionaryChanges<string, int>>();
        dictionary.OnDictionaryChanged += changes.Add;
        // A new key raises with no removed items, an overwrite reports the new and the old pair,
        // and writing an equal value raises nothing.
        dictionary["a"] = 1;
        dictionary["a"] = 2;
        dictionary["a"] = 2;
        Assert.Equal(2, changes.Count);
        Assert.Empty(changes[0].RemovedItems);
        Assert.Equal(new KeyValuePair<string, int>("a", 2), changes[1].AddedItems.Single());
        Assert.Equal(new KeyValuePair<string, int>("a", 1), changes[1].RemovedItems.Single());

        var list = new ObservedList<object>();
        IList<object> added = null;
        list.OnListChanged += change => added = change.AddedItems;
        // Each pass over this sequence makes new objects, so matching the list only holds if the
        // range is read once for both the list and the event.
        list.AddRange(Enumerable.Range(0, 2).Select(i => new object()));
        Assert.Equal(list, added);
    }

    [Fact]
    public void ShaderReassignmentSkipsEmptyMaterialSlots()
    {
        var bundledShader = Object.Instantiate(Shader.Find("Standard"));
        bundledShader.name = "Standard";
        var ring = new GameObject("Ring");
        // The object starts inactive so the added script's startup work waits until both renderers
        // hold their materials.
        ring.SetActive(false);
        var materials = new[] { new Material(bundledShader), new Material(bundledShader) };
        Player.Wiring.Child<MeshRenderer>(ring.transform, "Mesh").sharedMaterials = new[] { null, materials[0] };
        Player.Wiring.Child<SpriteRenderer>(ring.transform, "Sprite").sharedMaterials = new[] { null, materials[1] };
        ring.AddComponent<ReassignSader>();
        ring.SetActive(true);
        // Null first slots in both renderer kinds must be skipped, and the filled slots are
        // expected to get the engine's Standard shader in place of the bundled copy.
        Assert.All(materials, material => Assert.Same(Shader.Find("Standard"), material.shader));
    }
}
