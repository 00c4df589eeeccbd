/// <summary>
/// Something that drops a breadcrumb into the active journey when the player reaches it (a touch
/// target, or a frontend screen when it is entered).
/// </summary>
public interface IJourneyDropCrumb
{
    JourneyBreadcrumb Breadcrumb { get; }
}
