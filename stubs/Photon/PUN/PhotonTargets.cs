// Stand-in for PUN's PhotonTargets: who runs an RPC.
public enum PhotonTargets
{
    All = 0,
    Others = 1,
    MasterClient = 2,
    AllViaServer = 5
}
