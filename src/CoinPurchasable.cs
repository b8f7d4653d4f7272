/*
 * Shows a store entry that sells a set number of coins and credits them when the store reports its
 * product was bought. OnInit fills a provisional price and subscribes to Store.coinsPurchased,
 * OnCleanUp unsubscribes, and SetInfo swaps in the store's own title and price.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class CoinPurchasable : Purchasable
{
    public int _coins;
    public Text _costText;
    public Text _nameText;
    public Text _descriptionText;

    public Button _button;

    public Image _icon;

    protected override void OnInit()
    {
        base.OnInit();

        // Built from the inspector price, so 4.99 gives "$4.99"; SetInfo overwrites it with the
        // store's formatted price.
        _costText.text = "$" + _price;

        Store.coinsPurchased += CoinPurchased;
    }


    protected override void OnCleanUp()
    {
        Store.coinsPurchased -= CoinPurchased;
    }


    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);

        if (_button)
        {
            _button.image.enabled = display;
        }

        if (_icon)
        {
            _icon.enabled = display;
        }

        if (_costText)
        {
            _costText.enabled = display;
        }

        if (_nameText)
        {
            _nameText.enabled = display;
        }

        if (_descriptionText)
        {
            _descriptionText.enabled = display;
        }
    }


    protected override void Enabled()
    {
        base.Enabled();

        if (_button)
        {
            _button.interactable = true;
        }
    }


    protected override void Disabled()
    {
        base.Disabled();

        if (_button)
        {
            _button.interactable = false;
        }
    }


    public override void PerformPurchase()
    {
        base.PerformPurchase();

        LanlevexFitUser.CurrentUser.AddCoins(_coins, true);
    }


    public void SetInfo(string coins, GoogleSkuInfo product)
    {
        _nameText.text = product.title;
        _costText.text = product.price;
        // "n0" adds group separators and no decimals, so 1500 coins reads "1,500" in English-style
        // cultures, followed by the coins word.
        _descriptionText.text = string.Format("{0:n0}", _coins) + " " + coins;
    }


    private void CoinPurchased(string productId)
    {
        // The event fires for every product, so only this entry's product id credits coins.
        if (_productId == productId)
        {
            PerformPurchase();
        }
    }
}
