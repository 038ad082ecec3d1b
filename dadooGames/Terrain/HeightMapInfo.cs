namespace dadooGames.Terrain
{
    /// <summary>
    /// The height-map data that a terrain model may carry in its Tag. The game only keeps the
    /// reference (MatchScreenBase), so the type holds no members.
    /// </summary>
    public class HeightMapInfo
    {
    }
}
