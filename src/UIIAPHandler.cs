/*
 * Runs an in-app purchase for one product ID. On enable it shows the localised price once the
 * purchaser is initialised. StartPurchase shows a blocking loading message and asks the purchaser
 * to buy. A finished receipt is validated through PlayfabManager, and success dismisses the
 * blocker, optionally changes menu wall, and credits the item's currency rewards. Purchase or
 * validation failure dismisses the blocker and shows an error message.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UIIAPHandler : MonoBehaviour {

	[SerializeField]
	string m_id;
	[SerializeField]
	Text m_priceText;
	[SerializeField]
	UIBlockingMessageManager m_blockingMessageManager;
	[SerializeField]
	CanvasController m_gotoCanvas;

	[SerializeField]
	string m_formatString = string.Empty;

	public void StartPurchase() {
		m_blockingMessageManager.CreatePrefilledMessage(m_blockingMessageManager.m_loadingSwirlMessageTemplate);
		Bootstrap.Instance.Purchaser.BuyProductID(m_id, FinishedReceipt, Failed);
	}

	void VisualDismissBlocker() {
		m_blockingMessageManager.DismissMessage(false);
	}

	void Failed() {
		VisualDismissBlocker();
		m_blockingMessageManager.CreateGenericMessage("Purchase", "Error", "Purchase Failed", "OK", null, null);
	}

	void OnEnable() {
		if (Bootstrap.Instance != null && Bootstrap.Instance.Purchaser.IsInitialized() && m_priceText != null) {
			// An empty m_formatString shows the raw localised price; otherwise the price is
			// inserted into that localised format.
			if (m_formatString == string.Empty) {
				m_priceText.text = Bootstrap.Instance.Purchaser.GetLocalisedPrice(m_id);
			} else {
				m_priceText.text = I2.Loc.ScriptLocalization.GetFormat(m_formatString, Bootstrap.Instance.Purchaser.GetLocalisedPrice(m_id));
			}
		}
	}

	void FinishedReceipt(Product result) {
		// Validation sends the receipt, its currency code and localised price, and the item's "GM"
		// reward amount cast to int.
		Bootstrap.Instance.PlayfabManager.ValidateReceipt(result.receipt, result.metadata.isoCurrencyCode, result.metadata.localizedPrice,
			(int)Bootstrap.Instance.PlayfabManager.GetCurrencyRewardOfTypeForItem(m_id, "GM"), OnSuccess, OnError);
	}

	void OnSuccess(object notUsed) {
		VisualDismissBlocker();

		//Go to the reward canvas after getting the reward
		if (m_gotoCanvas != null) {
			WallController.instance.GoToWallByMenu(m_gotoCanvas);
		}

		// Each currency reward is added only when non-zero, "CN" first and then "GM".
		int reward = (int)Bootstrap.Instance.PlayfabManager.GetCurrencyRewardOfTypeForItem(m_id, "CN");
		if (reward != 0) {
			Bootstrap.Instance.PlayfabManager.AddCurrency("CN", reward);
		}
		reward = (int)Bootstrap.Instance.PlayfabManager.GetCurrencyRewardOfTypeForItem(m_id, "GM");
		if (reward != 0) {
			Bootstrap.Instance.PlayfabManager.AddCurrency("GM", reward);
		}
	}

	public void OnError(object notUsed, PlayFab.PlayFabError error) {
		VisualDismissBlocker();
		m_blockingMessageManager.CreateGenericMessage("Purchase", "Error", "Purchase Failed", "OK", null, null);
	}
}
