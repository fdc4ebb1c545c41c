/*
 * Shows one slot's current character on the edit screen: an image that stays hidden until
 * SetCharaImage gives it a sprite, plus a first child used as the selection outline.
 * CharaEditManager waits for IsInitialized, which turns true once Start has fetched both, before
 * calling anything else.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharaFrom : MonoBehaviour {

    private Image chara;
    private GameObject bold;

    private string groupId;
    private string charaId;
    private string charaName;

    private bool isInitialized = false;

    // Use this for initialization
    void Start() {
        this.Init();
        this.isInitialized = true;
    }

    // Update is called once per frame
    void Update() {

    }

    private void Init() {
        this.chara = this.gameObject.GetComponent<Image>();
        this.bold = this.gameObject.transform.GetChild(0).gameObject;

        this.chara.enabled = false;
        this.bold.SetActive(false);
    }

    public void SetCharaImage(string groupId, string charaId) {
        this.groupId = groupId;
        this.charaId = charaId;

        // The sprite path is built from the group and character ids. The name is element 1 of the
        // character's [id, name] entry and stays unchanged if the id is not found.
        string path = "Sprites/block/" + groupId + "/" + charaId;
        Sprite sprite = Resources.Load<Sprite>(path);
        this.chara.sprite = sprite;

        var json = JsonUtils.GetCharaJson(groupId, charaId);
        if (json != null) {
            this.charaName = json[1];
        }

        this.chara.enabled = true;
    }

    public bool IsSameImage(string groupId, string charaId) {
        return (this.groupId == groupId && this.charaId == charaId);
    }

    public void SetSelected(bool isSelected) {
        this.bold.SetActive(isSelected);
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
