// Stand-in for FullInspector's BaseScriptableObject<TSerializer>: a ScriptableObject whose members are kept as serialized state, restored in OnEnable.
using System.Collections.Generic;
using FullInspector.Internal;
using UnityEngine;

namespace FullInspector
{
    public abstract class BaseScriptableObject<TSerializer> : ScriptableObject, ISerializedObject where TSerializer : BaseSerializer
    {
        [SerializeField]
        List<Object> _objectReferences = new List<Object>();
        [SerializeField]
        List<string> _serializedStateKeys = new List<string>();
        [SerializeField]
        List<string> _serializedStateValues = new List<string>();
        bool restored;

        public bool IsRestored
        {
            get { return restored; }
            set { restored = value; }
        }

        public List<Object> SerializedObjectReferences
        {
            get { return _objectReferences; }
            set { _objectReferences = value; }
        }

        public List<string> SerializedStateKeys
        {
            get { return _serializedStateKeys; }
            set { _serializedStateKeys = value; }
        }

        public List<string> SerializedStateValues
        {
            get { return _serializedStateValues; }
            set { _serializedStateValues = value; }
        }

        /// <summary>
        /// State is restored only here and saved only by calling SaveState; FullInspector's
        /// BaseScriptableObject also saves and restores through Unity's serialization callbacks.
        /// </summary>
        protected virtual void OnEnable()
        {
            RestoreState();
        }

        public void SaveState()
        {
            fiISerializedObjectUtility.SaveState(this, typeof(TSerializer), typeof(BaseScriptableObject<TSerializer>));
        }

        public void RestoreState()
        {
            fiISerializedObjectUtility.RestoreState(this, typeof(TSerializer), typeof(BaseScriptableObject<TSerializer>));
        }
    }
}
