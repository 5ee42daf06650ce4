using System;

namespace Balance
{
    /// <summary>
    /// The outerwear a character's model has bones for; the one worn is shown, the others hidden.
    /// </summary>
    [Serializable]
    public class OuterwearSettings
    {
        public Outerwear[] outerwear = new Outerwear[0];
    }
}
