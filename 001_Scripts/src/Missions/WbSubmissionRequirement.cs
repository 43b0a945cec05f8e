/// <summary>
/// Lists what a submission may require: nothing, or an excavator.
/// </summary>
public enum WbSubmissionRequirement
{
    None,
    Excavator
}
