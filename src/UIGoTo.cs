/*
 * Singleton that maps a navigation target to a UI action. MainMenu is the only target, its handler
 * only logs an error, and GoToTarget always returns null.
 */
using UnityEngine;

public class UIGoTo : SingletonComponent<UIGoTo>
{
  protected override void AwakeSingleton()
  {
  }

  public ControlModal GoToTarget(UIGoTo.Target target)
  {
    switch (target)
    {
      case UIGoTo.Target.MainMenu:
        this.MainMenu();
        break;
      default:
        LogModule<LogModuleConfigs.Global>.e("Unsupported goto target: {0}", target);
        break;
    }
    return (ControlModal) null;
  }

  public void MainMenu()
  {
    LogModule<LogModuleConfigs.Global>.e("TODO", new object[0]);
  }

  public enum Target
  {
    MainMenu,
  }
}
