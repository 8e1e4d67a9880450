/// <summary>
/// Three training levels, from Low as value 0 to High as 2.
/// </summary>
public enum TrainLevel
{
    Low,
    Medium,
    High
}
