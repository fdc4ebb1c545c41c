using UnityEngine;

/// <summary>
/// Helpers shared by the scenes: positions, screen to world conversion through the main camera, and
/// the device's alert dialog.
/// </summary>
public class Utils {

    /// <summary>
    /// Moves the transform to (x, y) and keeps its z.
    /// </summary>
    public static void SetPosition(Transform transform, float x, float y) {
        Vector3 pos = transform.position;
        pos.x = x;
        pos.y = y;
        transform.position = pos;
    }

    public static float ToWorldX(float screenX) {
        return Camera.main.ScreenToWorldPoint(new Vector3(screenX, 0, 0)).x;
    }

    public static float ToWorldY(float screenY) {
        return Camera.main.ScreenToWorldPoint(new Vector3(0, screenY, 0)).y;
    }

    public static void ShowAlert(string message) {
        NativeDialog.ShowAlert(message);
    }
}
