namespace Assets.Scripts
{
    // GameOverText's texts follow this order.
    public enum GameOverReason
    {
        NoMoreCrates,
        NoMoreHealth
    }
}
