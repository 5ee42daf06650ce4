// Stand-in for FullInspector's fiSettingsProcessor: project code run once to adjust fiSettings.
namespace FullInspector
{
    public interface fiSettingsProcessor
    {
        void Process();
    }
}
