namespace SuperBernieWorld
{
    /// <summary>
    /// The current level's score and votes; Game.Start resets both at every level start and retry.
    /// </summary>
    public static class Score
    {
        public static double Value { get; set; }
        public static int Votes { get; set; }

        public static void Reset()
        {
            Value = 0;
            Votes = 0;
        }
    }
}
