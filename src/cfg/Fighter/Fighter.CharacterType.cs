namespace cfg.Fighter
{
    /// <summary>
    /// Values of CharacterDetail.Type, compared uncast: 0 fights up close, as AIType 0 never kites.
    /// </summary>
    public static class CharacterType
    {
        public const int Attacker = 0;
    }

}
