/// <summary>
/// Names the store a build targets: a generic channel or Google Play.
/// </summary>
public enum AppStore
{
    Generic,
    GooglePlay
}
