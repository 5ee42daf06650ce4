// Stand-in for FullInspector's ISerializedObject: an object whose members are kept as serialized key/value state.
using System.Collections.Generic;

namespace FullInspector
{
    public interface ISerializedObject
    {
        /// <summary>True once the state was restored without errors.</summary>
        bool IsRestored { get; set; }

        List<UnityEngine.Object> SerializedObjectReferences { get; set; }

        List<string> SerializedStateKeys { get; set; }

        List<string> SerializedStateValues { get; set; }

        void SaveState();

        void RestoreState();
    }
}
