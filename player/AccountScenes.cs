// The host's part: the login example scene (ExampleGUI with its panels, input fields and texts), built as the editor would hold it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static class AccountScenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene("Login", () => BuildLogin());
        }

        /// <summary>ExampleGUI with the main menu panel open; each panel holds its fields and buttons.</summary>
        public static ExampleGUI BuildLogin()
        {
            var gui = Wiring.Make<ExampleGUI>("ExampleGUI");
            GameObject Panel(string field, params string[] children)
            {
                var panel = Wiring.Get<GameObject>(gui, field);
                foreach (var child in children) Wiring.Get<Component>(gui, child).transform.SetParent(panel.transform, false);
                panel.SetActive(field == "mainMenuPanel");
                return panel;
            }
            var menu = Panel("mainMenuPanel");
            Button(menu, "SignInButton", gui.GUIGoSignIn);
            Button(menu, "LogInButton", gui.GUIGoLogIn);
            Button(menu, "FacebookButton", gui.OnClickFacebookLogin);
            var create = Panel("createUserPanel", "createUser", "createPass");
            Button(create, "CreateButton", gui.OnClickCreateUserAction);
            Button(create, "BackButton", gui.GUIGoMainMenu);
            var login = Panel("loginUserPanel", "loginUser", "loginPass");
            Button(login, "EnterButton", gui.OnClickLogInAction);
            Button(login, "ForgotPasswordButton", gui.OnClickPasswordRequestAction);
            Button(login, "BackButton", gui.GUIGoMainMenu);
            var newPassword = Panel("newPasswordPanel", "newPasswordUserName", "lastPassword", "newPassword");
            Button(newPassword, "RequestButton", gui.OnClickChangePasswordAction);
            Button(newPassword, "BackButton", gui.GUIGoMainMenu);
            // GUIGoChangePasswordPanel is private, so the logged-in panel's button opens the panel itself.
            var loggedIn = Panel("loggedInPanel");
            Button(loggedIn, "ChangePasswordButton", () => { loggedIn.SetActive(false); newPassword.SetActive(true); });
            Button(loggedIn, "BackButton", gui.GUIGoMainMenu);
            var facebook = Panel("facebookConnectedPanel", "userProfileImage", "userNameFB", "idFB", "genderFB", "mailFB");
            Button(facebook, "ShareButton", gui.OnClickFacebookShare);
            Button(facebook, "BackButton", gui.GUIGoMainMenu);
            var cloud = Panel("cloudSavePanel");
            Button(cloud, "NewDataButton", gui.OnClickNewData);
            Button(cloud, "SaveButton", gui.OnClickSave);
            Button(cloud, "LoadButton", gui.OnClickLoad);
            Wiring.Get<Component>(gui, "debugText").transform.SetSiblingIndex(gui.transform.childCount);
            return gui;
        }

        static void Button(GameObject panel, string name, UnityAction action)
        {
            var button = new GameObject(name).AddComponent<Button>();
            button.transform.SetParent(panel.transform, false);
            button.onClick.AddListener(action);
        }
    }
}
