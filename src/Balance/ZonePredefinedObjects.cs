using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// Hand-made scenes and objects a zone adds to the generated base, by name.
    /// </summary>
    public class ZonePredefinedObjects : BalanceObject<ZonePredefinedObjects>
    {
        public List<string> AdditionalScenes = new List<string>();

        public List<string> AdditionalObjects = new List<string>();
    }
}
