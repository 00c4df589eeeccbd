/// <summary>
/// What a caller hands a frontend screen it goes to; each screen defines its own.
/// </summary>
public interface IScreenSetupParams
{
}
