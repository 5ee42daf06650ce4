namespace Balance
{
    /// <summary>
    /// A conversation played by CutSceneControl, line by line.
    /// </summary>
    public class CutScene : BalanceObject<CutScene>
    {
        public Speech[] conversation = new Speech[0];
    }
}
