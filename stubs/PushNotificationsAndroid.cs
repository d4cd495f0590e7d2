// Stand-in for the Android push notifications plug-in. Registration is kept in
// Application.persistentDataPath/push_token.txt (the token), so a first start is unregistered.
using System;
using System.IO;
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
    public static event Action<string> OnRegisteredForPushNotificationsEvent;
    public static event Action<string> OnUnRegisteredForPushNotificationsEvent;

    static string TokenFile
    {
        get { return Path.Combine(Application.persistentDataPath, "push_token.txt"); }
    }

    public bool isRegisteredForPushNotifications
    {
        get { return File.Exists(TokenFile); }
    }

    public void registerForPushNotifications()
    {
        // Registration ends inside this call with a random token and raises the event at once,
        // while a real push service delivers its token later.
        string token = Guid.NewGuid().ToString("N");
        File.WriteAllText(TokenFile, token);
        Console.WriteLine("[Push] registered, token " + token);
        if (OnRegisteredForPushNotificationsEvent != null)
            OnRegisteredForPushNotificationsEvent(token);
    }

    public void unregisterForPushNotifications()
    {
        string token = File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : "";
        File.Delete(TokenFile);
        Console.WriteLine("[Push] unregistered");
        if (OnUnRegisteredForPushNotificationsEvent != null)
            OnUnRegisteredForPushNotificationsEvent(token);
    }
}
