/*
 * A component offering DodgeStart and DodgeEnd calls, whose bodies perform no action.
 */
using UnityEngine;

public class DodgeBehaviour : MonoBehaviour
{
    //============================================================================================================//

    public void DodgeStart()
    {
    }

    public void DodgeEnd()
    {
        
    }
}
