// Stand-in for the engine's UI Dropdown: its option list is never opened headlessly, so Hide has nothing to close.
namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public void Hide()
        {
        }
    }
}
