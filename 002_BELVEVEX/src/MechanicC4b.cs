/// <summary>
/// Keeps the C4 accuracy sweep running until tapped, with no timeout.
/// </summary>
public class MechanicC4b : MechanicC4
{
    protected override bool SinglePassMode { get { return false; } }
}
