/// <summary>
/// The kinds of fight: versus, story, survival, tutorial or ITraining.
/// </summary>
public enum FightType
{
    Versus,
    Story,
    Survival,
    Tutorial,
    ITraining
}
