/*
 * Stores the latest horizontal and vertical input in moveDirection, and on each physics step
 * pushes the Rigidbody with an impulse in that direction. The object's rotation turns that
 * direction into world space. Dodge adds a single backward impulse. A Rigidbody is required on the
 * same GameObject.
 */
using UnityEngine;

///<summary>
///Converts character movement input to position. Attached to every character in minigames, including player.
///</summary>
public class MovementBehaviour : MonoBehaviour
{
    [SerializeField]
    private float moveSpeed = 0f;
    [SerializeField]
    private float dodgeSpeed = 0f;
    private Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// Fetched in Awake; FixedUpdate and Dodge both use it, so the Rigidbody must be present.
    /// </summary>
    private Rigidbody physicsBody = null;

    //============================================================================================================//

    public float MoveSpeed
    {
        get
        {
            return moveSpeed;
        }
        set
        {
            moveSpeed = value;
        }
    }

    //============================================================================================================//

    private void Awake()
    {
        physicsBody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        UpdateMovement();
    }

    //============================================================================================================//

    public void MoveHorizontal(float directionX)
    {
        // The value persists until replaced, so the caller must pass 0 to stop movement on this
        // axis.
        moveDirection.x = directionX;
    }

    public void MoveVertical(float directionZ)
    {
        moveDirection.z = directionZ;
    }

    public void Dodge()
    {
        // Local −Z is backward; for example, dodgeSpeed 2 gives a local impulse of (0, 0, −20).
        Vector3 velocity = new Vector3(0f, 0f, -10f) * dodgeSpeed;
        physicsBody.AddForce(transform.TransformDirection(velocity), ForceMode.Impulse);
    }

    //============================================================================================================//

    private void UpdateMovement()
    {
        Vector3 targetVelocity = new Vector3(moveDirection.x, 0f, moveDirection.z) * moveSpeed;
        // The impulse is added on every physics step rather than set as a velocity, so the push
        // repeats for as long as the input stays non-zero.
        physicsBody.AddForce(transform.TransformDirection(targetVelocity), ForceMode.Impulse);
    }
}
