/*
 * Holds a player's saved game state as a serializable object and keeps the rules that change it:
 * unlocking items, daily reward and experience penalty timers, training experience, and building
 * story chapter fights. OWSerializer converts any object to and from XML bytes for a given type,
 * and reads with DTD processing prohibited. OWSettings is a ScriptableObject that holds the PHP
 * folder URL used by the login coroutines.
 */
using WelbeVo;
using Extensions.System;
using Extensions.System.Colections;
using System;
using System.Collections.Generic;

[Serializable]
public class OWPersistentData : IStorageData
{
    public string currentLanguage;
    public bool isMusicOn;
    public bool isSoundOn;
    public bool isVibrationEnabled;
    public string playerCharacterName;
    public int currentMoney;
    public int currentMedikits;
    public bool isGameConfiguredFirstTime;
    public bool isGameRated;
    public bool isTutorialDone;
    public int[] unlockedCharacters;
    public int[] unlockedGloves;
    public int[] unlockedPants;
    public int equippedGlovesIdentifier;
    public int equippedHairColorIdentifier;
    public int equippedHairStyleIdentifier;
    public int equippedPantsIdentifier;
    public long lastTimeStamp;
    public long lastDailyRewardTimeStamp;
    public long lastExpiriencePenaltyTimeStamp;
    public int currentEnergy;
    public int remainingSecondsForEnergyRefill;
    public bool[] achievementUnlocked;
    public bool isNoAdvertisementsPurchased;
    public int strengthExperience;
    public int enduranceExperience;
    public int agilityExperience;
    public int availableStrengthTrainings;
    public int availableAgilityTrainings;
    public int availableEnduranceTrainings;
    public int totalSitUps;
    public int totalBoxingBagHits;
    public int totalRunningTaps;
    public int bestBoxingBagScore;
    public int bestSitUpsScore;
    public int bestRunningScore;
    public ScriptedFight[] survivalFights;
    public int survivalCombatIndex;
    public int survivalHealth;
    public int bestSurvivalCombatIndex;
    public int prestige;
    public ScriptedFight[] storyFights;
    public int storyChapterIndex;
    public int storyCombatIndex;
    public int storyHealth;

    /// <summary>
    /// Defaults for a new save: 10 energy, 600 seconds (10 minutes) to refill, 3 medikits, 25
    /// experience in each stat, 100 health in both modes, and empty fight and achievement arrays.
    /// </summary>
    public OWPersistentData()
    {
        currentLanguage = "en";
        isMusicOn = true;
        isSoundOn = true;
        isVibrationEnabled = true;
        playerCharacterName = string.Empty;
        currentMoney = 0;
        currentMedikits = 3;
        isGameConfiguredFirstTime = false;
        isGameRated = false;
        isTutorialDone = false;
        // An int[1] holds a single 0, so identifier 0 counts as unlocked from the start and is
        // included in every unlock count below.
        unlockedCharacters = new int[1];
        unlockedGloves = new int[1];
        unlockedPants = new int[1];
        equippedGlovesIdentifier = 0;
        equippedHairColorIdentifier = 0;
        equippedHairStyleIdentifier = 1;
        equippedPantsIdentifier = 0;
        lastTimeStamp = 0;
        lastDailyRewardTimeStamp = 0;
        lastExpiriencePenaltyTimeStamp = 0;
        currentEnergy = 10;
        remainingSecondsForEnergyRefill = 600;
        achievementUnlocked = new bool[0];
        isNoAdvertisementsPurchased = false;
        strengthExperience = 25;
        enduranceExperience = 25;
        agilityExperience = 25;
        survivalFights = new ScriptedFight[0];
        survivalCombatIndex = 0;
        survivalHealth = 100;
        bestSurvivalCombatIndex = 0;
        storyFights = new ScriptedFight[0];
        prestige = 0;
        storyChapterIndex = 0;
        storyCombatIndex = 0;
        storyHealth = 100;
    }

    // LOGIC -------------------------------------------------------------------------------------
    internal bool IsCharacterUnlocked(int identifier) => Array.Exists(unlockedCharacters, i => i == identifier);
    internal bool IsGlovesIdentifierUnlocked(int identifier) => Array.Exists(unlockedGloves, i => i == identifier);
    internal bool IsPantsIdentifierUnlocked(int identifier) => Array.Exists(unlockedPants, i => i == identifier);
    /// <summary>
    /// Appends the identifier only if it is not already present, so repeated calls add no
    /// duplicates; Array.Resize copies the array into one that is one slot longer.
    /// </summary>
    internal void UnlockCharacter(int identifier)
    {
        if (!IsCharacterUnlocked(identifier))
        {
            Array.Resize(ref unlockedCharacters, unlockedCharacters.Length + 1);
            unlockedCharacters[unlockedCharacters.Length - 1] = identifier;
            // Because of the starting 0 entry, with BoxerCount 10 the achievement fires once the
            // array holds 9 identifiers, and it fires again on each later new unlock.
            if (unlockedCharacters.Length >= GameManager.Get<BoxerManager>().BoxerCount - 1)
            {
                PriledexUnit.Achievements.Current.UnlockAchievement("ACHIEVEMENT_ID_ALL_CHARACTERS");
            }
        }
    }

    internal void UnlockGloves(int identifier)
    {
        if (!IsGlovesIdentifierUnlocked(identifier))
        {
            Array.Resize(ref unlockedGloves, unlockedGloves.Length + 1);
            unlockedGloves[unlockedGloves.Length - 1] = identifier;
            // Twelve entries, including the starting 0, means eleven gloves added after the
            // default.
            if (unlockedGloves.Length >= 12)
            {
                PriledexUnit.Achievements.Current.UnlockAchievement("ACHIEVEMENT_ID_GLOVES_COLLECTION");
            }
        }
    }

    internal void UnlockPants(int identifier)
    {
        if (!IsPantsIdentifierUnlocked(identifier))
        {
            Array.Resize(ref unlockedPants, unlockedPants.Length + 1);
            unlockedPants[unlockedPants.Length - 1] = identifier;
            if (unlockedPants.Length >= 16)
            {
                PriledexUnit.Achievements.Current.UnlockAchievement("ACHIEVEMENT_ID_PANTS_COLLECTION");
            }
        }
    }

    /// <summary>
    /// 86400000 ms is 24 hours. Because the stored timestamp starts at 0, the first call always
    /// passes the check: trainings become 3 each and experience drops from 25 to 15. A gap of
    /// several days still applies only one decay, and the window restarts at the current time.
    /// </summary>
    internal void CheckTimeForExperiencePenalty()
    {
        // Refreshes lastTimeStamp on every call, even when no penalty applies.
        lastTimeStamp = DateTime.UtcNow.ToUnixMillisecs();
        if (lastTimeStamp - lastExpiriencePenaltyTimeStamp > 86400000)
        {
            lastExpiriencePenaltyTimeStamp = lastTimeStamp;
            RechargeAvailableTrainings();
            DecayStats();
        }
    }

    internal bool IsDailyRewardAvailable()
    {
        lastTimeStamp = DateTime.UtcNow.ToUnixMillisecs();
        // The 24-hour comparison is strict, so the reward opens only after more than a full day
        // since it was last consumed.
        return lastTimeStamp - lastDailyRewardTimeStamp > 86400000;
    }

    internal void ConsumeDailyReward()
    {
        lastTimeStamp = DateTime.UtcNow.ToUnixMillisecs();
        lastDailyRewardTimeStamp = lastTimeStamp;
    }

    internal TimeSpan GetRemainingTimeToDailyReward()
    {
        lastTimeStamp = DateTime.UtcNow.ToUnixMillisecs();
        // For example, a reward consumed at T and checked at T + 20 h leaves 4 h; once the time
        // has passed, the negative result is returned as zero.
        long timeLeft = lastDailyRewardTimeStamp + 86400000 - lastTimeStamp;
        return TimeSpan.FromMilliseconds(timeLeft > 0 ? timeLeft : 0);
    }

    /// <summary>
    /// A TrainingType not listed here leaves all experience unchanged.
    /// </summary>
    internal void AddTrainingExperience(TrainingType trainingType, int points)
    {
        switch (trainingType)
        {
            case TrainingType.Strength:
                strengthExperience += points;
                break;
            case TrainingType.Endurance:
                enduranceExperience += points;
                break;
            case TrainingType.Agility:
                agilityExperience += points;
                break;
        }
    }

    private void RechargeAvailableTrainings()
    {
        availableStrengthTrainings = 3;
        availableAgilityTrainings = 3;
        availableEnduranceTrainings = 3;
    }

    /// <summary>
    /// Each stat first loses 10 (25 → 15 → 5 → -5) and is then passed through ClampToPositive.
    /// </summary>
    private void DecayStats()
    {
        strengthExperience -= 10;
        agilityExperience -= 10;
        enduranceExperience -= 10;
        strengthExperience = strengthExperience.ClampToPositive();
        agilityExperience = agilityExperience.ClampToPositive();
        enduranceExperience = enduranceExperience.ClampToPositive();
    }

    /// <summary>
    /// With the defaults (one entry in each unlock array, 0 money, 3 medikits) this is 2000 + 100 +
    /// 100 + 0 + 1.5 = 2201.5.
    /// </summary>
    public float WorthValue => unlockedCharacters.Length * 2000f + unlockedGloves.Length * 100f + unlockedPants.Length * 100f + currentMoney + currentMedikits * 0.5f;

    /// <summary>
    /// A winner of 1 marks a fight the player won. TrueForAll returns true for an empty array, so a
    /// chapter with no fights counts as completed.
    /// </summary>
    internal bool IsStoryChapterCompletedSuccessfully()
    {
        return Array.TrueForAll(storyFights, fight => fight.winner == 1);
    }

    internal bool IsStoryChapterFailed()
    {
        // A winner of 2 in any fight fails the chapter, whatever the other results are.
        return Array.Exists(storyFights, fight => fight.winner == 2);
    }

    internal int GetCurrentFoeIdentifier()
    {
        // Returns the foe of the first fight, in array order, whose winner is still 0.
        return Array.Find(storyFights, fight => fight.winner == 0).foeCharacterIdentifier;
    }

    /// <summary>
    /// Each of the five slots gets one distinct opponent, with the stage set to the current
    /// storyChapterIndex.
    /// </summary>
    internal void GenerateNewStoryChapterFights()
    {
        int[] opponentIdentifiers = GenerateOpponentIdentifiers();
        storyFights = new ScriptedFight[5];
        for (int i = 0; i < opponentIdentifiers.Length; i++)
        {
            storyFights[i] = CreateStoryScriptedFight(opponentIdentifiers[i], storyChapterIndex);
        }
    }

    private ScriptedFight CreateStoryScriptedFight(int foeIdentifier, int stageIdentifier)
    {
        // Takes championshipLevel from the prestige of the save held by OWDataStorage, not from
        // this object's prestige field.
        return new ScriptedFight
        {
            championshipLevel = OWDataStorage.Instance.SavedData.prestige,
            stageIdentifier = stageIdentifier,
            playerCharacterIdentifier = 0,
            foeCharacterIdentifier = foeIdentifier,
            winner = 0
        };
    }

    private int[] GenerateOpponentIdentifiers()
    {
        // Starting with five zeros makes the duplicate check true, so the loop draws at least
        // once. Any repeat discards all five values and draws them again.
        var identifiers = new List<int>(5) { 0, 0, 0, 0, 0 };
        while (identifiers.ContainsDuplicates())
        {
            identifiers.Clear();
            // UnityEngine.Random.Range with ints excludes its upper bound. With prestige 0 the
            // five ranges are 1–5, 3–7, 5–9, 7–11 and 9–13. These ranges overlap, which is why the
            // whole set can repeat until all values differ. Higher prestige raises only the upper
            // bounds, and ClampTo holds them within 20.
            identifiers.Add(UnityEngine.Random.Range(1, (6 + prestige).ClampTo(1, 20)));
            identifiers.Add(UnityEngine.Random.Range(3, (8 + prestige).ClampTo(1, 20)));
            identifiers.Add(UnityEngine.Random.Range(5, (10 + prestige).ClampTo(1, 20)));
            identifiers.Add(UnityEngine.Random.Range(7, (12 + prestige).ClampTo(1, 20)));
            identifiers.Add(UnityEngine.Random.Range(9, (14 + prestige).ClampTo(1, 20)));
        }
        return identifiers.ToArray();
    }

    /// <summary>
    /// Builds a chapter with four fights won and a fifth pending against foe 5, so
    /// GetCurrentFoeIdentifier returns 5 and neither the completed nor the failed check holds.
    /// stageIdentifier is left at its default.
    /// </summary>
    internal void SetChampionshipAlmostFinishedState()
    {
        storyFights = new ScriptedFight[]
        {
            new ScriptedFight
            {
                championshipLevel = prestige, playerCharacterIdentifier = 0, foeCharacterIdentifier = 1, winner = 1
            },
            new ScriptedFight
            {
                championshipLevel = prestige, playerCharacterIdentifier = 0, foeCharacterIdentifier = 2, winner = 1
            },
            new ScriptedFight
            {
                championshipLevel = prestige, playerCharacterIdentifier = 0, foeCharacterIdentifier = 3, winner = 1
            },
            new ScriptedFight
            {
                championshipLevel = prestige, playerCharacterIdentifier = 0, foeCharacterIdentifier = 4, winner = 1
            },
            new ScriptedFight
            {
                championshipLevel = prestige, playerCharacterIdentifier = 0, foeCharacterIdentifier = 5, winner = 0
            }
        };
        storyChapterIndex = 4;
        storyCombatIndex = 4;
        storyHealth = 100;
    }
}

/// <summary>
/// Both methods build an XmlSerializer for the passed type, so the type given on reading must match
/// the one used for writing.
/// </summary>
public class OWSerializer : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Serialize an object
    /// </summary>
    /// <param name="serializableObject">Object to serialize</param>
    /// <returns>Reference to serialized object</returns>
    public static byte[] SerializeXML(object serializableObject, Type type)
    {
        using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(type);
            xmlSerializer.Serialize(memoryStream, serializableObject);
            // ToArray copies the written bytes out before the using block disposes the stream.
            return memoryStream.ToArray();
        }
    }

    /// <summary>
    /// Deserilize an object
    /// </summary>
    /// <param name="serilizedBytes">Bytes to deserizlize</param>
    /// <returns>Reference to deserialized object</returns>
    public static object DeserializeXML(byte[] serilizedBytes, Type type)
    {
        System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(type);
        using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(serilizedBytes))
        {
            // With DTD processing prohibited and no resolver, input that contains a DTD throws an
            // exception instead of being parsed, and no external resources are fetched.
            System.Xml.XmlReaderSettings readerSettings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null };
            using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(memoryStream, readerSettings))
            {
                return xmlSerializer.Deserialize(xmlReader);
            }
        }
    }
}

/// <summary>
/// The login coroutines load this asset by the name "OWSettings" from Resources and append a script
/// file name straight onto phpFolderURL. The URL therefore needs a trailing slash, so that for
/// example ".../" + "OWLoginRequest.php" forms a valid path.
/// </summary>
public class OWSettings : UnityEngine.ScriptableObject
{
    /// <summary>
    /// URL FOR PHP FOLDER
    /// </summary>
    [UnityEngine.Header("MAIN URL")]
    public string phpFolderURL;
}
