// Stand-in of the store billing (add-on): BuyGame, a store that never initialises, so the game stays unpaid and a purchase fails.
using UnityEngine;

public class BuyGame : MonoBehaviour {
    static BuyGame _instance;
    // Only CompletePurchaseForTest sets this: nothing kept on the machine can make the game paid.
    bool purchased;

    public static BuyGame instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<BuyGame>();
                if (_instance == null) {
                    _instance = new GameObject("BuyGame").AddComponent<BuyGame>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    public bool WasPurchased() { return purchased; }

    public bool IsInitialized() { return false; }

    // Known only from an initialised store.
    public string GetPrice() { return null; }
    public string GetCurrency() { return null; }

    public void BuyCompleteGame() {
        Debug.Log("BuyGame: purchase failed, the store is not initialised");
    }

    // For tests only: the store reports the full game bought.
    public void CompletePurchaseForTest() {
        purchased = true;
        Debug.Log("BuyGame: full game purchased");
        AdManager.OnPurchased();
    }
}
