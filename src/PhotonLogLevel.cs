/// <summary>
/// Photon logging detail, from errors only, through informational, to full.
/// </summary>
public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}
