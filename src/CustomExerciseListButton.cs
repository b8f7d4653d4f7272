/*
 * A list button for a user-made workout. It asks for confirmation, and on confirm it raises delete
 * with the workout's guid and destroys its own game object.
 */
using UnityEngine;
using dranevel.UI;

public class CustomExerciseListButton : ExerciseListButton {

    public static string ALERT_TITLE = "Delete Workout";
    public static string ALERT_BODY = "Are you sure you want to delete this workout?";

    public static event System.Action<string> delete;

    public void Delete()
    {
        AlertView.Present(ALERT_TITLE, ALERT_BODY, Confirm, null, true, string.Empty);
    }

    void Confirm()
    {
        if (delete != null)
        {
            delete(_guid);
        }

        // The button is removed even when no delete listener is subscribed.
        Destroy(this.gameObject);
    }
}
