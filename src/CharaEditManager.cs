/*
 * Drives the screen where each of the nine digit slots is assigned a character from a chosen
 * group. Start waits until all nine slot views and twelve candidate views have run their own
 * Start. It then shows the saved choices, fills the group dropdown, selects slot 1 and lists the
 * first group's candidates. Picking a slot or a candidate only changes the selection and preview.
 * OnClickUpdate checks that the candidate is unlocked and not already used by any slot, saves it
 * through Prefs and refreshes both lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class CharaEditManager : MonoBehaviour {

    /// <summary>
    /// Number of candidate views in the scene, named Chara1 to Chara12; a group's characters beyond
    /// this count are not shown.
    /// </summary>
    private const int REPLACED_CHARA_COUNT = 12;
    private string selectedGroupId;
    private Dropdown groupList;
    private Image fromChara;
    private Image toChara;
    private Text fromName;
    private Text toName;
    private Button updateButton;

    /// <summary>
    /// Maps dropdown caption text to group id; a repeated group name keeps the later id.
    /// </summary>
    private Dictionary<string, string> groupMap = new Dictionary<string, string>();
    private Dictionary<int, CharaFrom> charaFromMap = new Dictionary<int, CharaFrom>();
    private Dictionary<int, CharaTo> charaToMap = new Dictionary<int, CharaTo>();
    /// <summary>
    /// Slot 1 to 9 selected on the left; -1 until Start selects slot 1. For selectedCharaTo, -1
    /// means no candidate is picked.
    /// </summary>
    private int selectedCharaFrom = -1;
    private int selectedCharaTo = -1;

    // Use this for initialization
    IEnumerator Start() {
        Debug.Log("Start");

        // デバッグ用
        for (int id = 1; id <= 9; id++) {
            string charaId = id.ToString("00");
            Prefs.instance.UnlockChara("01", charaId);
        }

        fromChara = GameObject.Find("FromChara").GetComponent<Image>();
        toChara = GameObject.Find("ToChara").GetComponent<Image>();
        fromName = GameObject.Find("FromName").GetComponent<Text>();
        toName = GameObject.Find("ToName").GetComponent<Text>();
        updateButton = GameObject.Find("Update").GetComponent<Button>();
        this.toChara.gameObject.SetActive(false);
        this.toName.gameObject.SetActive(false);

        // 最初はすぐに初期化が終わらないことがあるので、ちょっとだけ待つ
        yield return new WaitForSeconds(0.1f);

        // 子Objectが揃うまで待つ
        while (IsInitializedCharaFromTo() == false) {
            yield return new WaitForSeconds(0.1f);
        }
        Debug.Log("Initialized all CharaFrom/CharaTo.");

        // Chara From
        SetupCharaFrom();

        // Group List
        this.SetupGroupList();
        // Order matters here: the slot views must have images before OnClickCurrentChara copies
        // their sprite and name, and the dropdown must be filled before OnValueChangedGroupList
        // reads its caption.
        this.OnClickCurrentChara(1);
        this.OnValueChangedGroupList();
    }

    // Update is called once per frame
    void Update() {

        // Escape, which Unity also reports for the Android back key, returns to the title screen.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            this.OnClickBack();
            return;
        }
    }

    void OnDisable() {
        Debug.Log("OnDisable");
    }

    /// <summary>
    /// Finds and caches each view by object name on the first call, then counts those whose Start
    /// has run; it returns true only when all 21 report ready.
    /// </summary>
    private bool IsInitializedCharaFromTo() {
        int initializedCount = 0;

        // From
        for (int i = 1; i <= 9; i++) {
            if (!this.charaFromMap.ContainsKey(i)) {
                this.charaFromMap[i] = GameObject.Find("No" + i).GetComponent<CharaFrom>();
            }
            if (this.charaFromMap[i].IsInitialized()) {
                initializedCount++;
            }
        }

        // To
        for (int i = 1; i <= REPLACED_CHARA_COUNT; i++) {
            if (!this.charaToMap.ContainsKey(i)) {
                this.charaToMap[i] = GameObject.Find("Chara" + i).GetComponent<CharaTo>();
            }
            if (this.charaToMap[i].IsInitialized()) {
                initializedCount++;
            }
        }

        Debug.Log("Initialized count = [" + initializedCount + "]");

        return initializedCount == 9 + REPLACED_CHARA_COUNT;
    }

    /// <summary>
    /// Shows the saved character of each slot. The views' images must exist by now, which the wait
    /// in Start ensures.
    /// </summary>
    private void SetupCharaFrom(){
        for (int i = 1; i <= 9; i++) {
            var charaStock = Prefs.instance.GetSelectedChara(i);
            string groupId = charaStock[0];
            string charaId = charaStock[1];
            var charaFrom = this.charaFromMap[i];
            charaFrom.SetCharaImage(groupId, charaId);
        }
    }

    private void SetupGroupList() {
        this.groupList = GameObject.Find("GroupList").GetComponent<Dropdown>();
        this.groupList.ClearOptions();

        var optionDataList = new List<string>();

        var json = JsonUtils.GetGroupJson();
        for (int j = 0; j < json.Count; j++) {
            var group = json[j].AsArray;
            var groupId = (string)group[0];
            var groupName = (string)group[1];
            // Each entry is an [id, name] array; the name is what the dropdown shows and also the
            // key used to recover the id.
            groupMap[groupName] = groupId;
            optionDataList.Add(groupName);
        }

        this.groupList.AddOptions(optionDataList);
    }

    /// <summary>
    /// Rebuilds the candidate grid for the group in the dropdown caption. Candidate i shows
    /// character id i as two digits, and views past the group's count are hidden. Example: a group
    /// of 8 characters shows ids 01 to 08 in Chara1 to Chara8 and hides Chara9 to Chara12. The
    /// candidate selection is then cleared.
    /// </summary>
    public void OnValueChangedGroupList() {
        string groupName = this.groupList.captionText.text;
        this.selectedGroupId = groupMap[groupName];
        Debug.Log("groupId=" + selectedGroupId + " groupName=" + groupName);

        for (int i = 1; i <= REPLACED_CHARA_COUNT; i++) {
            var charaTo = this.charaToMap[i];
            int charaCount = JsonUtils.GetCharaCount(this.selectedGroupId);
            string charaId = i.ToString("00");
            if (charaCount < i) {
                charaTo.gameObject.SetActive(false);
            } else {
                charaTo.gameObject.SetActive(true);
                charaTo.SetCharaImage(this.selectedGroupId, charaId);
            }
        }

        this.OnClickReplacedChara(-1);
        this.updateButton.interactable = false;
    }

    private void SetRowSelectEvent(Button button, string charaId){
        button.onClick.AddListener(() => { this.OnClickRow(charaId); });
    }

    /// <summary>
    /// Loads the Stage scene; the id is only logged.
    /// </summary>
    public void OnClickRow(string charaId) {
        Debug.Log("Select charaId = " + charaId);

        SceneManager.LoadScene("Stage");
    }

    /// <summary>
    /// Highlights only the chosen slot and copies its sprite and name into the left preview.
    /// </summary>
    public void OnClickCurrentChara(int no) {
        this.selectedCharaFrom = no;

        for (int i = 1; i <= 9; i++) {
            var isSelected = (this.selectedCharaFrom == i);
            var charaFrom = this.charaFromMap[i];
            charaFrom.SetSelected(isSelected);
            if (isSelected) {
                this.fromChara.sprite = charaFrom.GetSprite();
                this.fromName.text = charaFrom.GetName();
            }
        }
    }
    /// <summary>
    /// Follows the same pattern for candidates; -1 matches none, which hides the right preview and
    /// disables the update button.
    /// </summary>
    public void OnClickReplacedChara(int no) {
        this.selectedCharaTo = no;

        for (int i = 1; i <= REPLACED_CHARA_COUNT; i++) {
            var isSelected = (this.selectedCharaTo == i);
            var charaTo = this.charaToMap[i];
            charaTo.SetSelected(isSelected);
            if (isSelected) {
                this.toChara.sprite = charaTo.GetSprite();
                this.toName.text = charaTo.GetName();
            }
        }

        var isSelectedTo = (this.selectedCharaTo != -1);
        this.toChara.gameObject.SetActive(isSelectedTo);
        this.toName.gameObject.SetActive(isSelectedTo);
        this.updateButton.interactable = isSelectedTo;
    }

    public void OnClickUpdate() {
        if (this.selectedCharaTo == -1) {
            Utils.ShowAlert("キャラ候補を選択してください。");
            return;
        }

        var toChara = this.charaToMap[this.selectedCharaTo];
        var groupId = toChara.GetGroupId();
        var charaId = toChara.GetCharaId();

        // Locked candidates still store their group and character ids, so the lock can be checked
        // here.
        if (!Prefs.instance.IsUnlockChara(groupId, charaId)) {
            Utils.ShowAlert("選択したキャラはロック中です。" +
                "※ステージを1つクリアするとキャラが1人アンロックされます。");
            return;
        }

        // Example: if slot 4 already holds the candidate, the update fails even when slot 4 is the
        // one selected.
        if (!this.validateUpdate()) {
            Utils.ShowAlert("既に選択済のキャラです。");
            return;
        }

        // Saved before the refresh below, which re-reads each candidate's lock state; the slot
        // view is updated directly.
        Prefs.instance.SetSelectedChara(this.selectedCharaFrom, groupId, charaId);
        CharaFrom charaFrom = this.charaFromMap[this.selectedCharaFrom];
        charaFrom.SetCharaImage(groupId, charaId);

        // From/ToのList更新
        this.OnClickCurrentChara(this.selectedCharaFrom);
        this.OnValueChangedGroupList();
    }

    /// <summary>
    /// False when the candidate's group and character pair matches the saved choice of any slot 1
    /// to 9.
    /// </summary>
    private bool validateUpdate(){
        var toChara = this.charaToMap[this.selectedCharaTo];
        var toGroupId = toChara.GetGroupId();
        var toCharaId = toChara.GetCharaId();

        for (int i = 1; i <= 9; i++) {
            var charaStock = Prefs.instance.GetSelectedChara(i);
            string fromGroupId = charaStock[0];
            string fromCharaId = charaStock[1];

            if (toGroupId.Equals(fromGroupId) && toCharaId.Equals(fromCharaId)) {
                return false;
            }
        }

        return true;
    }

    public void OnClickBack() {
        SceneManager.LoadScene("Title");
    }
}
