namespace quest
{
    /// <summary>
    /// Values of QuestObject.Type (quest_task questType), compared uncast: 1 is a main quest (4 is
    /// the random daily quest, QuestManager.RandomQuestType).
    /// </summary>
    public static class EQuestType
    {
        public const int Main = 1;
    }
}
