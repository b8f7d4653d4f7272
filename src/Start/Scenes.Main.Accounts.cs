/*
 * Builds the main scene's account UI: it labels the Settings developer row, then finds the
 * LoginAlert and UserNameView under the alerts transform and gives each its fields, buttons and
 * handlers. It reads the settings view from mvc, which must already be set, and expects
 * DeveloperObj to have a Text child.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // Accounts: the e-mail log-in alert, the username prompt, and the label of Settings' developer login row.
    public static partial class Scenes
    {
        static partial void WireAccounts(Transform alerts)
        {
            // The developer row's label says what pressing it does.
            var settings = (SettingsView)mvc._settingsView;
            settings._loginText = settings.DeveloperObj.GetComponentInChildren<Text>(true);
            settings._loginText.text = "LOG IN";

            // Passing true includes inactive children, so the alerts are found even while their
            // objects are off.
            var login = alerts.GetComponentInChildren<LoginAlert>(true);
            Transform l = login.transform;
            AccountField(l, "Email", login.EmailEditDone);
            AccountField(l, "Password", login.PasswordEditDone);
            // Each tab is a Button, and the Image added to the same object is stored as the tab's
            // toggle graphic.
            login._loginToggle = Button("LogInTab", l, login.LogInToggle, "Log In").gameObject.AddComponent<Image>();
            login._signUpToggle = Button("SignUpTab", l, login.SignUpToggle, "Sign Up").gameObject.AddComponent<Image>();
            login._toggledOn = Color.white;
            login._toggledOff = new Color(1, 1, 1, 0.5f);
            login._submitText = Entry(l, "Submit", login.DeveloperSubmit);
            Button("ForgotPassword", l, login.ResetPassword, "Forgot password?");
            Button("Cancel", l, login.Close);

            var names = alerts.GetComponentInChildren<UserNameView>(true);
            Transform u = names.transform;
            // The null handler means this field gets no end-edit listener; the UIInputField is
            // added to the field's own object and wraps its InputField.
            names.UserNameInput = AccountField(u, "UserName", null).gameObject.AddComponent<UIInputField>();
            names.UserNameInput._inputField = names.UserNameInput.GetComponent<InputField>();
            names._errorText = Add<UIText>("Error", u);
            names._errorText._text = names._errorText.gameObject.AddComponent<Text>();
            // The error text starts hidden.
            names._errorText._text.enabled = false;
            names._confirmText = Entry(u, "Confirm", names.SetUserName);
            // The loader is created inactive.
            names._loader = Add<Loader>("Loader", u, false);
            names._loader._label = Label(names._loader.transform, "");
        }

        /// <summary>
        /// Builds an InputField with a placeholder label showing its name, and adds onEndEdit only
        /// when a handler is given.
        /// </summary>
        static InputField AccountField(Transform parent, string name, UnityAction<string> onEndEdit)
        {
            var field = Make(name, parent).AddComponent<InputField>();
            field.placeholder = Label(field.transform, name, "Placeholder");
            if (onEndEdit != null) field.onEndEdit.AddListener(onEndEdit);
            return field;
        }
    }
}
