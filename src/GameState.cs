public enum GameState
{
    NotStarted,
    GameLoopGoing,
    Ended
}
