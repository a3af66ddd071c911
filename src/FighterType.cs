/// <summary>
/// Kinds of fighter in CharacterDetail.Type (also the AI type): 0 is a hero that fights up close
/// and never kites.
/// </summary>
public static class FighterType
{
    public const int FighterGameHero = 0;
}
