using System;

namespace Balance
{
    /// <summary>
    /// Settings of the character stat types.
    /// </summary>
    [Serializable]
    public class StatSettings
    {
    }
}
