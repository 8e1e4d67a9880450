/*
 * A ScriptableObject asset, made from the editor's Create menu, holding a chapter identifier and
 * its stage identifier, read-only.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New story chapter", menuName = "Story chapter")]
public class StoryChapter : ScriptableObject
{
    [SerializeField]
    int identifier;

    [SerializeField]
    int stageIdentifier;

    public int Identifier
    {
        get
        {
            return identifier;
        }
    }

    public int StageIdentifier
    {
        get
        {
            return stageIdentifier;
        }
    }
}
