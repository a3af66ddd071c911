namespace cfg.Camp
{
    /// <summary>
    /// The camp's buildings. The numbers are the "Building" params of the title and quest data, so
    /// never reorder. BoneFire is 0: a task with no "Building" param means the bonfire.
    /// </summary>
    public enum BuildingType
    {
        BoneFire = 0,

        Shop = 1,

        Tavern = 2,

        BlackSmith = 3,

        Training = 4,

        Explore = 5,
    }

}
