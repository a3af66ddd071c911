/// <summary>
/// Item ids of the building materials (prop_item keys).
/// </summary>
public enum ThinginType
{
    Wood = 5,
    Rock = 6,
}
