// The host's part: the login example scene (ExampleGUI with its panels, input fields and texts), built as the editor would hold it.
using UnityEngine;

namespace Player
{
    public static class AccountScenes
    {
        public static void Register()
        {
            // The lambda defers building, so the login GUI is only made when the host loads the
            // scene named "Login".
            EngineHost.RegisterScene("Login", () => BuildLogin());
        }

        /// <summary>ExampleGUI with the main menu panel open; each panel holds its fields and buttons.</summary>
        public static ExampleGUI BuildLogin()
        {
            // The panels and components fetched below are looked up on gui by the names of its
            // fields, so each name passed to Panel must match a field of ExampleGUI.
            var gui = Wiring.Make<ExampleGUI>("ExampleGUI");
            // Panel fetches the named panel and moves each named child component's object under
            // it. It leaves only mainMenuPanel active, so the scene opens on the main menu with
            // every other panel hidden.
            GameObject Panel(string field, params string[] children)
            {
                var panel = Wiring.Get<GameObject>(gui, field);
                // Passing false keeps each child's local position, so it sits inside the panel
                // rather than keeping its old world placement.
                foreach (var child in children) Wiring.Get<Component>(gui, child).transform.SetParent(panel.transform, false);
                panel.SetActive(field == "mainMenuPanel");
                return panel;
            }
            var menu = Panel("mainMenuPanel");
            Wiring.Button(menu.transform, "SignInButton", gui.GUIGoSignIn);
            Wiring.Button(menu.transform, "LogInButton", gui.GUIGoLogIn);
            Wiring.Button(menu.transform, "FacebookButton", gui.OnClickFacebookLogin);
            var create = Panel("createUserPanel", "createUser", "createPass");
            Wiring.Button(create.transform, "CreateButton", gui.OnClickCreateUserAction);
            Wiring.Button(create.transform, "BackButton", gui.GUIGoMainMenu);
            var login = Panel("loginUserPanel", "loginUser", "loginPass");
            Wiring.Button(login.transform, "EnterButton", gui.OnClickLogInAction);
            Wiring.Button(login.transform, "ForgotPasswordButton", gui.OnClickPasswordRequestAction);
            Wiring.Button(login.transform, "BackButton", gui.GUIGoMainMenu);
            var newPassword = Panel("newPasswordPanel", "newPasswordUserName", "lastPassword", "newPassword");
            Wiring.Button(newPassword.transform, "RequestButton", gui.OnClickChangePasswordAction);
            Wiring.Button(newPassword.transform, "BackButton", gui.GUIGoMainMenu);
            // GUIGoChangePasswordPanel is private, so the logged-in panel's button opens the panel itself.
            var loggedIn = Panel("loggedInPanel");
            // Only these two panels change. The main menu and the others keep whatever state they
            // had.
            Wiring.Button(loggedIn.transform, "ChangePasswordButton", () => { loggedIn.SetActive(false); newPassword.SetActive(true); });
            Wiring.Button(loggedIn.transform, "BackButton", gui.GUIGoMainMenu);
            var facebook = Panel("facebookConnectedPanel", "userProfileImage", "userNameFB", "idFB", "genderFB", "mailFB");
            Wiring.Button(facebook.transform, "ShareButton", gui.OnClickFacebookShare);
            Wiring.Button(facebook.transform, "BackButton", gui.GUIGoMainMenu);
            var cloud = Panel("cloudSavePanel");
            Wiring.Button(cloud.transform, "NewDataButton", gui.OnClickNewData);
            Wiring.Button(cloud.transform, "SaveButton", gui.OnClickSave);
            Wiring.Button(cloud.transform, "LoadButton", gui.OnClickLoad);
            // An index equal to gui's child count is at or past the end, so debugText becomes the
            // last of its siblings and is drawn after them.
            Wiring.Get<Component>(gui, "debugText").transform.SetSiblingIndex(gui.transform.childCount);
            return gui;
        }
    }
}
