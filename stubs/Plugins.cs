// Stand-ins for the device plug-ins that the game hands work to: SocialConnector, the sharing plug-in,
// and NativeDialog, the device's alert dialog behind Utils.ShowAlert. Each prints what it would show.
using System;

public static class SocialConnector {
    public static void Share(string text, string url) {
        Console.WriteLine("share: " + text + " " + url);
    }
}

public static class NativeDialog {
    public static void ShowAlert(string message) {
        Console.WriteLine("alert: " + message);
    }
}
