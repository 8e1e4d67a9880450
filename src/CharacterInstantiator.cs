/*
 * Prepares a fight scene. SetUp reads the two BoxerDefinitions from FightManager and reuses a
 * playable and a non-playable Character already in the scene, or instantiates each definition's
 * prefab. It links each fighter to the other as Enemy and gives it an input source, a start
 * position and a skinned animator child. It then finds or creates a CameraController, tells the
 * CPU input which characters it controls and faces, and shows the battle GUI. FillData must run
 * before the characters are created, and the camera and CPU setup need both of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterInstantiator : MonoBehaviour
{   
    [Header("Initialization parameters")]
    [SerializeField] private Vector3 playerStartPosition;
    [SerializeField] private Vector3 enemyStartPosition;

    [Header("GUI parameters")]
    [SerializeField] private GameObject customBattleGUI;

    [Header("Input parameters")]
    [SerializeField] private BaseInputs playerInputs;
    [SerializeField] private BaseInputs cpuInputs;

    private BoxerDefinition playerBoxerDefinition;
    private BoxerDefinition foeBoxerDefinition;

    private Character playerCharacter;
    private Character foeCharacter;

    private CameraController cameraController;

    public Character PlayerCharacter { get => playerCharacter; }
    public Character FoeCharacter { get => foeCharacter; }
    public CameraController CameraController { get => cameraController; }
    public BaseInputs CpuInputs { get => cpuInputs; }
    public BaseInputs PlayerInputs { get => playerInputs; }

    public void SetUp()
    {
        ZenbetorInput.IsJoystickZoneEnabled = true;
        FillData();
        CheckCharactersInScene();
        CheckCameraInScene();
        SetUpInputs();
        customBattleGUI.gameObject.SetActive(true);
    }

    private void FillData()
    {
        playerBoxerDefinition = FightManager.player;
        foeBoxerDefinition = FightManager.enemy;
    }

    private void CheckCharactersInScene()
    {
        // The first playable and first non-playable characters found are reused, and the Character
        // components of the others are destroyed.
        List<Character> charactersInScene = new List<Character>(FindObjectsOfType<Character>());

        playerCharacter = charactersInScene.Find(x => x.IsPlayable);
        foeCharacter = charactersInScene.Find(x => !x.IsPlayable);

        RemoveNotUsedCharacters(charactersInScene);

        if (playerCharacter == null)
        {
            playerCharacter = Instantiate(playerBoxerDefinition.CharacterPrefab);
        }

        if (foeCharacter == null)
        {
            foeCharacter = Instantiate(foeBoxerDefinition.CharacterPrefab);
        }

        SetUpPlayer();
        SetUpEnemy();
    }

    private void CheckCameraInScene()
    {
        cameraController = FindObjectOfType<CameraController>();

        if (cameraController == null)
        {
            // Without a CameraController in the scene, a bare object with a Camera and a
            // controller is created.
            GameObject camera = new GameObject();
            camera.AddComponent<Camera>();
            cameraController = camera.AddComponent<CameraController>();
        }

        SetUpCamera();
    }

    private void SetUpPlayer()
    {
        playerCharacter.name = "Player";
        // IsPlayable, Enemy, Inputs and characterInfo are set here in the same frame as
        // instantiation, before Character.Start reads them.
        playerCharacter.IsPlayable = true;

        playerCharacter.Enemy = foeCharacter;
        playerCharacter.transform.localPosition = playerStartPosition;

        playerCharacter.Inputs = playerInputs;

        playerCharacter.characterInfo = playerBoxerDefinition;
        // The animator prefab becomes a child at the character's position, where Character's
        // GetComponentInChildren finds it, and its skin comes from the definition.
        var animator = Instantiate(playerBoxerDefinition.CharacterAnimator, playerCharacter.transform.position, Quaternion.identity, playerCharacter.transform);
        animator.GetComponent<SkinManager>().SetDefinition(playerBoxerDefinition);
    }

    public void EnemyKO()
    {
        foeCharacter.ForceKO();
    }

    public void DoubleKO()
    {
        playerCharacter.ForceKO();
        foeCharacter.ForceKO();
    }

    private void SetUpEnemy()
    {
        foeCharacter.name = "Enemy";
        foeCharacter.IsPlayable = false;

        foeCharacter.Enemy = playerCharacter;
        foeCharacter.transform.localPosition = enemyStartPosition;

        foeCharacter.Inputs = cpuInputs;

        foeCharacter.characterInfo = foeBoxerDefinition;
        var animator = Instantiate(foeBoxerDefinition.CharacterAnimator, foeCharacter.transform.position, Quaternion.identity, foeCharacter.transform);

        // The foe starts turned 180° to face the player; Character.Update then keeps easing both
        // toward each other.
        foeCharacter.transform.rotation = Quaternion.Euler(0, 180, 0);
        animator.GetComponent<SkinManager>().SetDefinition(foeBoxerDefinition);
    }

    private void SetUpInputs()
    {
        if (cpuInputs != null)
        {
			// Both fields are set on the CPUInputs component of the CPU input object, so it knows
			// which fighter it drives and which one it fights.
			cpuInputs.GetComponent<CPUInputs>().controlledCharacter = foeCharacter;
			cpuInputs.GetComponent<CPUInputs>().foeCharacter = playerCharacter;
        }
    }

    private void SetUpCamera()
    {
        if (cameraController != null)
        {
            cameraController.Player = playerCharacter;
            cameraController.Enemy = foeCharacter;
        }
    }

    private void RemoveNotUsedCharacters(List<Character> characters)
    {
        foreach (var character in characters)
        {
            if (character != playerCharacter && character != foeCharacter)
                Destroy(character);
        }
    }

    public void CharactersReposition()
    {
        // The player's rotation is reset locally, while the foe's is set in world space, to the
        // same 180° used at setup.
        playerCharacter.transform.localPosition = playerStartPosition;
        playerCharacter.transform.localRotation = Quaternion.Euler(0, 0, 0);
        foeCharacter.transform.localPosition = enemyStartPosition;
        foeCharacter.transform.rotation = Quaternion.Euler(0, 180, 0);
    }
}
