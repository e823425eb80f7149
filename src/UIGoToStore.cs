/*
 * Button hook that opens the market page through Bootstrap.
 */
using UnityEngine;

public class UIGoToStore : MonoBehaviour {
    public void Go() {
        Bootstrap.Instance.OpenMarketPage();
    }
}
