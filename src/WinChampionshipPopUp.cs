/*
 * A Popup subclass whose only member, Start, is empty.
 */
using UnityEngine;

public class WinChampionshipPopUp : Popup
{
    private void Start()
    {
    }
}
