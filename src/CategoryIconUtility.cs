using UnityEngine;

/// <summary>
/// Manages the category icons for use in the UI
/// </summary>
public class CategoryIconUtility : MonoBehaviour
{

    //data
    public Sprite[] _categorySprites;

    //instance
    public static CategoryIconUtility Instance = null;


    /// <summary>
    /// Only the first instance registers itself; later copies leave Instance pointing at the first
    /// one and stay alive.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Get the UI icon by the category
    /// </summary>
    /// <param name="category"></param>
    /// <returns></returns>
    public Sprite GetIcon(Exercise.Category category)
    {
        // CUSTOM shares the NONE icon, so the sprite array is indexed by the enum value and must
        // have an entry at each index.
        if (category == Exercise.Category.CUSTOM)
            category = Exercise.Category.NONE;
        return _categorySprites[(int)category];
    }
}
