// Stand-in for FullInspector's BaseSerializer: turns one member value into a string and back, Unity objects going to a reference list.
using System;
using System.Collections.Generic;

namespace FullInspector
{
    public abstract class BaseSerializer
    {
        public abstract string Serialize(Type storageType, object value, List<UnityEngine.Object> objectReferences);

        public abstract object Deserialize(Type storageType, string serializedState, List<UnityEngine.Object> objectReferences);
    }
}
