using UnityEngine;

/// <summary>
/// Process-wide singleton over PlayerPrefs: the character chosen for each of the nine slots, the
/// unlocked characters and each stage's suspended progress.
/// </summary>
public class Prefs {

    public static readonly Prefs instance = new Prefs();

    /// <summary>
    /// Returns [groupId, charaId]. A slot never set holds the character of group "01" with the slot's
    /// two-digit id, e.g. slot 3 gives ["01", "03"].
    /// </summary>
    public string[] GetSelectedChara(int no) {
        string groupId = PlayerPrefs.GetString("SelectedGroup" + no, "01");
        string charaId = PlayerPrefs.GetString("SelectedChara" + no, no.ToString("00"));
        return new string[] { groupId, charaId };
    }

    public void SetSelectedChara(int no, string groupId, string charaId) {
        PlayerPrefs.SetString("SelectedGroup" + no, groupId);
        PlayerPrefs.SetString("SelectedChara" + no, charaId);
    }

    public bool IsUnlockChara(string groupId, string charaId) {
        return PlayerPrefs.GetInt("Unlock" + groupId + "_" + charaId, 0) == 1;
    }

    public void UnlockChara(string groupId, string charaId) {
        PlayerPrefs.SetInt("Unlock" + groupId + "_" + charaId, 1);
    }

    /// <summary>
    /// The 81-digit grid kept by Board.SaveSuspendData; empty when nothing is kept.
    /// </summary>
    public string GetSuspendData(string stageId) {
        return PlayerPrefs.GetString("SuspendData" + stageId, string.Empty);
    }

    public void SetSuspendData(string stageId, string data) {
        PlayerPrefs.SetString("SuspendData" + stageId, data);
    }

    /// <summary>
    /// The pencil marks as JSON keyed by cell index; empty when nothing is kept.
    /// </summary>
    public string GetSuspendTempData(string stageId) {
        return PlayerPrefs.GetString("SuspendTempData" + stageId, string.Empty);
    }

    public void SetSuspendTempData(string stageId, string data) {
        PlayerPrefs.SetString("SuspendTempData" + stageId, data);
    }
}
