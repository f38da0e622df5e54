/*
 * Game genres; Scenes gives CrossPromoManager the Racing genre.
 */
namespace CrossPromoSDK
{
    public enum GameGenreType
    {
        Action,
        Adventure,
        Arcade,
        Casual,
        Puzzle,
        Racing,
        Simulation,
        Sports,
        Strategy
    }
}
