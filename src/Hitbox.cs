/*
 * Serializable settings for a hand's hit sphere: its side, radius and offset. CreateCollider,
 * called from Character.SetUpHitBoxes, finds the hand holder if none was assigned, then reuses or
 * adds a SphereCollider there and applies the radius and offset. EnableCollider and
 * DisableCollider toggle that collider and only work after CreateCollider.
 */
using UnityEngine;

[System.Serializable]
public class Hitbox
{
    public GameObject hitboxHolder;
    public ComboSystem.AttackSide attackSide;

    public float radius;
    public Vector3 offSet;

    private SphereCollider sphereCollider;
    private int damageMultiplier;

    public void CreateCollider(Character character)
    {
        if (hitboxHolder == null)
        {
            GetHolder(character);
        }

        SetUpCollider();
    }

    public void DisableCollider()
    {
        sphereCollider.enabled = false;
    }

    public void EnableCollider()
    {
        sphereCollider.enabled = true;
    }
    private void GetHolder(Character character)
    {
        // Picks the detector whose BodyPart is the hand matching attackSide; the last match wins,
        // and with none the holder stays null.
        AttackHitDetector[] bodyParts = character.GetComponentsInChildren<AttackHitDetector>();
        for (int i = 0; i < bodyParts.Length; i++)
        {
            if (bodyParts[i].BodyPart == BodyPart.HandLeft && attackSide == ComboSystem.AttackSide.Left)
            {
                hitboxHolder = bodyParts[i].gameObject;
            }

            if (bodyParts[i].BodyPart == BodyPart.HandRight && attackSide == ComboSystem.AttackSide.Right)
            {
                hitboxHolder = bodyParts[i].gameObject;
            }
        }

    }

    private void SetUpCollider()
    {
        // An existing SphereCollider on the holder is reused, so setup never stacks a second
        // collider on it.
        sphereCollider = hitboxHolder.gameObject.GetComponent<SphereCollider>();

        if (sphereCollider == null)
        {
            sphereCollider = hitboxHolder.gameObject.AddComponent<SphereCollider>();
        }

        // The offset is in the holder's local space, so the sphere follows the hand.
        sphereCollider.center = offSet;
        sphereCollider.radius = radius;
    }


}
