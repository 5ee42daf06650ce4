// Stand-in for PUN's DisconnectCause: why a connection failed (it never fails on this machine).
public enum DisconnectCause
{
    ExceptionOnConnect,
    DisconnectByServerTimeout,
    InvalidAuthentication
}
