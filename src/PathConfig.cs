/// <summary>
/// Resource path constants used as prefixes. Every constant except EnemyLabelPath ends in a slash,
/// so a name can be appended directly: FighterPath plus a name gives Prefab/Fighter/ followed by
/// that name. EnemyLabelPath already names a single asset rather than a folder.
/// </summary>
public static class PathConfig
{
    public const string FighterPath = "Prefab/Fighter/";
    public const string MinionPath = "Prefab/Minion/";
    public const string TurretPath = "Prefab/Turret/";
    public const string ProjectilePath = "Prefab/Projectile/";
    public const string FxPath = "Prefab/Fx/";
    public const string SpellPath = "Prefab/Spell/";

    //Panel
    public const string PanelPath = "Prefab/UI/Panel/";
    public const string MenuChar = "Prefab/UI/Char/";        // Character menu UI

    public const string EnemyLabelPath = "Prefab/Fx/Buff/EnemyLabel";
    public const string BackgroundPath = "Map/";

    public const string EffectAudioPath = "Audio/Effect/";
}
