/*
 * Runs a paged list that the user moves through by swiping. On init it offsets the list, loads one
 * numbered sprite per item from Resources and creates one page marker per item. While the view is
 * active it listens for touch begin and end. EndTouch only records a swipe direction, and Update
 * applies it by shifting the list one page width and moving the filled marker. Reaching the last
 * page swaps the skip button for the done button. Deactivation unsubscribes from touch and unloads
 * the sprites.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using dranevel.UI;
using dranevel.Localization;

public class ClampToListItem : UIListView
{
    public LayoutElement Layout;
    public GameObject MarkerGroup;
    public Color _filledColor;
    public Color _emptyColor;
    public UIImage MarkerPrefab;
    public UIButton _donebutton;
    public UIButton SkipText;
    public string FilePath;

    List<UIImage> _markerList;
    Vector2 _dimensions;
    float _itemWidth;
    /// <summary>
    /// Index of the page on screen, from 0 to item count minus 1. During OnInit it is also used as
    /// a counter for the sprite file numbers.
    /// </summary>
    int _screenIndex;
    /// <summary>
    /// Set by EndTouch and cleared by SwipeRight or SwipeLeft when Update handles it.
    /// </summary>
    bool _swipeRight;
    bool _swipeLeft;
    Vector3 _initTouchPos;

    [LocalizationKey("DONE")]
    string DONE = "DONE";
    [LocalizationKey("SKIP_TEXT")]
    string SKIP_TEXT = "Skip Intro";
    
    protected override void OnInit(bool inCurrentViewController)
    {
        // The layout's minimum width is the distance the list moves per swipe.
        _dimensions = new Vector2(Layout.minWidth, Layout.minHeight);
        _markerList = new List<UIImage>();
        _screenIndex = 0;
        
        // Together with the next line this gives (count - 1) * width / 2. With 3 items of width
        // 100, offset is 0 and newPos is 100. With 4 items, offset is 50 and newPos is 150.
        float offset = (_listItems.Count % 2 == 0) ? _dimensions.x / 2f : 0;
        float newPos = (_dimensions.x * (_listItems.Count / 2)) - offset;
        _listTransform.anchoredPosition = new Vector2(newPos, _listTransform.anchoredPosition.y); 

        foreach (UIBase currBase in _listItems)
        {
            UIImage currImage = (UIImage)currBase;
            Image img = currImage._image;

            // Sprite names are numbered from 1: the first item loads FilePath + "1", the second
            // FilePath + "2", and so on.
            img.sprite = Resources.Load<Sprite>(FilePath + (_screenIndex + 1));
            _screenIndex++;

            _markerList.Add(Instantiate(MarkerPrefab, Vector3.zero, Quaternion.identity) as UIImage);
            UIImage marker = _markerList[_markerList.Count-1];
            marker.gameObject.transform.SetParent(MarkerGroup.transform, false);
            // Markers are created in item order, so marker index always equals page index.
            AddUIElement(marker, false);
        }

       // Resets the counter used above so it again means the current page.
       _screenIndex = 0;
       // Needs at least one list item. Otherwise _markerList is empty and this index is out of
       // range.
       _markerList[_screenIndex]._image.color = _filledColor;

        base.OnInit(inCurrentViewController);            
   }   

    protected override void Activation()
    {
        base.Activation();
        TouchManager.BeginTouch += BeginTouch;
        TouchManager.EndTouch += EndTouch;
        this.enabled = true;
    }

    protected override void Deactivation()
    {
        base.Deactivation();
        TouchManager.BeginTouch -= BeginTouch;
        TouchManager.EndTouch -= EndTouch;

        // The foreach cast requires every list item to be a UIImage.
        foreach(UIImage currImage in _listItems)
        {
            // Releases the sprites that OnInit loaded from Resources.
            Resources.UnloadAsset(currImage._image.sprite);
        }

        this.enabled = false;
    }

    void Update()
    {
        // Touch callbacks only set flags, and the move happens here. Each swipe method clears its
        // flag first, so one gesture moves at most one page.
        if (_swipeRight)
        {
            SwipeRight();
        }
        
        if (_swipeLeft)
        {
            SwipeLeft();
        }
    }
    
    void SwipeRight()
    {
        _swipeRight = false;

        // On the last page a right swipe is consumed without moving anything.
        if (_screenIndex == _listItems.Count - 1)
        {
            return;
        }
        // Moving the list left by one page width brings the next item into view.
        _listTransform.anchoredPosition = new Vector2(_listTransform.anchoredPosition.x - _dimensions.x, _listTransform.anchoredPosition.y);
        _markerList[_screenIndex]._image.color = _emptyColor;
        _screenIndex++;
        _markerList[_screenIndex]._image.color = _filledColor;

        // Arriving on the last page hides the skip button and shows done. SwipeLeft undoes this
        // when leaving the last page.
        if (_screenIndex == _listItems.Count - 1)
        {
            SkipText.Deactivate();
            _donebutton.Activate();
        }
    }
    
    void SwipeLeft()
    {
        _swipeLeft = false;
        
        if (_screenIndex == 0)
        {
            return;
        }
        _listTransform.anchoredPosition = new Vector2(_listTransform.anchoredPosition.x + _dimensions.x, _listTransform.anchoredPosition.y);

        // This check runs before the index is decremented, so it detects leaving the last page.
        if( _screenIndex == _listItems.Count - 1)
        {
            SkipText.Activate();
            _donebutton.Deactivate();
        }

        _markerList[_screenIndex]._image.color = _emptyColor;
        _screenIndex--;
        _markerList[_screenIndex]._image.color = _filledColor;
    }
    
    void BeginTouch(Touch touch)
    {
        _initTouchPos = touch.position;
    }
    
    void EndTouch(Touch touch)
    {
        // Touch positions are in pixels. Dragging from x 300 to x 200 gives -100 and sets
        // _swipeRight (next page). Dragging from 200 to 300 sets _swipeLeft. A drag of 40 pixels
        // or less either way sets neither flag.
        Vector3 difference = (Vector3)touch.position - _initTouchPos;
        _swipeLeft = difference.x > 40;
        _swipeRight = difference.x < -40;
    }

    void LanguageChanged()
    {
        _donebutton.Text = DONE;
        SkipText.Text = SKIP_TEXT;
    }
}
