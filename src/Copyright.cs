/*
 * Each frame, sets the attached label's alpha to the menu manager's overall menu percent.
 */
using UnityEngine;

public class Copyright : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
        GetComponent<UILabel>().alpha = MenuManager.Instance.MenuPercent(-1);
    }
}
