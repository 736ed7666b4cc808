/// <summary>
/// Enum naming two ad networks; internal by default, so it is visible only within its assembly.
/// </summary>
enum AdNetwork
{
    ADMOB,
    FACEBOOK
}
