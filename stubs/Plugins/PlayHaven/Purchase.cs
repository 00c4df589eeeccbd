// Stand-in for PlayHaven's Purchase, written from the game's calls: a product a promotion offers.
namespace PlayHaven
{
    public class Purchase
    {
        public string productIdentifier;
        public int quantity;
    }
}
