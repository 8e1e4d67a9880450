/*
 * Holds one Facebook user's profile fields, friends and friend images; ExampleGUI reads its
 * profile values through OWFBLogin.Instance.UserData to fill the Facebook panel.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;


public class OWFacebookUserData
{
    public Texture userProfileImage;
    public string userID;//data
    public string userFirstName;//data
    public string userLastName;//data
    public string userGender;//data
    public string userMail;//data
    public List<object> Friends;//data
    public Dictionary<string, Texture> FriendImages = new Dictionary<string, Texture>();//data
}
