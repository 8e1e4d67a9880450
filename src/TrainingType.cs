/// <summary>
/// The three kinds of training, valued 0 to 2 in declared order.
/// </summary>
public enum TrainingType
{
    Strength,
    Endurance,
    Agility
}
