/*
 * A confirmation alert for starting a paid game. It shows the game's title and coin price. When
 * the player confirms, it either charges the current user and raises start, or closes and shows an
 * insufficient-funds alert. The game is held in _displayInfo: each opening sets it from the
 * current user's current game, GetDisplayInfo replaces it, and PlayGame charges whatever it holds
 * at that moment. IsOpen follows OnOpen and OnClose.
 */
using UnityEngine;
using dranevel.UI;
using dranevel.Localization;

using UnityEngine.UI;

public class DisplayGameInfo : UIAlert 
{
    public static DisplayGameInfo Instance = null;
    
    public static event System.Action start;
    
    public Text _headerText;
    public Text _questionText;
    public Text _title;
    public Text _costLabelText;
    public Text _confirmText;
    
    public Text _price;

    /// <summary>
    /// True from OnOpen until OnClose.
    /// </summary>
    bool _open;

    /// <summary>
    /// The game whose price PlayGame checks and deducts.
    /// </summary>
    GameInfo _displayInfo;

    [LocalizationKey("Header")]
    string HEADER_TEXT = "Ready?";
    [LocalizationKey("PlayQuestion")]
    string PLAY_TEXT = "Do you want to play";
    [LocalizationKey("CostLabel")]
    string COST_LABEL_TEXT = "For the cost of";
    [LocalizationKey("Confirm")]
    string CONFIRM_TEXT = "YES";
    [LocalizationKey("NoFundsHeader")]
    string NO_FUNDS_HEADER = "Insufficient Funds";
    [LocalizationKey("NoFundsBody")]
    string NO_FUNDS_BODY = "You do not have enough coins to play this game.";

    public bool IsOpen 
    { 
        get { return _open; } 
    }

    protected override void Init()
    {
        base.Init();
        Instance = this;
    }

    protected override void CleanUp()
    {
        Instance = null;
    }

    /// <summary>
    /// Each opening takes title and price from CurrentUser.CurrentGame; GetDisplayInfo then shows and
    /// charges the game passed to it.
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();
        _open = true;
        _displayInfo = LanlevexFitUser.CurrentUser.CurrentGame;
        _title.text = _displayInfo.Title;
        _price.text = _displayInfo.Price.ToString();
    }
    
    protected override void OnClose()
    {
        base.OnClose();
        _open = false;
    }

    public void GetDisplayInfo(GameInfo info)
    {
        Open();
        _displayInfo = info;
        _title.text = _displayInfo.Title;
        _price.text = _displayInfo.Price.ToString();
    }

    public void PlayGame()
    {
        // The balance is checked before anything is charged. On the affordable path the purchase
        // is tracked, then deducted, then start is raised, and only then does the alert close.
        if (LanlevexFitUser.CurrentUser.CanPurchase(_displayInfo.Price))
        {
            GoogleAnalyticsUtility.TrackPlayGame(_displayInfo.Title, _displayInfo.Price);
            LanlevexFitUser.CurrentUser.MakePurchase(_displayInfo.Price);

            if (start != null)
            {
                start();
            }

            Close();
        }
        else
        {
            // No coins are deducted on this path, and start is not raised.
            Close();
            AlertView.Present(NO_FUNDS_HEADER, NO_FUNDS_BODY, null, null, false, string.Empty);
        }
    }

    void LanguageChanged()
    {
        _headerText.text = HEADER_TEXT;
        _questionText.text = PLAY_TEXT;
        _costLabelText.text = COST_LABEL_TEXT;
        _confirmText.text = CONFIRM_TEXT;
    }
}
