/*
 * Shows one candidate character on the edit screen, or a shared lock image and label when Prefs
 * reports the character as locked. Init fetches the image and its first-child outline and hides
 * both. It runs from whichever of Start and SetCharaImage comes first, and IsInitialized tells the
 * manager when Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharaTo : MonoBehaviour {

    /// <summary>
    /// Loaded once and shared by every candidate view.
    /// </summary>
    private static Sprite lockSprite;

    private Image chara;
    private GameObject bold;

    private string groupId;
    private string charaId;
    private string charaName;

    private bool isInitialized = false;

    // Use this for initialization
    void Start() {
        // SetCharaImage may have run Init already; a second Init would hide the character it set.
        if (this.chara == null) {
            this.Init();
        }
        this.isInitialized = true;
    }

    // Update is called once per frame
    void Update() {

    }

    private void Init() {
        if (lockSprite == null) {
            lockSprite = Resources.Load<Sprite>("Sprites/lock");
        }
        this.chara = this.gameObject.GetComponent<Image>();
        this.bold = this.gameObject.transform.GetChild(0).gameObject;

        this.chara.enabled = false;
        this.bold.SetActive(false);
    }

    public void SetCharaImage(string groupId, string charaId) {
        if (this.chara == null) {
            // 後ろのListBoxの作成で通常は呼ばれるはずだが、
            // 前のListBoxを確定したタイミングでは呼ばれないため、初期化しておく
            this.Init();
        }

        // The ids are stored even for locked characters, so the manager can later check the lock
        // and look for duplicates.
        this.groupId = groupId;
        this.charaId = charaId;

        if (Prefs.instance.IsUnlockChara(groupId, charaId)) {
            string path = "Sprites/block/" + groupId + "/" + charaId;
            Sprite sprite = Resources.Load<Sprite>(path);
            this.chara.sprite = sprite;

            var json = JsonUtils.GetCharaJson(groupId, charaId);
            if (json != null) {
                this.charaName = json[1];
            }
        } else {
            this.chara.sprite = lockSprite;
            this.charaName = "ロック中";
        }

        this.chara.enabled = true;
    }

    public void SetSelected(bool isSelected) {
        this.bold.SetActive(isSelected);
    }

    public string GetGroupId() {
        return this.groupId;
    }

    public string GetCharaId() {
        return this.charaId;
    }

    public string GetName() {
        return this.charaName;
    }

    public Sprite GetSprite() {
        return this.chara.sprite;
    }

    public bool IsInitialized() {
        return this.isInitialized;
    }
}
