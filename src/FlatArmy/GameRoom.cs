namespace DalriVex.FlatArmy
{
    public class GameRoom
    {
        public enum GameTypeEnum
        {
            Colors,
            Deathmatch,
            TeamDeathmatch,
            Conquest,
            Collect
        }
    }
}
