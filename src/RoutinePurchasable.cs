/*
 * Store entry for a workout routine. Initialize copies the routine and product ids, fills the
 * name, info and price text, and shows the subscribe button only when the current user lacks a
 * valid subscription. Preview and Subscribe raise static events carrying the routine id, and the
 * preview event also carries the formatted price.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;


public class RoutinePurchasable : Purchasable 
{
    private const string PURCHASED_STRING = "OWNED";

    private const int MAX_CHARS = 31;

    public Button _button;
    public UIButton _subscribeButton;

    public Text _nameText;
    public Text _infoText;
    public Text _priceText;

    /// <summary>
    /// Routine id set by Initialize; the two static events send this rather than _productId.
    /// </summary>
    private string _uid;

    private string _formattedPrice;

    public static event PreviewDelegate previewRoutine;

    public static event System.Action<string> subscribe;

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

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);

        if (_button && _button.image)
        {
            _button.image.enabled = display;
        }

        if (_nameText)
        {
            _nameText.enabled = display;
        }

        if (_priceText)
        {
            _priceText.enabled = display;
        }
    }


    protected override void OnPreview()
    {
        base.OnPreview();

        if (previewRoutine != null)
        {
            previewRoutine(_uid, _formattedPrice);
        }
    }


    public void Subscribe()
    {
        if (subscribe != null)
        {
            subscribe(_uid);
        }
    }


    public void HideSubscription()
    {
        _subscribeButton.gameObject.SetActive(false);
    }


    public void Initialize(RoutineProductData routine, GoogleSkuInfo product)
    {
        _uid = routine.RoutineId;

        _productId = routine.ProductId;

        _nameText.text = Helper.TruncateString(routine.RoutineName, MAX_CHARS);

        // With no store product, _formattedPrice keeps any earlier value, which is null on the
        // first call, so the price text becomes just the buy string and a space.
        if (product != null)
        {
            _formattedPrice = product.price;
        }

        _infoText.text = routine.Info;

        _priceText.text = RoutineProductData.BuyString + " " + _formattedPrice;

        // check to see that the user has a valid subscription

        if (LanlevexFitUser.CurrentUser.ValidSubscription(routine.SubscriptionId, true))
        {
            // The activeSelf checks only skip SetActive calls that would not change the state; the
            // button text is written only when the button is being shown.
            if (_subscribeButton.gameObject.activeSelf)
            {
                _subscribeButton.gameObject.SetActive(false);
            }
        }

        else if (!_subscribeButton.gameObject.activeSelf)
        {
            _subscribeButton.Text = RoutineProductData.SubscribeString;
            _subscribeButton.gameObject.SetActive(true);
        }
    }
}
