/*
 * Shows a randomly chosen background sprite from Resources and rerolls it when AppStateWatcher
 * calls LoadImage. The index is static, so all instances share it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomizeBackground : MonoBehaviour
{
    public string _filePath;
    public int BackgroundCount;
    public static bool SkipLoading = false;

    private Image _image;
    private static int _imageIndex;
    private static int _level;
    private static RandomizeBackground _instance;

    public int PreLoadIndex = -1;

    private void Awake()
    {
        _image = GetComponent<Image>();

        // A PreLoadIndex other than -1 only sets the shared index and loads no sprite here.
        if(PreLoadIndex == -1)
        {
            LoadImage();

        }
        else
        {
            _imageIndex = PreLoadIndex;
        }

        _level = Application.loadedLevel;
        if(AppStateWatcher.Instance != null)
            AppStateWatcher.Instance.RegisterTimeChange(LoadImage, 5);
    }

    private void OnDestroy()
    {
        if(AppStateWatcher.Instance != null)
        {
            AppStateWatcher.Instance.UnregisterTimeChange(LoadImage, 5);
        }
    }

    private void LoadImage()
    {
        // Rerolls only while the scene recorded in Awake is loaded.
        if(Application.loadedLevel == _level)
            _imageIndex = Random.Range(0, BackgroundCount);
        if(_image.sprite)
            Resources.UnloadAsset(_image.sprite);
        // Index 2 loads the resource named _filePath followed by 3.
        _image.sprite = Resources.Load<Sprite>(_filePath + (_imageIndex + 1));
    }
}
