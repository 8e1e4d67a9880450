/*
 * Holds a reference to the text that displays a round number.
 */
using UnityEngine;
using TMPro;

public class CheerLeader : MonoBehaviour
{
    public TextMeshProUGUI roundNumber;
}
