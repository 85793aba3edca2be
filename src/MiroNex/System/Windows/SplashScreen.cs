/*
 * Declares a splash screen type whose constructor, Show and Close take arguments but do nothing,
 * so every call returns at once.
 */
namespace System.Windows
{
  public class SplashScreen
  {
    public SplashScreen(System.Reflection.Assembly a, string splashScreenResourcePath) { }

    #region Methods

    public void Show(Boolean v) { }

    public void Close(TimeSpan timeSpan) { }

    #endregion
  }
}
