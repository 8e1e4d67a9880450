/*
 * Plays fights and the screens around them. StartFight loads MainMenu so content is ready, sets
 * the static FightManager player, enemy, stage and fight type, and loads the fight scene. It stops
 * the CPU unless asked to keep it, so most tests drive both boxers directly. Hits are dealt
 * through ReceiveHit with the attacker's left move set to a jab, and the player acts through
 * PlayerInputs, simulated touches and keys. Results are read from named children of the battle
 * GUI, inactive ones included.
 */
using System.Linq;
using ComboSystem;
using TMPro;
using UnityEngine;
using Xunit;

public class FightTests : Game
{
    /// <summary>MainMenu loads the content, then a fight of the career boxer against boxer 1 (strength 2) on stage 0.</summary>
    static CustomBattleGUI StartFight(FightType type = FightType.Versus, bool cpu = false)
    {
        // The static fight settings are filled from the loaded boxer set and stage 0 before the
        // fight scene reads them.
        Load("MainMenu", 2f);
        var boxers = GameManager.Get<BoxerManager>().boxerSet.Boxers;
        FightManager.player = boxers[0].BoxerDefinition;
        FightManager.enemy = boxers[1].BoxerDefinition;
        FightManager.stage = GameManager.Get<StageManager>().GetGameStage(0).StageInfo;
        FightManager.fightType = type;
        Load("FightScene", 0.1f);
        // Stopping the CPU leaves the enemy idle, so the test controls every hit.
        if (!cpu) Newest<CPUInputs>().StopCpu();
        return Newest<CustomBattleGUI>();
    }

    /// <summary>
    /// Searches inactive children too, so hidden result panels are found; when names repeat, the
    /// last match wins.
    /// </summary>
    static GameObject Child(Component root, string name) =>
        root.GetComponentsInChildren<Transform>(true).Last(t => t.name == name).gameObject;

    static string Text(Component root, string name) => Child(root, name).GetComponent<TextMeshProUGUI>().text;

    static void Press(Component root, string name)
    {
        EngineHost.Press(Child(root, name));
        EngineHost.Frame();
    }

    /// <summary>
    /// Mutates the attacker's current left move into its jab and returns it as the incoming attack
    /// for ReceiveHit.
    /// </summary>
    static AttackMove Jab(Character attacker)
    {
        var move = attacker.Attack.CurrentLeftAttack;
        move.CurrentAttackType = move.JabInfo;
        return move;
    }

    [Fact]
    public void VersusFightFromTheHubEndsInADecisionWithRewardsAndReturnsToThePick()
    {
        Load("MainMenu", 2f);
        ScreenManager.Instance.ShowScreen<VersusModeScreen>();
        EngineHost.Advance(1f);
        Call("VersusModeScreen", "OnArcadeModeButtonClicked");
        EngineHost.Advance(1f);
        var pick = Newest<ArcadeModeCharacterPickScreen>();
        // Steps the foe two places back with the arrow handler, landing on the foe the next assert
        // names.
        Call("ArcadeModeCharacterPickScreen", "OnFoeArrowButtonClicked", "-2");
        Assert.Equal("Bruno Costa", Text(pick, "foeName"));
        Call("ArcadeModeCharacterPickScreen", "OnContinueButtonPressed");
        EngineHost.Advance(1f);
        // Picks the first stage shown; continue then starts the fight.
        Press(Newest<StagePickScreen>(), "StageDisplay(Clone)");
        Call("StagePickScreen", "OnContinueButtonClicked");
        EngineHost.Advance(0.5f);
        // Starting costs one energy, so 10 becomes 9; the stage-pick test with no stage picked
        // keeps 10.
        Assert.Equal(9, Saved.currentEnergy);
        Assert.Equal("Bruno Costa", FightManager.enemy.CharacterName);

        // The idle player takes the CPU's punches until a knockout or the end of the third round.
        var gui = Newest<CustomBattleGUI>();
        int experience = Saved.strengthExperience;
        // Runs up to 150 s of fight in 0.1 s steps until the result panel shows, then one more
        // second for it to settle.
        for (int i = 0; i < 150 && !gui.BattleStats.gameObject.activeSelf; i++) EngineHost.Advance(1f, 0.1f);
        EngineHost.Advance(1f, 0.1f);
        Assert.True(Child(gui.BattleStats, "lose").activeSelf);
        Assert.False(Child(gui.BattleStats, "win").activeSelf);
        // The CPU's punches landed and the idle player lost.
        Assert.True(gui.Player.Health.CurrentHealth < 200f);

        // The video button grants a reward popup; going back to the menu credits 50 money and 10
        // strength experience and returns to the character pick.
        Press(gui.BattleStats, "videoButton");
        Assert.NotNull(Newest<RewardReceivedPopup>());
        Press(gui.BattleStats, "FightMenuButton");
        EngineHost.Advance(3f);
        Assert.Equal(50, Saved.currentMoney);
        Assert.Equal(experience + 10, Saved.strengthExperience);
        Assert.IsType<ArcadeModeCharacterPickScreen>(ScreenManager.Instance.CurrentScreen);
    }

    [Fact]
    public void LockedGlovesAreBoughtWithMoneyOrOfferMoney()
    {
        Load("MainMenu", 2f);
        ScreenManager.Instance.ShowScreen<ArcadeModeCharacterPickScreen>();
        EngineHost.Advance(1f);
        Press(Newest<ArcadeModeCharacterPickScreen>(), "playerGlovesButton");
        var picker = Newest<SkinElementPickPopup>();
        Press(picker, "SkinElementButton(Clone)");
        // Gloves cost 600 and the player cannot pay, so accepting offers 100 for a video and the
        // picker closes.
        Assert.Equal("600", Text(Newest<BuyItemPopup>(), "priceText"));
        Press(Newest<BuyItemPopup>(), "acceptButton");
        Assert.Equal("+100", Text(Newest<NotEnoughOfResourcePopup>(), "videoAmountText"));
        EngineHost.Advance(1f);
        Assert.Null(Newest<SkinElementPickPopup>());

        // Pants cost 800; money is raised from 700 to 900 before accepting, which leaves 100, and
        // pants 15 are picked and unlocked.
        Saved.currentMoney = 700;
        Press(Newest<ArcadeModeCharacterPickScreen>(), "playerPantsButton");
        picker = Newest<SkinElementPickPopup>();
        int picked = -1;
        picker.OnSkinElementPick += (type, identifier) => picked = identifier;
        Press(picker, "SkinElementButton(Clone)");
        Assert.Equal("800", Text(Newest<BuyItemPopup>(), "priceText"));
        Saved.currentMoney = 900;
        Press(Newest<BuyItemPopup>(), "acceptButton");
        Assert.Equal(100, Saved.currentMoney);
        Assert.Equal(15, picked);
        Assert.Contains(15, Saved.unlockedPants);
    }

    [Fact]
    public void PickedGlovesAndPantsDressBothBoxersAndThePlayersPickIsSaved()
    {
        Load("MainMenu", 2f);
        // With gloves 11 and pants 15 unlocked, the first skin button in each picker puts them on,
        // as the asserts below show.
        Saved.unlockedGloves = new[] { 0, 11 };
        Saved.unlockedPants = new[] { 0, 15 };
        ScreenManager.Instance.ShowScreen<ArcadeModeCharacterPickScreen>();
        EngineHost.Advance(1f);
        foreach (var button in new[] { "playerGlovesButton", "playerPantsButton", "foePantsButton" })
        {
            Press(Newest<ArcadeModeCharacterPickScreen>(), button);
            Press(Newest<SkinElementPickPopup>(), "SkinElementButton(Clone)");
            EngineHost.Advance(1f);
        }
        Call("ArcadeModeCharacterPickScreen", "OnContinueButtonPressed");
        EngineHost.Advance(1f);
        Press(Newest<StagePickScreen>(), "StageDisplay(Clone)");
        Call("StagePickScreen", "OnContinueButtonClicked");
        EngineHost.Advance(0.5f);
        var instantiator = Newest<CharacterInstantiator>();
        // Name of the first material on the named part's renderer.
        string Worn(Character boxer, string part) => Child(boxer, part).GetComponent<MeshRenderer>().sharedMaterials[0].name;
        Assert.Equal("Gloves_11 Pants_15", Worn(instantiator.PlayerCharacter, "gloves") + " " + Worn(instantiator.PlayerCharacter, "pants"));
        // The foe keeps its own gloves where nothing was picked.
        Assert.Equal("Gloves_01 Pants_15", Worn(instantiator.FoeCharacter, "gloves") + " " + Worn(instantiator.FoeCharacter, "pants"));
        // Reloading the save shows the player's picks were stored.
        OWDataStorage.Instance.Load();
        Assert.Equal(11, Saved.equippedGlovesIdentifier);
        Assert.Equal(15, Saved.equippedPantsIdentifier);
    }

    [Fact]
    public void StagePickWithoutEnergyOffersEnergyAndStays()
    {
        Load("MainMenu", 2f);
        // With no energy, continue offers 2 energy for a video and the scene stays MainMenu.
        Saved.currentEnergy = 0;
        ScreenManager.Instance.ShowScreen<StagePickScreen>();
        EngineHost.Advance(1f);
        Call("StagePickScreen", "OnContinueButtonClicked");
        Assert.Equal("+2", Text(Newest<NotEnoughOfResourcePopup>(), "videoAmountText"));
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(FightType.Versus, 0, 7)]
    [InlineData(FightType.Survival, 5, 8)]
    public void HitsLowerHealthBlocksAbsorbAndKnockdownComesAtTheThreshold(FightType type, int survivalIndex, int hitsToKnockDown)
    {
        // The survival index is saved before the fight so the fight scene reads it.
        OWDataStorage.Instance.Load();
        Saved.survivalCombatIndex = survivalIndex;
        OWDataStorage.Instance.Save();
        var gui = StartFight(type);
        var player = gui.Player;
        Assert.Equal(200f, player.Health.CurrentHealth);

        // A blocked jab still costs 2, taking 200 to 198, and the block label shows.
        Newest<PlayerInputs>().SendBlockStartInput();
        player.ReceiveHit(Jab(gui.Enemy));
        Assert.Equal(198f, player.Health.CurrentHealth);
        Assert.Equal("HIT BLOCKED!", Text(gui, "player1Block"));
        Newest<PlayerInputs>().SendBlockEndInput();

        // Each unblocked jab costs 8; one hit short of the threshold the player is only staggered,
        // and the last hit knocks down. Versus: 198 minus 7 times 8 is 142; survival at index 5:
        // 198 minus 8 times 8 is 134.
        for (int hit = 1; hit < hitsToKnockDown; hit++) player.ReceiveHit(Jab(gui.Enemy));
        Assert.False(player.IsKO);
        Assert.True(player.IsReceivingHit);
        player.ReceiveHit(Jab(gui.Enemy));
        Assert.True(player.IsKO);
        Assert.Equal(198f - 8f * hitsToKnockDown, player.Health.CurrentHealth);
        // The knockdown is counted once in the round's record.
        Assert.Equal(1, FightManager.currentRound.playerKOnumber);
    }

    [Fact]
    public void TheFoesHitReactionEndsSoTheCpuMovesAgain()
    {
        var gui = StartFight();
        // One second is enough for the foe's hit reaction to end.
        gui.Enemy.ReceiveHit(Jab(gui.Player));
        Assert.True(gui.Enemy.IsReceivingHit);
        EngineHost.Advance(1f);
        Assert.False(gui.Enemy.IsReceivingHit);
    }

    [Theory]
    [InlineData(10, false)]
    [InlineData(11, true)]
    public void PointsDecideOnHealthAndTwiceTheHitsAndATieLoses(int playerHits, bool playerWins)
    {
        var gui = StartFight();
        // Score is health plus twice the successful hits: 100 + 2 × 10 = 120 ties the enemy's 120
        // and loses, while 11 hits give 122 and win.
        FightManager.currentRound.playerHealth = 100;
        FightManager.currentRound.playerSuccessHits = playerHits;
        FightManager.currentRound.enemyHealth = 120;
        FightManager.currentRound.enemySuccessHits = 0;
        Newest<FightManager>().EndFightByRounds();
        EngineHost.Advance(0.6f);
        Assert.Equal(playerWins, Child(gui.BattleStats, "win").activeSelf);
        Assert.Equal(!playerWins, Child(gui.BattleStats, "lose").activeSelf);
        // The player's input component is gone once the fight has ended.
        Assert.Null(Newest<PlayerInputs>());
    }

    [Fact]
    public void KnockdownCountsAndTapsGetThePlayerUp()
    {
        var gui = StartFight();
        gui.Player.ForceKO();
        // Just past one second into the knockdown, the count shows 1 and the joystick zone is off.
        EngineHost.Advance(1.05f);
        Assert.Equal("1", Text(gui, "countDownText"));
        Assert.False(ZenbetorInput.IsJoystickZoneEnabled);
        // With one knockdown and the count at 1, (4 + 2 * 1) * 2 = 12 taps are needed.
        for (int tap = 0; tap < 11; tap++) Press(gui, "PlayerKO");
        Assert.True(gui.Player.IsKO);
        // The last needed tap gets the player up on the next frame and brings back the joystick
        // and the input component.
        Press(gui, "PlayerKO");
        EngineHost.Frame();
        Assert.False(gui.Player.IsKO);
        Assert.True(ZenbetorInput.IsJoystickZoneEnabled);
        Assert.True(gui.joystick.gameObject.activeSelf);
        Assert.NotNull(Newest<PlayerInputs>());

        // A second knockdown left alone is counted out to K.O., with the count spoken up to ten.
        gui.Player.ForceKO();
        // 12 s in 0.05 s steps runs the count out.
        EngineHost.Advance(12f, 0.05f);
        Assert.Equal("K.O.", Text(gui, "countDownText"));
        Assert.True(Child(gui.BattleStats, "lose").activeSelf);
    }

    [Fact]
    public void HitsTakenWhileDownDoNotLetALaterBlockedHitKnockDown()
    {
        var gui = StartFight();
        var player = gui.Player;
        player.ForceKO();
        // Seven jabs land while the player is down and six taps get them up; a blocked jab after
        // that must not knock the player down.
        for (int hit = 0; hit < 7; hit++) player.ReceiveHit(Jab(gui.Enemy));
        for (int tap = 0; tap < 6; tap++) Press(gui, "PlayerKO");
        EngineHost.Frame();
        Assert.False(player.IsKO);
        Newest<PlayerInputs>().SendBlockStartInput();
        player.ReceiveHit(Jab(gui.Enemy));
        Assert.False(player.IsKO);
    }

    [Fact]
    public void AComboKeepsItsFollowUpsAfterTheEarlierAttacksWindowCloses()
    {
        var gui = StartFight();
        Newest<PlayerInputs>().SendAttackInput(AttackSide.Right, AttackType.Jab);
        EngineHost.Advance(0.3f);
        Newest<PlayerInputs>().SendAttackInput(AttackSide.Left, AttackType.Jab);
        // The first jab's combo window ends at 0.69 s, the second's at 0.99 s.
        EngineHost.Advance(0.45f);
        // At 0.75 s the first jab's window has closed, yet the combo still reaches step 3 on the
        // right.
        Assert.Equal(3, gui.Player.Attack.CurrentRightAttack.ComboStep);
    }

    [Fact]
    public void GesturesAndKeysBecomeAttacksBlocksDodgesAndMoves()
    {
        var gui = StartFight();
        var player = gui.Player;
        // A tap lands at (1200, 500); a swipe starts there and moves by the given offset before
        // lifting.
        void Tap() { EngineHost.TouchBegin(0, new Vector2(1200, 500)); EngineHost.Frame(); EngineHost.TouchEnd(0); EngineHost.Frame(); }
        void Swipe(float dx, float dy)
        {
            EngineHost.TouchBegin(0, new Vector2(1200, 500));
            EngineHost.Frame();
            EngineHost.TouchMove(0, new Vector2(1200 + dx, 500 + dy));
            EngineHost.Frame();
            EngineHost.TouchEnd(0);
            EngineHost.Frame();
        }
        void Thrown(AttackSide side, AttackType type)
        {
            Assert.Equal(side, player.Attack.LastSkill.AttackSide);
            Assert.Equal(type, player.Attack.LastSkill.AttackType);
            // Each check waits 0.6 s so the next input starts fresh.
            EngineHost.Advance(0.6f);
        }

        // Taps alternate right and left jabs; a swipe up is a right uppercut, left a right hook,
        // right a left hook, and the up arrow a right uppercut, six attacks in all.
        Tap(); Thrown(AttackSide.Right, AttackType.Jab);
        Tap(); Thrown(AttackSide.Left, AttackType.Jab);
        Swipe(0, 200); Thrown(AttackSide.Right, AttackType.Uppercut);
        Swipe(-200, 0); Thrown(AttackSide.Right, AttackType.Hook);
        Swipe(200, 0); Thrown(AttackSide.Left, AttackType.Hook);
        EngineHost.KeyDown(KeyCode.UpArrow); EngineHost.Frame(); EngineHost.KeyUp(KeyCode.UpArrow);
        Thrown(AttackSide.Right, AttackType.Uppercut);
        Assert.Equal(6, FightManager.currentRound.playerTotalHits);

        // A tap followed by a held touch blocks until the touch is released.
        Tap();
        EngineHost.TouchBegin(0, new Vector2(1200, 500));
        EngineHost.Frame();
        Assert.True(player.IsBlocking);
        EngineHost.TouchEnd(0);
        EngineHost.Advance(0.6f);
        Assert.False(player.IsBlocking);

        // Swiping down moves the player back by more than 0.3 within half a second.
        float z = player.transform.position.z;
        Swipe(0, -200);
        EngineHost.Advance(0.5f);
        Assert.True(player.transform.position.z < z - 0.3f);

        // The stick in the lower left corner walks toward the foe; during a knockdown the corner is a plain tap.
        z = player.transform.position.z;
        // A second finger in the corner pushed up by 200 px gives full forward input and walks the
        // player forward.
        EngineHost.TouchBegin(1, new Vector2(200, 200));
        EngineHost.Frame();
        EngineHost.TouchMove(1, new Vector2(200, 400));
        EngineHost.Advance(0.5f);
        Assert.Equal(1f, Newest<ZenbetorInput>().JoystickValue.y, 3);
        Assert.True(player.transform.position.z > z + 0.3f);
        EngineHost.TouchEnd(1);
        EngineHost.Frame();
        Assert.False(Newest<ZenbetorInput>().IsJoystickActive);
    }

    [Fact]
    public void CpuWalksInFromAfarPunchesUpCloseAndBacksOffWhenTired()
    {
        // Keeps the CPU running with high aggressivity, full stubbornness and no competitiveness.
        var gui = StartFight(cpu: true);
        var cpu = Newest<CPUInputs>();
        cpu.aggresivityLevel = 5f;
        cpu.stubbornness = 1f;
        cpu.competitiveness = 0f;
        // The first stance change comes after timeBetweenStateChange; from then on the rested CPU attacks.
        for (int i = 0; i < 140; i++)
        {
            // Stamina is refilled on every one of 140 frames of 0.05 s, 7 s in all.
            gui.Enemy.Stamina.SetStamina(100f);
            EngineHost.Frame(0.05f);
        }
        float Distance() => Vector3.Distance(gui.Player.transform.position, gui.Enemy.transform.position);
        var instantiator = Newest<CharacterInstantiator>();
        // From the start positions it throws nothing in the first second and is within 2.5 of the
        // player after the next.
        instantiator.CharactersReposition();
        int thrown = FightManager.currentRound.enemyTotalHits;
        EngineHost.Advance(1f);
        Assert.Equal(thrown, FightManager.currentRound.enemyTotalHits);
        EngineHost.Advance(1f);
        Assert.True(Distance() < 2.5f);

        instantiator.CharactersReposition();
        // Placed close at z -0.7, it lands punches within a second.
        gui.Enemy.transform.position = new Vector3(0f, 0f, -0.7f);
        thrown = FightManager.currentRound.enemyTotalHits;
        EngineHost.Advance(1f);
        Assert.True(FightManager.currentRound.enemyTotalHits > thrown);

        instantiator.CharactersReposition();
        gui.Enemy.transform.position = new Vector3(0f, 0f, -0.7f);
        // Low stamina turns the next stance pick into disengaging: it backs away.
        for (int i = 0; i < 140; i++)
        {
            // With stamina held at zero for 7 s, it ends up more than 1.2 away.
            gui.Enemy.Stamina.SetStamina(0f);
            EngineHost.Frame(0.05f);
        }
        Assert.True(Distance() > 1.2f);
    }

    [Fact]
    public void StagePickContinueWaitsForAPickedStage()
    {
        Load("MainMenu", 2f);
        ScreenManager.Instance.ShowScreen<StagePickScreen>();
        EngineHost.Advance(1f);
        // No stage has been picked, so continue neither changes the scene nor spends energy.
        Call("StagePickScreen", "OnContinueButtonClicked");
        EngineHost.Advance(0.5f);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(10, Saved.currentEnergy);
    }

    [Fact]
    public void CpuPicksItsStanceOnTimeAndLetsGoOfABlockWhenStopped()
    {
        var gui = StartFight(cpu: true);
        var cpu = Newest<CPUInputs>();
        // A text component gives the CPU somewhere to write its state.
        cpu.debugText = new GameObject("debug").AddComponent<UnityEngine.UI.Text>();
        cpu.aggresivityLevel = 5f;
        cpu.stubbornness = 1f;
        cpu.competitiveness = 0f;
        // The stance is picked again every 0.3 s, however few actions that leaves room for.
        EngineHost.Advance(1f);
        Assert.Contains("Current stance: Attacking", cpu.debugText.text);

        // Negative aggressivity and full block weight make the close enemy block; stopping the CPU
        // lets go of the block within a second.
        cpu.aggresivityLevel = -5f;
        cpu.blockWeight = 1f;
        gui.Enemy.transform.position = new Vector3(0f, 0f, -0.7f);
        for (int i = 0; i < 120 && !gui.Enemy.IsBlocking; i++) EngineHost.Frame();
        Assert.True(gui.Enemy.IsBlocking);
        cpu.StopCpu();
        EngineHost.Advance(1f);
        Assert.False(gui.Enemy.IsBlocking);
    }
}
