/*
 * Exposes a five-element integer array as a public inspector field.
 */
using UnityEngine;

public class ExampleScript : MonoBehaviour
{
    public int[] array = {0, 10, 2, 300, 4};
}
