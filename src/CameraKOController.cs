/*
 * While enabled, parents the camera to whichever fighter is KO and eases its local position and
 * rotation toward serialized values each frame. CameraController enables it when a KO starts. When
 * a KO ends it hands control back, but only once the player character is no longer KO.
 */
using UnityEngine;

/// <summary>
/// Controller for camera during game over (KO). Improves excitement making camera be attached to the one, who received KO.
/// </summary>
[RequireComponent(typeof(CameraController))]
public class CameraKOController : MonoBehaviour
{
    [SerializeField]
    private Vector3 position = Vector3.zero;
    [SerializeField]
    private Vector3 rotationEuler = Vector3.zero;
    private CameraController cameraController = null;
    private Character characterKO = null;
    private CharacterInstantiator characterInstantiator = null;

    private CharacterInstantiator CharacterInstantiator
    {
        get
        {
            if (characterInstantiator == null)
            {
                characterInstantiator = FindObjectOfType<CharacterInstantiator>();
            }

            return characterInstantiator;
        }
    }

    //============================================================================================================//

    private void Awake()
    {
        cameraController = GetComponent<CameraController>();
    }

    private void OnEnable()
    {
        // If the player is not KO the enemy is taken, so this relies on CameraController's Player
        // and Enemy being set.
        characterKO = cameraController.Player.IsKO ? cameraController.Player : cameraController.Enemy;
        // Parenting makes the eased local position and rotation relative to the KO character, so
        // the camera follows that body as it falls.
        transform.SetParent(characterKO.transform);
        Character.OnKOend += OnKoEnded;
    }

    private void OnDisable()
    {
        Character.OnKOend -= OnKoEnded;
    }

    private void LateUpdate()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, position, Time.deltaTime * cameraController.Smoothness);
        // Rotations are interpolated as quaternions, so the camera turns the short way round.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(rotationEuler), Time.deltaTime * cameraController.Smoothness);
    }

    private void OnKoEnded(Character character)
    {
        // The CharacterInstantiator property looks up the instance once with FindObjectOfType and
        // caches it.
        if (!CharacterInstantiator.PlayerCharacter.IsKO)
        {
            GetComponent<CameraController>().enabled = true;
            enabled = false;
        }
    }
}
