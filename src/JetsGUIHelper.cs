/*
 * Fills the stamps label with the inventory's stamps and the wings label with its diamonds. If any
 * argument is null it does nothing. Without a user manager or inventory, both labels show the
 * "DefaultNA" text.
 */
using UnityEngine;
using UnityEngine.UI;

public static class JetsGUIHelper {
	public static void SetUserWingsAmount(StateManager stateManager, Text stamps, Text wings) {
		if (stateManager == null || stamps == null || wings == null) {
			return;
		}

		UserDataManager userDataManager = stateManager.ManagerSystem.Get<UserDataManager>();
		if (userDataManager != null && userDataManager.inventoryController != null) {
			stamps.text = userDataManager.inventoryController.stamps.ToString();
			wings.text = userDataManager.inventoryController.diamonds.ToString();
		} else {
			stamps.text = wings.text = DictionaryManager.Instance.GetText("DefaultNA");
		}
	}
}
