/// <summary>
/// Names a state class and gives the unique ID its StateDefinition takes.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class)]
public class StateAttribute : System.Attribute
{
    public StateAttribute(string uniqueId)
    {
        UniqueId = uniqueId;
    }

    public StateAttribute(string name, string uniqueId)
    {
        Name = name;
        UniqueId = uniqueId;
    }

    public string Name { get; private set; }

    public string UniqueId { get; private set; }
}
