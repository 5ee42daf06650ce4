// Stand-in for FullSerializer's fsObjectProcessor: overridable hooks for types it accepts.
using System;

namespace FullSerializer
{
    public class fsObjectProcessor
    {
        public virtual bool CanProcess(Type type)
        {
            return false;
        }

        public virtual void OnAfterDeserialize(Type storageType, object instance)
        {
        }
    }
}
