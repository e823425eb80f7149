/*
 * Exposes two button handlers that call Achievement.Show, passing true or false.
 */
using UnityEngine;

public class UISocialButton : MonoBehaviour
{
    public void ShowAchievementScreen()
    {
        Achievement.Show(true);
    }

    public void ShowLeaderboardScreen()
    {
        Achievement.Show(false);
    }
}
