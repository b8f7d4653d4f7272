/*
 * A button that raises filterCategory with its configured category. Nothing happens if no listener
 * is subscribed.
 */
using UnityEngine;
using dranevel.UI;

public class ExerciseCategoryButton : UIButton 
{
    public static event System.Action<Exercise.Category> filterCategory;
    
    public Exercise.Category _category;

    public void GetExercisesInCategory()
    {
        if (filterCategory != null)
        {
            filterCategory(_category);
        }
    }
}
