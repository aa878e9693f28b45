/*
 * Shows a discounted-price banner once the store reports a price, and hides it after a fixed UTC
 * cutoff or once the game is purchased. Update fills the labels from BuyGame and starts a
 * PlayTween loop. After showDelay, that loop replays the tween every 0.1 s until OnFinished stops
 * it.
 */
using UnityEngine;

public class Banner : MonoBehaviour {
    public UIPlayTween twenner;
    public UILabel price;
    public UILabel realPrice;
    public UILabel priceCurrency;
    public UILabel realPriceCurrency;

    public float showDelay = 4;
    private bool stopInvoking;

    void Awake() {
        var date = System.DateTime.UtcNow;
        if(date >= new System.DateTime(2017, 3, 28)) {
            gameObject.SetActive(false);
        }
        enabled = true;
    }
    void Update() {
        if (BuyGame.instance.WasPurchased()) {
            gameObject.SetActive(false);
        }
        if(!stopInvoking && BuyGame.instance.IsInitialized()) {
            var p = BuyGame.instance.GetPrice();
            var c = BuyGame.instance.GetCurrency();
            if(p != null) {
                priceCurrency.text = c;
                realPriceCurrency.text = c;
                price.text = p;
                // The struck-through price is three times the parsed store price, so "0.99" shows
                // as 2.97.
                realPrice.text = string.Empty + (float.Parse(p) * 3);
                // The delay counts from scene start: with showDelay 4 at Time.time 1 the first
                // call comes 3 s later, and never sooner than 0.1 s.
                if (!IsInvoking("PlayTween"))
                    Invoke("PlayTween", Mathf.Max(showDelay - Time.time, 0.1f));
            }
            else {
                priceCurrency.text = "USD";
                realPriceCurrency.text = "USD";
                price.text = "$0.99";
                realPrice.text = "$2.99";
            }

        }
    }

    void PlayTween() {
        if (stopInvoking) return;
        if (Time.time > showDelay) {
            twenner.Play(true);
            Invoke("PlayTween", 0.1f);
        }
        else {
            Invoke("PlayTween", showDelay - Time.time);
        }
    }

    public void OnFinished() {
        stopInvoking = true;
        CancelInvoke();
    }
}
