using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object that knows which prefab it was made from: PrefabRef is its name without the "(Clone)"
/// that instantiation adds. ObjectWithPrefabs lists the live ones.
/// </summary>
public class ObjectWithPrefabRef : MonoBehaviour
{
    private const string CloneSuffix = "(Clone)";

    private static readonly List<ObjectWithPrefabRef> objectWithPrefabs = new List<ObjectWithPrefabRef>();

    public static IEnumerable<ObjectWithPrefabRef> ObjectWithPrefabs
    {
        get { return objectWithPrefabs; }
    }

    public string PrefabRef { get; private set; }

    protected virtual void Awake()
    {
        string objectName = gameObject.name;
        PrefabRef = objectName.EndsWith(CloneSuffix) ? objectName.Substring(0, objectName.Length - CloneSuffix.Length) : objectName;
        objectWithPrefabs.Add(this);
    }

    protected virtual void OnDestroy()
    {
        objectWithPrefabs.Remove(this);
    }
}
