/*
 * Drives the game through text commands and checks what it prints. Each test feeds lines to
 * Program.Run through Play, which captures console output, and Cell cuts one board square out of a
 * printed "show" listing. Program.Setup runs once for the class, and each test starts with cleared
 * PlayerPrefs and the Linux platform. Other engine state carries over between Play calls, so a
 * later call in a test continues from the scene and pointer that earlier calls left. The tests
 * cover stage input, pencil marks, highlighting, clearing, suspend saves, the character editor,
 * sharing and the JSON lookups.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs played as input lines on the example's scenes, then the rules they rest on. In stage 1,
/// cell (0,0) is a given 5, (1,0) a given 3, (2,0) the only blank whose answer is 4, and (4,1) a given 1.
/// </summary>
public class JobTests {

    /// <summary>
    /// Runs once before the first test, so Setup is not repeated for every test.
    /// </summary>
    static JobTests() {
        Program.Setup();
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so this clears PlayerPrefs and resets the
    /// platform to LinuxPlayer before every test. Without it, values saved by one test would reach
    /// the next, and the sharing tests would not start from a non-mobile platform.
    /// </summary>
    public JobTests() {
        PlayerPrefs.DeleteAll();
        Application.platform = RuntimePlatform.LinuxPlayer;
    }

    /// <summary>
    /// Collects the output of every line into one string. The finally restores the real console
    /// even if a command throws, so later tests and the runner still print normally.
    /// </summary>
    private static string Play(params string[] lines) {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try {
            foreach (string line in lines) {
                Program.Run(line);
            }
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    private static string Cell(string shown, int x, int y) {
        // Skips "scene:" lines so that rows count board rows only. Each square is 7 characters
        // plus a one-character gap, so x=2 reads characters 16 to 22 of row y. In the expected
        // strings, the first five characters name the character shown, '*' at index 5 marks a
        // given, and '#' at index 6 marks the highlight.
        return shown.Split('\n').Where(line => !line.StartsWith("scene:")).ElementAt(y).Substring(x * 8, 7);
    }

    [Fact]
    public void OpenStageFixesGivensAndNamesThePointerCell() {
        string shown = Play("scene Stage 2", "show");
        // Stage 2's top-left square is a given that shows character 01/06, and (5,0) is blank.
        Assert.Equal("01/06* ", Cell(shown, 0, 0));
        Assert.Equal("  .    ", Cell(shown, 5, 0));
        Assert.Contains("pointer: 0,0\nname: かえで\ncomplete: \n", shown);
    }

    [Fact]
    public void TapMovesThePointerCountingRowsFromTheTop() {
        // A tap at x 150, y 850 is expected on column 1 of the top row, and one at 850, 50 on the
        // bottom-right square, so columns grow with x and rows grow as y falls, at about 100 units
        // per square. The second Play keeps the scene from the first.
        Assert.Contains("pointer: 1,0\nname: うみ", Play("scene Stage 1", "tap 150 850", "show"));
        Assert.Contains("pointer: 8,8\nname: あおい", Play("tap 850 50", "show"));
    }

    [Fact]
    public void PutAndEraseSetTheCompletionMark() {
        string shown = Play("scene Stage 1", "tap 250 850", "press Board SetNumber 4", "show");
        Assert.Equal("01/04  ", Cell(shown, 2, 0));
        // Filling the lone blank with its answer 4 completes all nine 4s, so 4 appears in the
        // completion list; erasing with 0 empties both the square and the list.
        Assert.Contains("name: えま\ncomplete: 4\n", shown);
        shown = Play("press Board SetNumber 0", "show");
        Assert.Equal("  .    ", Cell(shown, 2, 0));
        Assert.Contains("name: \ncomplete: \n", shown);
    }

    [Fact]
    public void GivensIgnoreInputAndReplacingOneOfNineDropsItsMark() {
        // The 3 replaces the 4 in the blank square, and the 7 typed on the given at (0,0) is
        // dropped.
        string shown = Play("scene Stage 1", "tap 250 850", "press Board SetNumber 4", "press Board SetNumber 3",
                            "tap 50 850", "press Board SetNumber 7", "show");
        Assert.Equal("01/03  ", Cell(shown, 2, 0));
        Assert.Equal("01/05* ", Cell(shown, 0, 0));
        Assert.Contains("complete: \n", shown);
    }

    [Fact]
    public void InputModeTogglesPencilMarksAndAValueDropsThem() {
        // In mark mode, 2 then 7 then 2 again toggles 2 off and leaves only 7, and the earlier 6
        // is expected to be gone from the square. Turning the mode off and putting 4 removes every
        // mark.
        string shown = Play("scene Stage 1", "tap 250 850", "press Board SetNumber 6", "toggle InputMode",
                            "press Board SetNumber 2", "press Board SetNumber 7", "press Board SetNumber 2", "show");
        Assert.Equal("  .    ", Cell(shown, 2, 0));
        Assert.Contains("marks 2,0: 7\npointer: 2,0\nname: \n", shown);
        Assert.DoesNotContain("marks", Play("toggle InputMode", "press Board SetNumber 4", "show"));
    }

    [Fact]
    public void EasilyViewableHighlightsThePointerCellsCharacter() {
        string shown = Play("scene Stage 1", "press Board SetEasilyViewable", "show");
        // With the pointer on (0,0), whose character is 01/05, six squares get '#'. This equals
        // the total '#' count, so no other square is marked. Putting 5 in the blank adds a
        // seventh, and moving to (1,0) highlights its character 01/03 instead.
        Assert.Equal(6, shown.Split("01/05*#").Length - 1);
        Assert.Equal(6, shown.Count(c => c == '#'));
        shown = Play("tap 250 850", "press Board SetNumber 5", "show");
        Assert.Equal("01/05 #", Cell(shown, 2, 0));
        Assert.Equal(7, shown.Count(c => c == '#'));
        Assert.Equal("01/03*#", Cell(Play("tap 150 850", "show"), 1, 0));
    }

    [Fact]
    public void ClearOnlyWhenEveryCellMatchesTheAnswer() {
        // The scene command prints its scene line and each IsClear prints True or False, while
        // SetClearData prints nothing. The board is clear only after SetClearData, and erasing the
        // one blank makes it unclear again.
        Assert.Equal("scene: Stage\nFalse\nTrue\nFalse\n", Play("scene Stage 1", "press Board IsClear", "press Board SetClearData",
            "press Board IsClear", "tap 250 850", "press Board SetNumber 0", "press Board IsClear"));
    }

    [Fact]
    public void SetClearDataFillsTheAnswerAndEveryMark() {
        string shown = Play("scene Stage 1", "press Board SetClearData", "show");
        Assert.Equal("01/04  ", Cell(shown, 2, 0));
        // Each digit's nine squares are then filled, so all nine digits are listed.
        Assert.Contains("complete: 1 2 3 4 5 6 7 8 9\n", shown);
    }

    [Fact]
    public void SuspendedValuesAndMarksComeBackOnce() {
        // Value 4 at (2,0) and pencil mark 2 at (3,0) are saved before the stage is reopened.
        Play("scene Stage 1", "tap 250 850", "press Board SetNumber 4", "toggle InputMode", "tap 350 850",
             "press Board SetNumber 2", "press Board SaveSuspendData");
        string shown = Play("scene Stage 1", "show");
        Assert.Equal("01/04  ", Cell(shown, 2, 0));
        Assert.Contains("marks 3,0: 2\n", shown);
        // After the reload, both stored entries read empty, so the saved data comes back only
        // once.
        Assert.Equal("\n\n", Play("press Prefs GetSuspendData 1", "press Prefs GetSuspendTempData 1"));
        // Pencil marks alone leave the values equal to the question, and are kept all the same.
        Play("toggle InputMode", "tap 250 850", "press Board SetNumber 2", "press Board SaveSuspendData");
        Assert.Contains("marks 2,0: 2\n", Play("scene Stage 1", "show"));
    }

    [Fact]
    public void SavingIsSkippedForTheQuestionAndTheAnswer() {
        // Saving an untouched board, and then one equal to the answer, both leave stage 1's
        // suspend data empty.
        Play("scene Stage 1", "press Board SaveSuspendData");
        Assert.Equal("\n", Play("press Prefs GetSuspendData 1"));
        Play("press Board SetClearData", "press Board SaveSuspendData");
        Assert.Equal("\n", Play("press Prefs GetSuspendData 1"));
    }

    [Fact]
    public void CharaEditShowsSlotsGroupsAndLockedCandidates() {
        string shown = Play("scene CharaEdit", "show");
        // '*' marks the chosen slot. Among the candidates, 10 is locked and 11 and 12 are empty.
        Assert.Contains("slots: 1:01/01 あおい*  2:01/02 いちか  ", shown);
        Assert.Contains("group: さくら組 (さくら組, もみじ組)\n", shown);
        Assert.Contains("9:01/09 けい  10:lock ロック中  11:-  12:-\n", shown);
        Assert.Contains("from: 01/01 あおい\nto: hidden\nupdate: disabled\n", shown);
    }

    [Fact]
    public void ChangingGroupRedrawsCandidatesAndClearsTheChoice() {
        // Candidate 2 is picked first so that the switch to group 02 can be seen to drop that
        // choice.
        string shown = Play("scene CharaEdit", "press CharaEditManager OnClickReplacedChara 2", "select GroupList 1", "show");
        Assert.Contains("group: もみじ組 ", shown);
        Assert.Contains("candidates: 1:lock ロック中  2:lock ロック中  3:lock ロック中  4:lock ロック中  5:lock ロック中  6:-  ", shown);
        Assert.Contains("to: hidden\nupdate: disabled\n", shown);
    }

    [Fact]
    public void ChoosingASlotOrACandidatePreviewsIt() {
        string shown = Play("scene CharaEdit", "press CharaEditManager OnClickCurrentChara 3",
                            "press CharaEditManager OnClickReplacedChara 10", "show");
        Assert.Contains("3:01/03 うみ*", shown);
        Assert.Contains("from: 01/03 うみ\nto: lock ロック中\nupdate: enabled\n", shown);
    }

    [Fact]
    public void UpdateReplacesTheSlotForTheStageToo() {
        // Unlocking character 10 of group 01 first lets the update succeed. Afterwards stage 1's
        // given 1 at (4,1) shows the new character, and tap 450,750 points at it so its name
        // prints.
        string shown = Play("press Prefs UnlockChara 01 10", "scene CharaEdit",
                            "press CharaEditManager OnClickReplacedChara 10", "press CharaEditManager OnClickUpdate", "show");
        Assert.Contains("slots: 1:01/10 こはる*", shown);
        Assert.Contains("from: 01/10 こはる\nto: hidden\n", shown);
        shown = Play("scene Stage 1", "tap 450 750", "show");
        Assert.Equal("01/10* ", Cell(shown, 4, 1));
        Assert.Contains("name: こはる\n", shown);
    }

    [Fact]
    public void UpdateRefusesNoCandidateALockedOneAndOneInASlot() {
        Play("scene CharaEdit");
        // Each refusal prints an alert and leaves the slots unchanged: no candidate, a locked
        // candidate (10), and a candidate already in a slot (2).
        Assert.Equal("alert: キャラ候補を選択してください。\n", Play("press CharaEditManager OnClickUpdate"));
        Assert.StartsWith("alert: 選択したキャラはロック中です。",
            Play("press CharaEditManager OnClickReplacedChara 10", "press CharaEditManager OnClickUpdate"));
        Assert.Equal("alert: 既に選択済のキャラです。\n",
            Play("press CharaEditManager OnClickReplacedChara 2", "press CharaEditManager OnClickUpdate"));
        Assert.Contains("slots: 1:01/01 あおい*  2:01/02 いちか  ", Play("show"));
    }

    [Fact]
    public void BackLeavesForTitleAndRowForStage() {
        Assert.EndsWith("scene: Title\n", Play("scene CharaEdit", "key Escape"));
        Assert.EndsWith("scene: Title\n", Play("scene CharaEdit", "press CharaEditManager OnClickBack"));
        // OnClickRow with 01 opens the Stage scene, while both back actions return to Title.
        Assert.EndsWith("scene: Stage\n", Play("scene CharaEdit", "press CharaEditManager OnClickRow 01"));
    }

    [Fact]
    public void ShareAndReviewFollowThePlatform() {
        // On the Linux platform set for each test, Share uses the Android link and Review prints
        // nothing. On Android and iPhone, Review opens the store link of that platform.
        Assert.Equal("share: " + GameDefine.NAME + " " + GameDefine.ANDROID_URL + "\n", Play("press MarketingUtils Share"));
        Assert.Equal("", Play("press MarketingUtils Review"));
        Assert.Equal("open: " + GameDefine.ANDROID_URL + "\n", Play("platform Android", "press MarketingUtils Review"));
        Assert.Equal("share: " + GameDefine.NAME + " " + GameDefine.IOS_URL + "\nopen: " + GameDefine.IOS_URL + "\n",
            Play("platform IPhonePlayer", "press MarketingUtils Share", "press MarketingUtils Review"));
    }

    [Fact]
    public void JsonUtilsLooksUpTheData() {
        Assert.Equal(2, JsonUtils.GetStageCount());
        // Stage 2's question is a string of 81 characters, one per square.
        Assert.Equal(81, ((string)JsonUtils.GetQuestion("2")).Length);
        Assert.StartsWith("534678912", JsonUtils.GetAnswer("1"));
        Assert.Equal("もみじ組", JsonUtils.GetGroupName("02"));
        // Unknown keys give an empty string for names, while GetCharaJson gives null for character
        // 11 of group 01, just past its count of ten.
        Assert.Equal(string.Empty, JsonUtils.GetGroupName("09"));
        Assert.Equal(2, JsonUtils.GetGroupCount());
        Assert.Equal("すず", JsonUtils.GetCharaName("02", "03"));
        Assert.Equal(string.Empty, JsonUtils.GetCharaName("02", "09"));
        Assert.Null(JsonUtils.GetCharaJson("01", "11"));
        Assert.Equal(10, JsonUtils.GetCharaCount("01"));
    }
}
