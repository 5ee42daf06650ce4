// Stand-in for PUN's RaiseEventOptions: which group an event goes to.
public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}
