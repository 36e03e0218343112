using UnityEngine;
using Parse;

// PLACEHOLDER: signatures only, replaced by the MenuManager work (issue 4).
public class MenuManager : MonoBehaviour
{
    public const int LoadingMenu = 7;
    public const int StartMenu = 2;
    public const int CountdownMenu = 3;
    public const int GoMenu = 4;
    public const int GameMenu = 5;
    public const int SpectatorMenu = 8;
    public const int GoingBack = 9;

    private static MenuManager _instance = null;
    public static MenuManager Instance { get { return _instance; } }
    public void Awake() { _instance = this; }

    public string LoginStatus = null;
    public float MenuPercent(int menu) { return 0; }
    public void ShowMenu(int menu) { }
    public void HideMenu(int menu) { }
    public void JumpToMenu(int menu) { }
    public void ShowMainMenu() { }
    public bool IsLoggedIn() { return ParseUser.CurrentUser != null; }
    public void ResetStats() { }
}
