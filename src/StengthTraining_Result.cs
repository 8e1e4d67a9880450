/// <summary>
/// Three grades a strength-training result can take; Bad is value 0.
/// </summary>
public enum StengthTraining_Result
{
    Bad,
    Good,
    Perfect
}
