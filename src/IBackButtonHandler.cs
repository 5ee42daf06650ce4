//https://answers.unity.com/questions/1338702/what-is-the-official-way-to-have-custom-back-butto.html
/// <summary>
/// 'Back button' handler for Android devices
/// </summary>
public interface IBackButtonHandler
{
    ///<summary>
    /// returns true, if handling back button
    /// false to pass the event to standalone and the app should quit
    ///</summary>
    bool OnBackButton();
}
