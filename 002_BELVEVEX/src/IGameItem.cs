/// <summary>
/// Declares an item that exposes a shop identifier.
/// </summary>
public interface IGameItem
{
	string ShopId { get; }
}
