using UnityEngine;
using Parse;

/// <summary>
/// How far each menu is shown, 0 to 1, by number (see TitleText). Showing a menu hides the others.
/// </summary>
public class MenuManager : MonoBehaviour
{
    #region Instance
    private static MenuManager _instance = null;

    public static MenuManager Instance
    {
        get { return _instance; }
    }

    public void Awake()
    {
        _instance = this;
    }
    #endregion

    public const int StartMenu = 2;
    public const int CountdownMenu = 3;
    public const int GoMenu = 4;
    public const int GameMenu = 5;
    public const int LoadingMenu = 7;
    public const int SpectatorMenu = 8;
    public const int GoingBack = 9;

    private const int MainMenu = 0;
    private const int MenuCount = 17;
    /// <summary>
    /// Each countdown step ("3", "2", "1", "GO") lasts one tween.
    /// </summary>
    private const float TweenTime = 1f;

    public string LoginStatus = null;

    private float[] _percent = new float[MenuCount];
    private Tween.fTween[] _tweens = new Tween.fTween[MenuCount];

    /// <summary>
    /// -1 gives the highest percent of all menus.
    /// </summary>
    public float MenuPercent(int menu)
    {
        if (menu >= 0)
            return _percent[menu];

        float highest = 0;
        for (int i = 0; i < MenuCount; ++i)
        {
            if (_percent[i] > highest)
                highest = _percent[i];
        }
        return highest;
    }

    public void ShowMenu(int menu)
    {
        for (int i = 0; i < MenuCount; ++i)
        {
            if (i != menu)
                MoveMenu(i, 0);
        }
        MoveMenu(menu, 1);
    }

    public void HideMenu(int menu)
    {
        MoveMenu(menu, 0);
    }

    public void JumpToMenu(int menu)
    {
        for (int i = 0; i < MenuCount; ++i)
        {
            StopMenu(i);
            _percent[i] = 0;
        }
        _percent[menu] = 1;
    }

    public void ShowMainMenu()
    {
        ShowMenu(MainMenu);
    }

    public bool IsLoggedIn()
    {
        return ParseUser.CurrentUser != null;
    }

    /// <summary>
    /// Called once the user's race counts are saved. No stats are kept here, so there is nothing
    /// to clear.
    /// </summary>
    public void ResetStats()
    {
    }

    private void Update()
    {
        if (_percent[LoadingMenu] == 1)
        {
            ShowMainMenu();
        }
        else if (_percent[GoingBack] == 1 && MainScript.Instance.SingleFinishCountdown == 0)
        {
            ShowMainMenu();
        }
    }

    /// <summary>
    /// A tween already heading for the same end is left to run; the sigmoid ends exactly on it.
    /// </summary>
    private void MoveMenu(int menu, float end)
    {
        if (_tweens[menu] != null)
        {
            if (_tweens[menu].End == end)
                return;
            StopMenu(menu);
        }
        if (_percent[menu] == end)
            return;

        _tweens[menu] = Tween.Instance.StartFTween(_percent[menu], end, delegate(float f) { _percent[menu] = f; }, TweenTime, Tween.TWEEN_SIGMOID, OnTweenDone, (byte)menu);
    }

    private void StopMenu(int menu)
    {
        if (_tweens[menu] != null)
        {
            Tween.Instance.StopFTween(_tweens[menu]);
            _tweens[menu] = null;
        }
    }

    private void OnTweenDone(byte menu)
    {
        _tweens[menu] = null;
    }
}
