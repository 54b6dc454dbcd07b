namespace RalviRel.Fixels.Core
{
    /// <summary>
    /// Possible game states for a game state object.
    /// </summary>
    public enum GameStateStatus
    {
        /// <summary>
        /// The game state is hidden (not active).  The game state will not respond to rendering or updating requests.
        /// </summary>
        Hidden,
        /// <summary>
        /// The game state is active.  It can take rendering and update requests from the game
        /// site and forward them on to the game state's controller.
        /// </summary>
        Active,
        /// <summary>
        /// Another state is covering this one, preventing its rendering while still allowing
        /// update requests.
        /// </summary>
        Covered
    }
}
