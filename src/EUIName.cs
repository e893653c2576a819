/// <summary>
/// The keys by which UIManager opens and finds each window.
/// </summary>
public enum EUIName
{
    MainMenu,
    Preloading,
}
