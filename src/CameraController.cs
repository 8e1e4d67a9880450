/*
 * Each LateUpdate places the camera at an offset from the player and eases it there. The offset is
 * expressed along the player's local right, up and forward axes and chosen by positionNumber. The
 * camera also eases a look offset and aims at the enemy plus that offset. It moves only once both
 * Player and Enemy have been set through their internal setters. On a KO start event it enables
 * CameraKOController and disables itself, and CameraKOController later enables it again.
 */
using System;
using UnityEngine;

/// <summary>
/// Smoothly moves main camera to provide higher level of excitement when fighting. 3 camera positions are available.
/// CameraController changes to <see cref="CameraKOController"/> on KO, to follow last fight moments.
/// </summary>
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Indexes both cameraOffset and targetOffset, so it must stay within their length, 0 to 2 for
    /// the default three-element arrays.
    /// </summary>
    [SerializeField]
    [Range(0f, 2f)]
    public int positionNumber = 0;
    [SerializeField]
    private float smoothness = 0f;
    private Character player = null;
    private Character enemy = null;
    private Vector3 targetPosition = Vector3.zero;
    /// <summary>
    /// Kept between frames so that the look target eases toward targetOffset instead of jumping.
    /// </summary>
    private Vector3 lookOffset = Vector3.zero;
    [SerializeField]
    private Vector3[] cameraOffset = new Vector3[3];
    [SerializeField]
    private Vector3[] targetOffset = new Vector3[3];

    //============================================================================================================//

    public Vector3[] CameraOffset
    {
        get
        {
            return cameraOffset;
        }
        set
        {
            cameraOffset = value;
        }
    }

    public float Smoothness
    {
        get
        {
            return smoothness;
        }
        set
        {
            smoothness = value;
        }
    }

    public Vector3[] TargetOffset
    {
        get
        {
            return targetOffset;
        }
        set
        {
            targetOffset = value;
        }
    }

    public Character Player
    {
        get
        {
            return player;
        }
        internal set
        {
            player = value;
        }
    }

    public Character Enemy
    {
        get
        {
            return enemy;
        }
        internal set
        {
            enemy = value;
        }
    }

    //============================================================================================================//

    private void OnEnable()
    {
        Character.OnKOstart += StartKO;
    }

    private void OnDisable()
    {
        Character.OnKOstart -= StartKO;
    }

    private void LateUpdate()
    {
        // When the fighters are more than 2.5 units apart, the look height of position 1 drops to
        // 0.63, otherwise 1.2. This is rewritten every frame, so any Inspector value for
        // targetOffset[1].y is replaced, and it matters only when positionNumber is 1.
        if (player != null && enemy != null && Vector3.Distance(player.transform.position, enemy.transform.position) > 2.5f)
        {
            targetOffset[1].y = 0.63f;
        }
        else
        {
            targetOffset[1].y = 1.2f;
        }

        if (player != null && enemy != null)
        {
            targetPosition = player.transform.position + player.transform.right * cameraOffset[positionNumber].x + 
                player.transform.up * cameraOffset[positionNumber].y + 
                player.transform.forward * cameraOffset[positionNumber].z;
            // Lerp clamps its factor to 0..1. With smoothness 5 at 60 fps the camera covers about
            // 8% of the remaining distance per frame, and a product of 1 or more snaps straight to
            // the target.
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * smoothness);

            lookOffset = Vector3.Lerp(lookOffset, targetOffset[positionNumber], Time.deltaTime * smoothness);
            transform.LookAt(enemy.transform.position + lookOffset);
        }
    }

    //============================================================================================================//

    public void StartKO(Character character)
    {
        // Needs a CameraKOController on the same GameObject; that component takes over until the
        // KO ends.
        GetComponent<CameraKOController>().enabled = true;
        enabled = false;
    }
}
