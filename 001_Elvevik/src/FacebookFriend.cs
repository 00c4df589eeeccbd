/// <summary>
/// A friend of the logged-in Facebook user.
/// </summary>
public class FacebookFriend
{
}
