#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif
using UnityEngine;
using FullInspector;

public class WorldSceneDebugLoader : BaseBehavior {
    [SerializeField]
    private string WorldSceneName = "world";

    [InspectorButton]
    private void ReplaceRefsToNames() {
        GameObjectStateController[] controllers = GetComponentsInChildren<GameObjectStateController>(true);

        foreach (GameObjectStateController controller in controllers) {
            controller.ReplaceRefsToNames();
        }
    }
}

#region Editor
#if UNITY_EDITOR
[CustomEditor(typeof(WorldSceneDebugLoader))]
class WorldSceneDebugLoaderEditor : Editor {
    WorldSceneDebugLoader scene;

    void OnEnable() {
        scene = (WorldSceneDebugLoader)target;
    }

}
#endif
#endregion
