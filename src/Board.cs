/*
 * Runs a 9×9 number-placement board: it loads a stage's question and answer, restores any saved
 * progress, turns clicks into a selected cell, and records placed digits or pencil marks. Start
 * fills the character-name table, measures cells from the sprite bounds, builds the grid through
 * LoadQuestion, and then places the pointer. Three parallel 9×9 arrays indexed [x, y] hold the
 * current digits, which cells are given, and the solution. NumberRect objects are created lazily
 * per cell and cached by index. Digits 1 to 9 double as character slots, so the pointer shows the
 * selected cell's character name and a completion icon lights once a digit fills nine cells.
 * SaveSuspendData writes progress that the next LoadQuestion reads back and then erases.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Board : MonoBehaviour, IPointerClickHandler {

    /// <summary>
    /// Side length of the grid; cell positions, index maths and the 81-character stage strings all
    /// assume it.
    /// </summary>
    public const int CELL_COUNT = 9;

    /// <summary>
    /// Value stored in fixNumbers for given cells, which SetNumber(int) refuses to change; BLANK
    /// matches the arrays' default of 0.
    /// </summary>
    public const int FIXED = 1;
    public const int BLANK = 0;

    /// <summary>
    /// Static, so the prefab is loaded once and reused by later boards in the same run.
    /// </summary>
    private static GameObject prefabNumberRect;

    private GameObject pointer;
    private Toggle inputMode;
    private Text charaName;
    /// <summary>
    /// Set only by SetEasilyViewable and never cleared here; while it is true, each pointer move
    /// recolours all 81 cells.
    /// </summary>
    private bool isEasilyViewableMode;

    /// <summary>
    /// Digit placed in each cell, 0 when the cell is empty or holds only pencil marks; IsClear,
    /// CountNumber and the save string all read this array.
    /// </summary>
    private int[,] numbers = new int[CELL_COUNT, CELL_COUNT];
    private int[,] fixNumbers = new int[CELL_COUNT, CELL_COUNT];
    /// <summary>
    /// Solution digits from the stage data, compared cell by cell in IsClear.
    /// </summary>
    private int[,] answerNumbers = new int[CELL_COUNT, CELL_COUNT];
    /// <summary>
    /// Cell objects keyed by y * 9 + x, filled on first request by GetNumberRect.
    /// </summary>
    private Dictionary<int, NumberRect> numberObjectMap = new Dictionary<int, NumberRect>();
    /// <summary>
    /// Character name for each digit; key 0 maps to an empty string, so selecting an empty cell
    /// clears the name label.
    /// </summary>
    private Dictionary<int, string> charaNameMap = new Dictionary<int, string>();
    /// <summary>
    /// Completion icon per digit 1 to 9, shown while that digit occupies exactly nine cells.
    /// </summary>
    private Dictionary<int, Image> charaCompMap = new Dictionary<int, Image>();

    private Vector2 cellSize = new Vector2();
    /// <summary>
    /// World position of the board's bottom-left corner.
    /// </summary>
    private Vector2 basePos = new Vector2();
    /// <summary>
    /// Selected cell as (column, row) with row 0 at the top; it starts at the top-left cell.
    /// </summary>
    private Vector2 currentPos = new Vector2(0, 0);

    // Use this for initialization
    void Start() {

        this.charaName = GameObject.Find("CharaName").GetComponent<Text>();
        this.pointer = GameObject.Find("Pointer");
        this.inputMode = GameObject.Find("InputMode").GetComponent<Toggle>();

        // The first child image of each number button is its completion icon; each icon stays
        // hidden until SetNumber counts nine of that digit.
        for (int i = 1; i <= 9; i++) {
            Image img = GameObject.Find("No" + i).transform.GetChild(0).GetComponent<Image>();
            img.enabled = false;
            this.charaCompMap[i] = img;
        }

        if (prefabNumberRect == null) {
            prefabNumberRect = Resources.Load<GameObject>("Prefabs/NumberRect");
        }
        NumberRect.ClearSpriteCache();

        CacheCharaNames();

        // Example: a board 9 units wide centred at x 0 gives cellSize.x 1 and basePos.x -4.5.
        Bounds bounds = this.gameObject.GetComponent<SpriteRenderer>().bounds;
        this.cellSize.x = bounds.size.x / Board.CELL_COUNT;
        this.cellSize.y = bounds.size.y / Board.CELL_COUNT;
        this.basePos.x = this.gameObject.transform.position.x - bounds.size.x / 2;
        this.basePos.y = this.gameObject.transform.position.y - bounds.size.y / 2;
        // Comes after the bounds maths because GetNumberRect places cell objects using cellSize and
        // basePos.
        LoadQuestion();

        // Must come after CacheCharaNames, the bounds maths and LoadQuestion, since SetPointer reads
        // charaNameMap, cellSize, basePos and the cell values.
        this.SetPointer(this.currentPos);
    }

    void Update() {

    }

    /// <summary>
    /// Finds the name of the character chosen for each slot 1 to 9 by scanning that character's
    /// group list for its id. A slot gets an entry only when a match is found.
    /// </summary>
    private void CacheCharaNames(){
        this.charaNameMap[0] = string.Empty;
        for (int i = 1; i <= 9; i++) {
            var charaStock = Prefs.instance.GetSelectedChara(i);
            string groupId = charaStock[0];
            string charaId = charaStock[1];
            var json = JsonUtils.GetCharaJson(groupId);
            for (int j = 0; j < json.Count; j++) {
                string cId = json[j][0];
                string cName = json[j][1];
                if (charaId.Equals(cId)) {
                    this.charaNameMap[i] = cName;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Both stage strings hold one digit per cell in row-major order, so position p maps to x = p %
    /// 9 and y = p / 9; for example, p = 10 is column 1 of row 1.
    /// </summary>
    private void LoadQuestion() {

        string stageId = Data.instance.stageId.ToString();

        string question = JsonUtils.GetQuestion(stageId);
        string answer = JsonUtils.GetAnswer(stageId);

        string suspendData = Prefs.instance.GetSuspendData(stageId);
        string suspendTempData = Prefs.instance.GetSuspendTempData(stageId);

        SimpleJSON.JSONNode suspendTempJson = SimpleJSON.JSONNode.Parse(suspendTempData);

        Debug.Log("suspendData=" + suspendData);
        Debug.Log("suspendTempData=" + suspendTempData);

        for (int p = 0; p < question.Length; p++) {
            int x = p % Board.CELL_COUNT;
            int y = p / Board.CELL_COUNT;

            // Each character is parsed on its own with int.Parse, so every character must be a
            // digit.
            int no = int.Parse(question.Substring(p, 1));
            this.numbers[x, y] = no;

            int answerNo = int.Parse(answer.Substring(p, 1));
            this.answerNumbers[x, y] = answerNo;

            // Given cells are flagged fixed and styled here; their digit is then drawn by the
            // SetNumber after this branch.
            if (no != 0) {
                this.fixNumbers[x, y] = Board.FIXED;
                NumberRect rect = this.GetNumberRect(x, y);
                rect.SetFixed();
            } else {

                // Saved progress overrides only the non-given cells; an empty saved string leaves
                // the question's 0 in place.
                if (0 < suspendData.Length) {
                    no = int.Parse(suspendData.Substring(p, 1));
                    this.numbers[x, y] = no;

                    // 仮置きデータがあるかどうか
                    bool isExistTemp = false;
                    if (no == 0) {
                        // Pencil marks are stored as an object per cell position, with a boolean
                        // under each digit key "1" to "9"; each true entry is redrawn as a
                        // temporary mark.
                        var obj = suspendTempJson[p.ToString()].AsObject;
                        for (int t = 1; t <= 9; t++) {
                            bool isTemp = obj[t.ToString()].AsBool;
                            if (isTemp) {
                                this.SetNumber(x, y, t, true);
                                isExistTemp = true;
                            }
                        }
                    }
                    // A cell restored with pencil marks skips the final non-temporary SetNumber
                    // call, so only its marks are applied.
                    if (isExistTemp) {
                        continue;
                    }
                }
            }

            this.SetNumber(x, y, no, false);
        }

        // バックアップデータは使用したら消す
        Prefs.instance.SetSuspendData(stageId, string.Empty);
        Prefs.instance.SetSuspendTempData(stageId, string.Empty);
    }

    public void OnPointerClick(PointerEventData eventData) {
        // A clicked cell becomes the selection even when it is fixed; fixed cells are only
        // protected when a digit is entered.
        currentPos = GetClickedXY(eventData);
        this.SetPointer(currentPos);
    }

    private void SetPointer(Vector2 pos) {
        // GetWorldPos gives the cell's bottom-left corner, and adding half a cell centres the
        // pointer.
        Vector2 wPos = GetWorldPos((int)pos.x, (int)pos.y);
        wPos.x += this.cellSize.x / 2;
        wPos.y += this.cellSize.y / 2;
        Utils.SetPosition(this.pointer.transform, wPos.x, wPos.y);

        // The selected cell's digit picks the name shown and, in easily viewable mode, the digit
        // every cell is recoloured against; an empty cell gives 0.
        int charaId = this.numbers[(int)pos.x, (int)pos.y];
        this.charaName.text = this.charaNameMap[charaId];

        // 見やすいモードなら背景塗り替え
        if (this.isEasilyViewableMode) {
            for (int y = 0; y < CELL_COUNT; y++) {
                for (int x = 0; x < CELL_COUNT; x++) {
                    NumberRect rect = this.GetNumberRect(x, y);
                    rect.UpdateEasilyViewable(charaId);
                }
            }
        }
    }

    private Vector2 GetClickedXY(PointerEventData eventData) {

        Vector2 wPos = new Vector2();
        wPos.x = Utils.ToWorldX(eventData.position.x);
        wPos.y = Utils.ToWorldY(eventData.position.y);

        // Example with cellSize 1 and basePos (-4.5, -4.5): a click at world (0.2, 4.0) gives ax
        // 4.7 and ay 8.5, so column 4 and raw row 8, which the flip below turns into row 0.
        float ax = wPos.x - basePos.x;
        float ay = wPos.y - basePos.y;

        Vector2 ret = new Vector2();
        ret.x = (int)(ax / this.cellSize.x);
        ret.y = (int)(ay / this.cellSize.y);
        // Flips the row so that 0 is the top, matching the numbers array and GetWorldPos.
        ret.y = CELL_COUNT - ret.y - 1;

        Debug.Log("Cell x=" + ret.x + " y=" + ret.y);
        return ret;
    }

    /// <summary>
    /// Entry point for the digit buttons. It applies no to the selected cell, as a pencil mark when
    /// the input-mode toggle is on, then refreshes the pointer so the name and highlighting follow
    /// the new value.
    /// </summary>
    public void SetNumber(int no) {
        int posX = (int)this.currentPos.x;
        int posY = (int)this.currentPos.y;
        if (this.fixNumbers[posX, posY] == FIXED) {
            return;
        }
        this.SetNumber(posX, posY, no, inputMode.isOn);
        this.SetPointer(this.currentPos);
    }

    /// <summary>
    /// Draws the digit or mark, updates numbers, and then rechecks completion for both the old
    /// digit and the new one.
    /// </summary>
    public void SetNumber(int x, int y, int no, bool isTemp) {
        NumberRect rect = this.GetNumberRect(x, y);
        rect.SetNumber(no, isTemp);

        // 置き換える前の番号
        int prev = this.numbers[x, y];

        // 状態更新
        if (isTemp == false) {
            // A pencil mark clears the placed digit, so the cell counts as empty for clearing,
            // saving and completion.
            this.numbers[x, y] = no;
        } else {
            this.numbers[x, y] = 0;
        }

        // キャラ９個置いたかどうか
        if (0 < prev) {
            int count = CountNumber(prev);
            this.charaCompMap[prev].enabled = (count == 9);
        }
        if (0 < no) {
            int count = CountNumber(no);
            this.charaCompMap[no].enabled = (count == 9);
        }
    }

    /// <summary>
    /// Counts the cells holding no across the whole grid; SetNumber calls it after updating
    /// numbers, so the new value is included.
    /// </summary>
    private int CountNumber(int no){
        int ret = 0;
        for (int y = 0; y < CELL_COUNT; y++) {
            for (int x = 0; x < CELL_COUNT; x++) {
                if (this.numbers[x, y] != no) {
                    continue;
                }
                ret++;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the cached cell object, or instantiates the prefab at the cell centre. It relies on
    /// cellSize and basePos already being set.
    /// </summary>
    private NumberRect GetNumberRect(int x, int y) {
        int idx = this.GetNumberIndex(x, y);
        if (this.numberObjectMap.ContainsKey(idx)) {
            return this.numberObjectMap[idx];
        }

        Vector2 pos = GetWorldPos(x, y);
        pos.x += this.cellSize.x / 2;
        pos.y += this.cellSize.y / 2;
        var prefabObj = Instantiate(prefabNumberRect, pos, Quaternion.identity);
        var retObj = prefabObj.GetComponent<NumberRect>();

        this.numberObjectMap[idx] = retObj;
        return retObj;
    }

    private int GetNumberIndex(int x, int y) {
        // Example: x 2, y 3 gives 29; indexes run from 0 to 80 in the same order as the stage
        // strings.
        return y * CELL_COUNT + x;
    }

    private Vector2 GetWorldPos(int x, int y) {
        // Converts the top-based row back to a bottom-based one before scaling.
        y = Board.CELL_COUNT - y - 1;
        return new Vector2() {
            x = this.basePos.x + (x * this.cellSize.x),
            y = this.basePos.y + (y * this.cellSize.y)
        };
    }

    /// <summary>
    /// Turns on recolouring and applies it at once for the current selection.
    /// </summary>
    public void SetEasilyViewable() {
        this.isEasilyViewableMode = true;

        this.SetPointer(this.currentPos);
    }

    /// <summary>
    /// True only when every cell's placed digit equals the answer; cells with only pencil marks
    /// hold 0 and fail the check.
    /// </summary>
    public bool IsClear() {
        for (int y = 0; y < CELL_COUNT; y++) {
            for (int x = 0; x < CELL_COUNT; x++) {
                if (this.numbers[x, y] != this.answerNumbers[x, y]) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the whole answer as placed digits, which also lights every completion icon through
    /// SetNumber.
    /// </summary>
    public void SetClearData() {
        for (int y = 0; y < CELL_COUNT; y++) {
            for (int x = 0; x < CELL_COUNT; x++) {
                int no = this.answerNumbers[x, y];
                this.SetNumber(x, y, no, false);
            }
        }
    }

    /// <summary>
    /// Builds an 81-digit string with y as the outer loop and x as the inner, the same order
    /// LoadQuestion reads. Saving is skipped when the board matches the question with no marks, or
    /// already equals the answer.
    /// </summary>
    public void SaveSuspendData() {
        string suspendDataStr = string.Empty;
        // A cell with only pencil marks holds 0, so marks alone leave the grid equal to the question.
        bool isExistTemp = false;
        for (int y = 0; y < CELL_COUNT; y++) {
            for (int x = 0; x < CELL_COUNT; x++) {
                int no = this.numbers[x, y];
                suspendDataStr += no.ToString();
                // Each cell's mark data is searched as text, and any "true" means at least one
                // mark is set.
                isExistTemp |= this.GetNumberRect(x, y).GetTempData().Contains("true");
            }
        }

        string stageId = Data.instance.stageId.ToString();
        string question = JsonUtils.GetQuestion(stageId);
        if (question.Equals(suspendDataStr) && !isExistTemp) {
            Debug.Log("初期データと同じため保存しません。");
            return;
        }
        string answer = JsonUtils.GetAnswer(stageId);
        // A board equal to the answer is not written.
        if (answer.Equals(suspendDataStr)) {
            Debug.Log("クリアデータと同じため保存しません。");
            return;
        }

        // Produces an object keyed by cell position, such as {"0":…,"1":…}, with each value being
        // the cell's own mark data in the form LoadQuestion reads back.
        string suspendTempData = "{";
        for (int p = 0; p < question.Length; p++) {
            int x = p % Board.CELL_COUNT;
            int y = p / Board.CELL_COUNT;

            NumberRect rect = this.GetNumberRect(x, y);
            suspendTempData += "\"" + p + "\":" + rect.GetTempData();
            if (p + 1 < question.Length) {
                suspendTempData += ",";
            }
        }
        suspendTempData += "}";

        // バックアップ
        Prefs.instance.SetSuspendData(stageId, suspendDataStr);
        Prefs.instance.SetSuspendTempData(stageId, suspendTempData);
        Debug.Log("途中データを自動保存。ステージ=" + Data.instance.stageId + " Data=" + suspendDataStr);
        Debug.Log("途中データを自動保存(仮置き情報)。ステージ=" + Data.instance.stageId + " Data=" + suspendTempData);
    }
}
