/*
 * Presents three subscription lengths (3, 6 and 12 months) for one subscription family and hands
 * the chosen product id to the Store. Open labels each button from the current user's subscription
 * state and the prices passed in, marking lengths the user already holds as renewals. The Purchase
 * methods then either buy directly or, for a held length, first show a confirmation whose body
 * gives the expiration extended by that length. Product ids are formed by appending a suffix to
 * the header given to Open, so Open must run before any Purchase call. A static Instance is set in
 * Init and cleared in CleanUp.
 */
using UnityEngine;
using dranevel.UI;
using UnityEngine.UI;
using System;
using dranevel.Localization;

public class RoutinePurchasableAlert : UIAlert
{
    /// <summary>
    /// Suffixes appended to the family header to form store product ids, e.g. header
    /// "subscriptions.basic" gives "subscriptions.basic.3months".
    /// </summary>
    private const string THREE_MONTHS = ".3months";
    private const string SIX_MONTHS = ".6months";
    private const string YEAR = ".1year";

    public Text _title;
    public UIButton _month3;
    public UIButton _month6;
    public UIButton _month12;
    public UIButton _purchase;

    /// <summary>
    /// Default display strings, each tagged with the LocalizationKey entry it belongs to.
    /// </summary>
    [LocalizationKey("Header")]
    private string HEADER = "PURCHASE OPTIONS";

    [LocalizationKey("3Month")]
    private string THREE_MONTH = "3 Month Subscription";

    [LocalizationKey("6Month")]
    private string SIX_MONTH = "6 Month Subscription";

    [LocalizationKey("12Month")]
    private string TWELVE_MONTH = "12 Month Subscription";

    [LocalizationKey("Subscribed")]
    private string SUBSCRIBED = "Subscribed";

    [LocalizationKey("Renew")]
    private string RENEW = "Renew";

    [LocalizationKey("RenewHeader")]
    private string RENEW_HEADER = "Are you sure?";

    /// <summary>
    /// {x} is replaced with the new expiration date by Helper.InsertValuesIntoString in the
    /// Purchase methods.
    /// </summary>
    [LocalizationKey("RenewBody")]
    private string RENEW_BODY = "This will extend your subscription until {x}.";

    /// <summary>
    /// Whether the user already holds each length, cached by Open and read by the Purchase methods
    /// to choose renewal or a direct buy.
    /// </summary>
    private bool _has3Month;
    private bool _has6Month;
    private bool _hasYear;
    /// <summary>
    /// Family prefix from the last Open call; every product id this alert builds starts with it.
    /// </summary>
    private string _subscriptionHeader;

    /// <summary>
    /// Lets the Store reach the live alert; null before Init and after CleanUp.
    /// </summary>
    public static RoutinePurchasableAlert Instance = null;

    protected override void Init ()
    {
        base.Init ();

        Instance = this;
    }

    protected override void CleanUp ()
    {
        base.CleanUp ();

        Instance = null;
    }

    public void Open(string subscription, string price3Month, string price6Month, string price12Month)
    {
        _subscriptionHeader = subscription;

        // Each length is checked with its full id; when held, the label gains the Renew prefix,
        // e.g. "Renew 3 Month Subscription - 9.99" instead of "3 Month Subscription - 9.99".
        _has3Month = LanlevexFitUser.CurrentUser.ValidSubscription(_subscriptionHeader + THREE_MONTHS, false);
        _month3.Text = _has3Month ? RENEW + " " + THREE_MONTH + " - " + price3Month : THREE_MONTH + " - " + price3Month;
        
        _has6Month = LanlevexFitUser.CurrentUser.ValidSubscription(_subscriptionHeader + SIX_MONTHS, false);
        _month6.Text = _has6Month ? RENEW + " " + SIX_MONTH + " - " + price6Month : SIX_MONTH + " - " + price6Month;

        _hasYear = LanlevexFitUser.CurrentUser.ValidSubscription(_subscriptionHeader + YEAR, false);
        _month12.Text = _hasYear ? RENEW + " " + TWELVE_MONTH + " - " + price12Month : TWELVE_MONTH + " - " + price12Month;

        // The base alert's parameterless Open is called only after all three labels are set.
        Open ();
    }

    public void Purchase3Months()
    {
        // A held subscription needs confirmation first; a new one is bought right away.
        if (_has3Month)
        {
            DateTime? date = LanlevexFitUser.CurrentUser.GetSubsscriptionExpiration (_subscriptionHeader + THREE_MONTHS);
            // With no known expiration the method returns before Close, so the alert stays open
            // and nothing is bought.
            if (date == null)
            {
                return;
            }

            // The body shows the current expiration plus three months; Make3MonthPurchase runs
            // only from the confirmation's callback.
            AlertView.Present(RENEW_HEADER, Helper.InsertValuesIntoString(RENEW_BODY, date.Value.AddMonths(3).ToShortDateString()), Make3MonthPurchase, null, true);
        }
        else
        {
            Make3MonthPurchase();
        }
        // Closes right after the confirmation is presented, so for a renewal the purchase happens
        // later from that confirmation.
        Close ();
    }

    private void Make3MonthPurchase()
    {
        // Store.PurchaseProduct checks billing availability itself before buying.
        Store.Instance.PurchaseProduct (_subscriptionHeader + THREE_MONTHS);
    }

    public void Purchase6Months()
    {
        if (_has6Month)
        {
            DateTime? date = LanlevexFitUser.CurrentUser.GetSubsscriptionExpiration (_subscriptionHeader + SIX_MONTHS);
            if (date == null)
            {
                return;
            }

            // The body shows the current expiration plus six months; Make6MonthPurchase runs only
            // if the user confirms.
            AlertView.Present(RENEW_HEADER, Helper.InsertValuesIntoString(RENEW_BODY, date.Value.AddMonths(6).ToShortDateString()), Make6MonthPurchase, null, true);
        }
        else
        {
            Make6MonthPurchase();
        }

        Close ();
    }

    private void Make6MonthPurchase()
    {
        Store.Instance.PurchaseProduct (_subscriptionHeader + SIX_MONTHS);
    }

    public void Purchase12Months()
    {
        if (_hasYear)
        {
            DateTime? date = LanlevexFitUser.CurrentUser.GetSubsscriptionExpiration (_subscriptionHeader + YEAR);
            if (date == null)
            {
                return;
            }

            // The body shows the current expiration plus one year; Make12MonthPurchase runs only
            // if the user confirms.
            AlertView.Present(RENEW_HEADER, Helper.InsertValuesIntoString(RENEW_BODY, date.Value.AddYears(1).ToShortDateString()), Make12MonthPurchase, null, true);
        }
        else
        {
            Make12MonthPurchase();
        }
        Close ();
    }

    private void Make12MonthPurchase()
    {
        Store.Instance.PurchaseProduct (_subscriptionHeader + YEAR);
    }

    /// <summary>
    /// Only the title is refreshed; button labels keep the text set by the last Open.
    /// </summary>
    private void LanguageChanged()
    {
        _title.text = HEADER;
    }
}
