// Stand-in for the engine's AnimatorControllerParameter: the name and type of an Animator parameter.
namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }
}
