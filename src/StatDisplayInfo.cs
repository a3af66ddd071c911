/// <summary>
/// Read-only pair of display name and value text, set once at construction.
/// </summary>
public class StatDisplayInfo
{
    public string Name { get; }
    public string Value { get; }

    public StatDisplayInfo(string name, string value)
    {
        Name = name;
        Value = value;
    }
}
