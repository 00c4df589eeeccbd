/// <summary>
/// Marks a graph state machine, whatever its owner type.
/// </summary>
public interface IStateMachine
{
}
