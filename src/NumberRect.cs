using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cell of the board. Its value is drawn as the sprite of the character chosen for that slot,
/// and its pencil marks as the sprites of theirs. Children: 0 the given mark, 1 the highlight, 2..10
/// the pencil marks 1..9.
/// </summary>
public class NumberRect : MonoBehaviour {

    /// <summary>
    /// Sprites of slots 1..9, shared by all cells.
    /// </summary>
    private static Dictionary<int, Sprite> spriteCache = new Dictionary<int, Sprite>();

    private SpriteRenderer chara;
    private GameObject fixedMark;
    private GameObject highlight;
    private SpriteRenderer[] temps = new SpriteRenderer[10];

    private int number = 0;

    private void Init() {
        this.chara = this.gameObject.GetComponent<SpriteRenderer>();
        this.fixedMark = this.gameObject.transform.GetChild(0).gameObject;
        this.highlight = this.gameObject.transform.GetChild(1).gameObject;
        for (int i = 1; i <= 9; i++) {
            this.temps[i] = this.gameObject.transform.GetChild(i + 1).GetComponent<SpriteRenderer>();
            this.temps[i].enabled = false;
        }

        this.chara.enabled = false;
        this.fixedMark.SetActive(false);
        this.highlight.SetActive(false);
    }

    /// <summary>
    /// The slots' characters can change between scenes, so Board clears the cache on every Start.
    /// </summary>
    public static void ClearSpriteCache() {
        spriteCache.Clear();
    }

    private static Sprite GetSprite(int no) {
        if (!spriteCache.ContainsKey(no)) {
            var charaStock = Prefs.instance.GetSelectedChara(no);
            spriteCache[no] = Resources.Load<Sprite>("Sprites/block/" + charaStock[0] + "/" + charaStock[1]);
        }
        return spriteCache[no];
    }

    /// <summary>
    /// With isTemp false, shows slot no's character (0 leaves the cell blank) and drops the pencil
    /// marks. With isTemp true, hides the value and toggles pencil mark no.
    /// </summary>
    public void SetNumber(int no, bool isTemp) {
        if (this.chara == null) {
            this.Init();
        }

        if (isTemp) {
            this.number = 0;
            this.chara.enabled = false;
            if (0 < no) {
                this.temps[no].sprite = GetSprite(no);
                this.temps[no].enabled = !this.temps[no].enabled;
            }
            return;
        }

        this.number = no;
        this.chara.enabled = (0 < no);
        this.chara.sprite = (0 < no) ? GetSprite(no) : null;
        for (int i = 1; i <= 9; i++) {
            this.temps[i].enabled = false;
        }
    }

    public void SetFixed() {
        if (this.chara == null) {
            this.Init();
        }
        this.fixedMark.SetActive(true);
    }

    /// <summary>
    /// Highlights the cell while its value is charaId; 0 highlights nothing.
    /// </summary>
    public void UpdateEasilyViewable(int charaId) {
        if (this.chara == null) {
            this.Init();
        }
        this.highlight.SetActive(0 < charaId && this.number == charaId);
    }

    /// <summary>
    /// The pencil marks as JSON, e.g. {"1":false,...,"9":true}.
    /// </summary>
    public string GetTempData() {
        if (this.chara == null) {
            this.Init();
        }
        string ret = "{";
        for (int i = 1; i <= 9; i++) {
            ret += "\"" + i + "\":" + (this.temps[i].enabled ? "true" : "false");
            if (i < 9) {
                ret += ",";
            }
        }
        return ret + "}";
    }
}
