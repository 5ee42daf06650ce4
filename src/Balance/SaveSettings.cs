using System;

namespace Balance
{
    /// <summary>
    /// Settings of saving the game.
    /// </summary>
    [Serializable]
    public class SaveSettings
    {
    }
}
