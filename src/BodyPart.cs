/// <summary>
/// Names three body parts: the head and both hands.
/// </summary>
public enum BodyPart
{
    Head,
    HandLeft,
    HandRight
}
