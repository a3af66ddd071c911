/// <summary>
/// Bounds of CharacterDetail.Role values: the roles from Ranger to Cleric (5 to 7) are the ones the
/// demo leaves out, as GalleryTab blocks class pages 4 to 6.
/// </summary>
public static class CharacterRole
{
    public const int Ranger = 5;
    public const int Cleric = 7;
}
