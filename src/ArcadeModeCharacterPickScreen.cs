/*
 * Character select for versus fights. It builds a player list of career or unlocked boxers and a
 * foe list of every boxer. Arrow buttons cycle each side and refresh its name, localized stats,
 * realtime portrait and default gloves and pants. Wear buttons open a pick popup, and the side
 * being edited is kept in editingPlayerAppearance until PickSkinElement reads it; player picks are
 * also written to saved data. Continue switches to stage pick and hands copies of both chosen
 * definitions to FightManager, while a pending nextFight flag skips the picker and goes straight
 * to the fight scene.
 */
using System.Collections.Generic;
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ArcadeModeCharacterPickScreen : BaseScreen {

    /// <summary>
    /// Which side the open wear popup edits: true for the player, false for the foe. Set by the two
    /// popup openers and read by PickSkinElement when a pick arrives.
    /// </summary>
    public bool editingPlayerAppearance;

    #region Public serialized fields

    [Header( "Player elements" )]
    [SerializeField]
    private TextMeshProUGUI playerName;

    [SerializeField]
    private RawImage playerPortrait;

    [SerializeField]
    private TextMeshProUGUI playerStrengthStats;

    [SerializeField]
    private TextMeshProUGUI playerEnduranceStats;

    [SerializeField]
    private TextMeshProUGUI playerSpeedStats;

    [SerializeField]
    private GameObject playerWearPanel;

    [SerializeField]
    private SkinElementButton playerGlovesButton;

    [SerializeField]
    private SkinElementButton playerPantsButton;

    [SerializeField]
    private SkinElementButton playerHairButton;

    [Header( "Foe elements" )]
    [SerializeField]
    private TextMeshProUGUI foeName;

    [SerializeField]
    private RawImage foePortrait;

    [SerializeField]
    private TextMeshProUGUI foeStrengthStats;

    [SerializeField]
    private TextMeshProUGUI foeEnduranceStats;

    [SerializeField]
    private TextMeshProUGUI foeSpeedStats;

    [SerializeField]
    private GameObject foeWearPanel;

    [SerializeField]
    private SkinElementButton foeGlovesButton;

    [SerializeField]
    private SkinElementButton foePantsButton;

    [SerializeField]
    private SkinElementButton foeHairButton;

    #endregion

    #region Non-serialized fields

    /// <summary>
    /// Portraits owned by this screen; each one is destroyed before it is replaced and again in
    /// OnDestroy.
    /// </summary>
    private RealtimePortrait playerRealtimePortrait;
    private RealtimePortrait foeRealtimePortrait;

    /// <summary>
    /// Index into availablePlayerCharacters and the gloves and pants material indices that
    /// SetUpFight applies to the player's copy.
    /// </summary>
    private int currentPlayerCharacterID;
    private int currentPlayerGlovesID;
    private int currentPlayerPantsID;

    /// <summary>
    /// Index into availableFoeCharacters and the gloves and pants material indices that SetUpFight
    /// applies to the foe's copy.
    /// </summary>
    private int currentFoeCharacterID;
    private int currentFoeGlovesID;
    private int currentFoePantsID;

    #endregion

    #region Lists

    /// <summary>
    /// The player list is a subset of the foe list, in boxer set order.
    /// </summary>
    readonly List<BoxerDefinition> availablePlayerCharacters = new List<BoxerDefinition>();
    readonly List<BoxerDefinition> availableFoeCharacters = new List<BoxerDefinition>();

    #endregion

    #region Monobehaviour callbacks

    void Start() {
        // The lists must be filled before Initialize, since the arrow handlers index into them.
        SetUpAvailableCharacters();
        Initialize();

        // The handlers ignore the pressed button's argument and only pass which side they belong
        // to.
        playerGlovesButton.OnPress += a => ShowGlovesSelectionPopup( true );
        playerPantsButton.OnPress += a => ShowPantsSelectionPopup( true );

        foeGlovesButton.OnPress += a => ShowGlovesSelectionPopup( false );
        foePantsButton.OnPress += a => ShowPantsSelectionPopup( false );

        // The scene load takes effect later in the frame, so clearing the flag after the call
        // still runs and the next Start shows the picker normally.
        if( GameManager.Instance.nextFight ) {

            WelbeVo.PriledexUnit.Ads.ShowInterstitial();

            SceneManager.LoadScene( "FightScene" );
            GameManager.Instance.nextFight = false;
        }
    }

    /// <summary>
    /// Runs when the screen object is destroyed, which follows BaseScreen.Hide once ScreenManager
    /// switches away.
    /// </summary>
    void OnDestroy() {
        if( playerRealtimePortrait != null ) {
            playerRealtimePortrait.Destroy();
        }

        if( foeRealtimePortrait != null ) {
            foeRealtimePortrait.Destroy();
        }
    }

    #endregion

    #region Button actions

    public void OnBackButtonClicked() {
        Singleton<ScreenManager>.Instance.ShowScreen<VersusModeScreen>();
    }

    public void OnContinueButtonPressed() {
        Singleton<ScreenManager>.Instance.ShowScreen<StagePickScreen>();
        // ShowScreen only hides this screen before its first wait, and a hidden screen destroys
        // itself after destructionTime, so the picks are still readable when SetUpFight runs.
        SetUpFight();
    }

    public void OnPlayerArrowButtonClicked( int direction ) {

        // With 5 characters, index 4 and direction 1 gives 0. A direction of 0 keeps the index and
        // just redraws the current character, which Initialize relies on.
        currentPlayerCharacterID = ( currentPlayerCharacterID + direction ).Mod( availablePlayerCharacters.Count );

        var boxerDefinition = availablePlayerCharacters[ currentPlayerCharacterID ];

        playerName.text = boxerDefinition.CharacterName;
        // Each stat line puts the localized label on the left and the value at 80% of the line
        // width through the TextMeshPro pos tag.
        playerStrengthStats.text = string.Format( "{0}:<pos=80%>{1}", Localization.GetString( "GUI.Label.Strength" ), boxerDefinition.Strength );
        playerEnduranceStats.text = string.Format( "{0}:<pos=80%>{1}", Localization.GetString( "GUI.Label.Endurance" ), boxerDefinition.Endurance );
        playerSpeedStats.text = string.Format( "{0}:<pos=80%>{1}", Localization.GetString( "GUI.Label.Agility" ), boxerDefinition.Agility );

        if( playerRealtimePortrait != null ) {
            playerRealtimePortrait.Destroy();
        }

        // The previous portrait is released before a new one replaces it. Changing character also
        // hides the wear panel and resets gloves and pants to the boxer's own.
        playerRealtimePortrait = boxerDefinition.CreateRealTimePortrait( 15.0f );
        playerPortrait.texture = playerRealtimePortrait.Texture;
        playerWearPanel.SetActive( false );

        currentPlayerGlovesID = boxerDefinition.GlovesMaterialIndex;
        currentPlayerPantsID = boxerDefinition.PantsMaterialIndex;
    }

    public void OnFoeArrowButtonClicked( int direction ) {

        // Same stepping as the player side, but over the full boxer list.
        currentFoeCharacterID = ( currentFoeCharacterID + direction ).Mod( availableFoeCharacters.Count );

        var boxerDefinition = availableFoeCharacters[ currentFoeCharacterID ];

        foeName.text = boxerDefinition.CharacterName;
        foeStrengthStats.text = string.Format( "{0}:<pos=80%>{1}", Localization.GetString( "GUI.Label.Strength" ), boxerDefinition.Strength );
        foeEnduranceStats.text = string.Format( "{0}:<pos=80%>{1}", Localization.GetString( "GUI.Label.Endurance" ), boxerDefinition.Endurance );
        foeSpeedStats.text = string.Format( "{0}:<pos=80%>{1}", Localization.GetString( "GUI.Label.Agility" ), boxerDefinition.Agility );

        if( foeRealtimePortrait != null ) {
            foeRealtimePortrait.Destroy();
        }

        foeRealtimePortrait = boxerDefinition.CreateRealTimePortrait( 35.0f );
        foePortrait.texture = foeRealtimePortrait.Texture;
        foeWearPanel.SetActive( false );

        currentFoeGlovesID = boxerDefinition.GlovesMaterialIndex;
        currentFoePantsID = boxerDefinition.PantsMaterialIndex;
    }

    public void ShowGlovesSelectionPopup( bool isForPlayerCharacter ) {

        // Stores, in a static field on WearButton, the Image on the first child of the object
        // currently selected in the EventSystem. A selected object with such a child must exist
        // when this runs.
        WearButton.pressedButtonImage = EventSystem.current.currentSelectedGameObject.transform.GetChild( 0 ).GetComponent<Image>(); // Ugly? Yes.

        editingPlayerAppearance = isForPlayerCharacter;

        // Each call gets a popup from PopupManager, tells it which element type to list and
        // subscribes PickSkinElement to its pick event.
        var glovesPopup = Singleton<PopupManager>.Instance.ShowPopup<SkinElementPickPopup>();
        glovesPopup.Initialize( SkinElementType.Gloves );
        glovesPopup.OnSkinElementPick += PickSkinElement;
    }

    public void ShowPantsSelectionPopup( bool isForPlayerCharacter ) {

        WearButton.pressedButtonImage = EventSystem.current.currentSelectedGameObject.transform.GetChild( 0 ).GetComponent<Image>(); // Ugly? Yes.

        editingPlayerAppearance = isForPlayerCharacter;

        var pantsPopup = Singleton<PopupManager>.Instance.ShowPopup<SkinElementPickPopup>();
        pantsPopup.Initialize( SkinElementType.Pants );
        pantsPopup.OnSkinElementPick += PickSkinElement;
    }

    #endregion

    #region Initialization

    private void Initialize() {

        // The foe steps forward from index 0, so it starts on the second boxer, or on the first
        // when only one exists since (0+1) mod 1 is 0. The player stays on the first available
        // boxer. Both calls also load the boxers' own wear.
        OnFoeArrowButtonClicked( 1 );
        OnPlayerArrowButtonClicked( 0 );
    }

    #endregion

    #region Event subscription callbacks

    /// <summary>
    /// Applies a pick from a wear popup to the side recorded in editingPlayerAppearance. Player
    /// gloves and pants also go to saved data, while foe picks live only in this screen's fields.
    /// Hair picks change nothing here.
    /// </summary>
    void PickSkinElement( SkinElementType skinElementType, int selectedIdentifier ) {

        switch( skinElementType ) {
            case SkinElementType.Gloves:
                if( editingPlayerAppearance ) {
                    currentPlayerGlovesID = selectedIdentifier;
                    OWDataStorage.Instance.SavedData.equippedGlovesIdentifier = selectedIdentifier;
                }
                else {
                    currentFoeGlovesID = selectedIdentifier;
                }
                break;

            case SkinElementType.HairColor:
                break;

            case SkinElementType.HairStyle:
                break;

            case SkinElementType.Pants:
                if( editingPlayerAppearance ) {
                    currentPlayerPantsID = selectedIdentifier;
                    OWDataStorage.Instance.SavedData.equippedPantsIdentifier = selectedIdentifier;
                }
                else {
                    currentFoePantsID = selectedIdentifier;
                }
                break;
        }

        // The player's pick is the career boxer's equipped wear in every mode.
        if( editingPlayerAppearance ) {
            OWDataStorage.Instance.Save();
        }
    }

    #endregion

    #region Setup methods

    /// <summary>
    /// Rebuilds both lists from the boxer set. A boxer flagged as a career character is always
    /// pickable by the player, and others need to be unlocked in saved data. Every boxer can be a
    /// foe.
    /// </summary>
    private void SetUpAvailableCharacters() {

        availableFoeCharacters.Clear();
        availablePlayerCharacters.Clear();

        BoxerSet boxerSet = GameManager.Get<BoxerManager>().boxerSet;

        OWPersistentData pd = OWDataStorage.Instance.SavedData;

        foreach( var boxer in boxerSet.Boxers ) {

            if( boxer.BoxerDefinition.IsCareerCharacter || pd.IsCharacterUnlocked( boxer.Identifier ) ) {
                availablePlayerCharacters.Add( boxer.BoxerDefinition );
            }

            availableFoeCharacters.Add( boxer.BoxerDefinition );
        }

        // These zeros are overwritten by Initialize, which applies each chosen boxer's own
        // material indices.
        currentFoeGlovesID = 0;
        currentFoePantsID = 0;

        currentPlayerGlovesID = 0;
        currentPlayerPantsID = 0;
    }

    /// <summary>
    /// Passes the current picks to FightManager through its static fields for a versus fight. Each
    /// side gets a copy of its definition wearing the chosen gloves and pants for this fight.
    /// </summary>
    private void SetUpFight() {
        // Both indices come from the arrow handlers, so they are already within each list's range.
        FightManager.enemy = Instantiate( availableFoeCharacters[ currentFoeCharacterID ] );
        FightManager.enemy.GlovesMaterialIndex = currentFoeGlovesID;
        FightManager.enemy.PantsMaterialIndex = currentFoePantsID;
        FightManager.player = Instantiate( availablePlayerCharacters[ currentPlayerCharacterID ] );
        FightManager.player.GlovesMaterialIndex = currentPlayerGlovesID;
        FightManager.player.PantsMaterialIndex = currentPlayerPantsID;
        FightManager.fightType = FightType.Versus;
    }

    #endregion
}
