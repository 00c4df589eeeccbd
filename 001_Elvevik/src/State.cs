/// <summary>
/// One state of a StateMachine<T>. The machine sets Owner before every call; the helpers below act
/// on the owner, and ChangeState is applied once the current Execute has returned.
/// </summary>
public abstract class State<T> where T : StateMachine<T>
{
    public T Owner { get; set; }

    public virtual void Enter()
    {
    }

    public virtual void Execute()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual bool OnMessage(string message, object data)
    {
        return false;
    }

    protected void ChangeState(State<T> state)
    {
        Owner.m_nextState = state;
    }

    protected void SendEvent(string eventName)
    {
        Owner.SendEvent(eventName);
    }

    protected void StateComplete()
    {
        Owner.FinishState();
    }
}
