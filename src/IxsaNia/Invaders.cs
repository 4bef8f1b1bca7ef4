namespace IxsaNia
{
    /// <summary>
    /// The three invader types. Count must stay last: it equals the number of invader particle
    /// effects (GameLevelManager.arrInvaderEffects).
    /// </summary>
    public class Invaders
    {
        public enum EnumInvaderType
        {
            Invader1,
            Invader2,
            Invader3,
            Count
        }
    }
}
