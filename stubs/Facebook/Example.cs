// Stand-in for the Facebook SDK example menus (Facebook.Unity.Example): the framework AppEvents and AppLinks derive from, drawn with GUILayout.
namespace Facebook.Unity.Example
{
    using UnityEngine;

    /// <summary>
    /// IsMobile is a fixed true in this stub, whereas the SDK example checks for Android or iOS.
    /// </summary>
    internal static class Constants
    {
        // The stand-in plays the phone the game is made for.
        public static bool IsMobile { get { return true; } }
    }

    internal static class LogView
    {
        /// <summary>
        /// In this stub this only logs to the Unity console; the SDK example keeps the entries for
        /// its log screen.
        /// </summary>
        public static void AddLog(string log)
        {
            Debug.Log("Facebook example: " + log);
        }
    }

    internal abstract class MenuBase : MonoBehaviour
    {
        protected string Status { get; set; } = "Ready";

        protected string LastResponse { get; set; } = string.Empty;

        protected abstract void GetGui();

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                LastResponse = "Null Response\n";
                LogView.AddLog(LastResponse);
                return;
            }
            if (!string.IsNullOrEmpty(result.Error))
            {
                Status = "Error - Check log for details";
                LastResponse = "Error Response:\n" + result.Error;
            }
            else if (result.Cancelled)
            {
                Status = "Cancelled - Check log for details";
                LastResponse = "Cancelled Response:\n" + result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Status = "Success - Check log for details";
                LastResponse = "Success Response:\n" + result.RawResult;
            }
            else
            {
                LastResponse = "Empty Response\n";
            }
            LogView.AddLog(LastResponse);
        }

        protected void OnGUI()
        {
            GUILayout.BeginVertical();
            GetGui();
            GUILayout.Label("Status: " + Status);
            if (!string.IsNullOrEmpty(LastResponse))
            {
                GUILayout.Label(LastResponse);
            }
            GUILayout.EndVertical();
        }
    }
}
