// Stand-in for PlayHaven's Reward, written from the game's calls: a reward a placement gives.
namespace PlayHaven
{
    public class Reward
    {
        public string name;
        public int quantity;
    }
}
