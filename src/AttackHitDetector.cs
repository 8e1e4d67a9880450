using UnityEngine;

///<summary>
///Detects when collision between two characters occured to apply effects - combo, success hit stat, etc.
///</summary>
public class AttackHitDetector : MonoBehaviour
{
    [SerializeField]
    private BodyPart bodyPart = default(BodyPart);

    //============================================================================================================//

    /// <summary>
    /// Gets what body part is it (e.g. head, hand, fist).
    /// </summary>
    public BodyPart BodyPart
    {
        get
        {
            return bodyPart;
        }
    }

    /// <summary>
    /// Gets <c>true</c> if attack hazardous (hand or head in 3D model).
    /// </summary>
    public bool IsAttackingPart
    {
        get
        {
            return bodyPart == BodyPart.Head || bodyPart == BodyPart.HandLeft || bodyPart == BodyPart.HandRight;
        }
    }

    //============================================================================================================//

    private void OnTriggerEnter(Collider other)
    {
        var hitDetector = other.GetComponent<AttackHitDetector>();

        var enemy = other.GetComponentInParent<Character>();
        var currentCharacter = GetComponentInParent<Character>();

        Character characterWithCombo = null;

        // A hit counts only when the other collider is an attacking part (head or either hand) of a
        // character mid-attack. The character owning this detector then takes the attacker's last
        // skill.
        if (hitDetector != null && enemy != null && enemy.Attack.IsAttackInProgress && hitDetector.IsAttackingPart && currentCharacter != null)
        {
            currentCharacter.ReceiveHit(enemy.Attack.LastSkill);

            // Disabling every hitbox on both fighters right after a hit keeps one swing from
            // registering again on further contacts.
            foreach (var hitbox in currentCharacter.HitboxesList)
            {
                hitbox.DisableCollider();
            }
            foreach (var hitbox in enemy.HitboxesList)
            {
                hitbox.DisableCollider();
            }
            var hitEffectObject = Instantiate(GameManager.Instance.hitEffect);
            hitEffectObject.transform.position = transform.position;
            // The hit effect is removed after 1 second and the sound after 0.3 seconds.
            Destroy(hitEffectObject, 1);

            if (OWDataStorage.Instance.SavedData.isSoundOn)
            {
                var hitSound = Instantiate(GameManager.Instance.hitSound);
                hitSound.transform.position = transform.position;
                Destroy(hitSound, 0.3f);

            }

            characterWithCombo = enemy;
            // Successful hits are not counted in ITraining fights.
            if(FightManager.fightType != FightType.ITraining)
            {
                if (enemy.IsPlayable)
                {
                    FightManager.currentRound.playerSuccessHits++;
                }
                else
                {
                    FightManager.currentRound.enemySuccessHits++;
                }
            }
        }

        if (characterWithCombo != null)
            AttackBehaviour.ShowCombo(characterWithCombo, characterWithCombo.Attack.LastSkill);
    }
}
