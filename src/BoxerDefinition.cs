/*
 * Defines one boxer as an editor-created asset holding identity, prefabs, unlock terms, appearance
 * indices, base stats and a combo tree. For a career character, the glove, pants, hair color and
 * hair style getters read equipped values from OWDataStorage's saved data, and the stats convert
 * saved experience through GameManager.ExperienceToStats. Any other character uses the asset
 * values, with stats raised by prestige. Health and stamina figures derive from Endurance.
 * CreateRealTimePortrait builds a camera rig that renders the boxer into a texture wrapped by
 * RealtimePortrait.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New boxer definition", menuName = "Boxer definition")]
public class BoxerDefinition : ScriptableObject
{
    [Header("Main data")]
    [SerializeField]
    private int identifier;
    [SerializeField]
    private string characterName;
    [SerializeField]
    private Sprite portrait;
    [SerializeField]
    private Character characterPrefab;
    [SerializeField]
    private CharacterAnimator characterAnimator;

    [Header("Unlocking")]
    [SerializeField]
    private bool isCareerCharacter;
    [SerializeField]
    private int unlockCost;

    [Header("Appearance")]
    [SerializeField]
    private int skinMaterialIndex;
    [SerializeField]
    private int glovesMaterialIndex;
    [SerializeField]
    private int pantsMaterialIndex;
    [SerializeField]
    private int hairMaterialIndex;
    [SerializeField]
    private HairType hairType;
    [SerializeField]
    private int flagIndex;

    [Header("Stats")]
    [SerializeField]
    private int strength;
    [SerializeField]
    private int endurance;
    [SerializeField]
    private int agility;

    [Header("Combo Graph Tree")]
    [SerializeField]
    private ComboSystem.ComboTree comboTree;

    public int Identifier { get { return identifier; } }
    public string CharacterName { get { return characterName; } internal set { characterName = value; } }
    public Sprite Portrait { get { return portrait; } }
    public Character CharacterPrefab { get { return characterPrefab; } }
    public CharacterAnimator CharacterAnimator { get { return characterAnimator; } }
    public bool IsCareerCharacter { get { return isCareerCharacter; } }
    public int UnlockCost { get { return unlockCost; } }
    public int SkinMaterialIndex { get { return skinMaterialIndex; } }
    /// <summary>
    /// For a career character each read overwrites the field with the saved equipped value, so the
    /// setter only lasts for other characters.
    /// </summary>
    public int GlovesMaterialIndex
    {
        get
        {
            if (isCareerCharacter)
            {
                glovesMaterialIndex = OWDataStorage.Instance.SavedData.equippedGlovesIdentifier;
            }
            return glovesMaterialIndex;
        }
        set { glovesMaterialIndex = value; }
    }
    public int PantsMaterialIndex
    {
        get
        {
            if (isCareerCharacter)
            {
                pantsMaterialIndex = OWDataStorage.Instance.SavedData.equippedPantsIdentifier;
            }
            return pantsMaterialIndex;
        }
        set { pantsMaterialIndex = value; }
    }
    public int HairMaterialIndex
    {
        get
        {
            if (isCareerCharacter)
            {
                hairMaterialIndex = OWDataStorage.Instance.SavedData.equippedHairColorIdentifier;
            }
            return hairMaterialIndex;
        }
    }
    public HairType HairType
    {
        get
        {
            // The saved hair style number is cast straight to HairType, so saved identifiers must
            // follow the enum's numbering; nothing limits them to defined values.
            if (isCareerCharacter)
            {
                hairType = (HairType)OWDataStorage.Instance.SavedData.equippedHairStyleIdentifier;
            }
            return hairType;
        }
    }
    public int FlagIndex { get { return flagIndex; } }
    /// <summary>
    /// Career characters ignore the asset value and convert saved experience. Others add 3 per
    /// prestige level, so a base of 5 with prestige 2 gives 11.
    /// </summary>
    public int Strength
    {
        get
        {
            if (isCareerCharacter)
            {
                int strengthExperience = OWDataStorage.Instance.SavedData.strengthExperience;
                return GameManager.Instance.ExperienceToStats(strengthExperience);
            }
            else
            {
                return strength + OWDataStorage.Instance.SavedData.prestige * 3;
            }
        }
    }
    public int Endurance
    {
        get
        {
            if (isCareerCharacter)
            {
                int enduranceExperience = OWDataStorage.Instance.SavedData.enduranceExperience;
                return GameManager.Instance.ExperienceToStats(enduranceExperience);
            }
            else
            {
                return endurance + OWDataStorage.Instance.SavedData.prestige * 3;
            }
        }
    }
    public int Agility
    {
        get
        {
            if (isCareerCharacter)
            {
                int agilityXP = OWDataStorage.Instance.SavedData.agilityExperience;
                return GameManager.Instance.ExperienceToStats(agilityXP);
            }
            else
            {
                return agility + OWDataStorage.Instance.SavedData.prestige * 3;
            }
        }
    }

    /// <summary>
    /// With Endurance 10: health 200 + 400 = 600, health regeneration 1, stamina 80 + 80 = 160,
    /// stamina regeneration 2.5 + 5 = 7.5. Each read recomputes Endurance, so these values follow
    /// saved data.
    /// </summary>
    public float MaximumHealth { get { return 200 + (Endurance * 40); } }
    public float HealthRegeneration { get { return Endurance * 0.1f; } }
    public float MaximumStamina { get { return 80 + (Endurance * 8); } }
    public float StaminaRegeneration { get { return 2.5f + (Endurance * 0.5f); } }
    public ComboSystem.ComboTree ComboTree { get { return comboTree; } }

    public RealtimePortrait CreateRealTimePortrait()
    {
        return CreateRealTimePortrait(0);
    }

    /// <summary>
    /// Builds a holder with a camera, a point light and a copy of the animator prefab, then returns
    /// the RealtimePortrait added to the holder. Destroying that holder removes the whole rig.
    /// </summary>
    public RealtimePortrait CreateRealTimePortrait(float offset)
    {
        var holder = new GameObject("RealtimePortrait_" + identifier);
        // Holders sit at x = identifier * 2, so boxers with different identifiers get separate
        // spots. Offset moves a holder up, so two portraits of the same boxer can be kept apart.
        holder.transform.position = new Vector3(identifier * 2, 10 + offset, 0);

        var camera = new GameObject("Camera");
        camera.transform.SetParent(holder.transform, false);
        var cam = camera.AddComponent<Camera>();
        cam.transform.localPosition = new Vector3(0.0666f, 1.6666f, 0.75f);
        cam.transform.localRotation = Quaternion.Euler(0, -172.5f, 0);
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0, 0, 0, 0);
        cam.nearClipPlane = 0.05f;
        cam.farClipPlane = 2;
        cam.fieldOfView = 45;
        // Every portrait gets a new 256 by 256 render texture with a 16-bit depth buffer, which
        // RealtimePortrait.Texture later reads back from this camera.
        cam.targetTexture = new RenderTexture(256, 256, 16);

        var light = new GameObject("PointLight");
        light.transform.SetParent(holder.transform, false);
        var l = light.AddComponent<Light>();
        l.transform.localPosition = new Vector3(0, 1.44f, 0.8f);
        l.intensity = 5f;
        l.range = 1.5f;
        l.type = LightType.Point;

        var instance = Instantiate(characterAnimator);
        instance.transform.SetParent(holder.transform, false);
        instance.transform.localPosition = Vector3.zero;
        instance.GetComponent<Animator>().SetTrigger("Portrait");
        // Each copy draws its own speed between 0.225 and 0.275, so portraits shown together do
        // not animate in step.
        instance.GetComponent<Animator>().SetFloat("SpeedMultiplier", Random.Range(0.225f, 0.275f));
        instance.GetComponent<SkinManager>().SetDefinition(this);

        return holder.AddComponent<RealtimePortrait>();
    }
}
