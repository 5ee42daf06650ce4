using System.Collections.Generic;
using UnityEngine;

public static class InheritSkinnedMeshPose
{
    /// <summary>
    /// Rebinds the renderer to the bones of the same names under root, so the mesh follows that
    /// skeleton's pose. Bones with no namesake there keep their old binding.
    /// </summary>
    public static void CopyBones(SkinnedMeshRenderer renderer, GameObject root)
    {
        var bones = new Dictionary<string, Transform>();
        foreach (var bone in root.GetComponentsInChildren<Transform>(true))
        {
            if (!bones.ContainsKey(bone.name))
                bones.Add(bone.name, bone);
        }

        Transform found;
        var result = renderer.bones;
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i] != null && bones.TryGetValue(result[i].name, out found))
                result[i] = found;
        }
        renderer.bones = result;
        if (renderer.rootBone != null && bones.TryGetValue(renderer.rootBone.name, out found))
            renderer.rootBone = found;
    }
}
