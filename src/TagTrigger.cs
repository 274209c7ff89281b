/// <summary>
/// Counts the Girl-tagged colliders inside the trigger, as InspectionTrigger does.
/// </summary>
public class TagTrigger : InspectionTrigger
{
    public int numberOfGirlsInZone { get { return numberOfGirls; } }
}
