/*
 * Reads the game's JSON data files from Resources through SimpleJSON: stages keyed by id with
 * question and answer strings, a group list of [id, name] pairs, and character lists keyed by
 * group id. Every call loads and parses its file again, with no caching.
 */
using UnityEngine;
using SimpleJSON;

public class JsonUtils {

	public static JSONNode GetStageJson(){
		var data = Resources.Load<TextAsset>("Data/stage");
		return JSON.Parse(data.text);
	}

	/// <summary>
	/// The returned node converts implicitly to string, which is how Board stores it.
	/// </summary>
	public static JSONNode GetQuestion(string stageId){
		var json = JsonUtils.GetStageJson();
		return json[stageId]["question"];
	}

	public static JSONNode GetAnswer(string stageId){
		var json = JsonUtils.GetStageJson();
		return json[stageId]["answer"];
	}

	public static int GetStageCount(){
		var json = JsonUtils.GetStageJson();
		return json.Count;
	}

    public static JSONArray GetGroupJson() {
        var data = Resources.Load<TextAsset>("Data/group");
        var json = JSON.Parse(data.text);
        return json["list"].AsArray;
    }

    /// <summary>
    /// Returns an empty string for an unknown group id.
    /// </summary>
    public static string GetGroupName(string groupId) {
        var json = JsonUtils.GetGroupJson();
        for (int i = 0; i < json.Count; i++) {
            var jsonGroup = json[i].AsArray;
            string jsonGroupId = jsonGroup[0];
            if (jsonGroupId.Equals(groupId)) {
                return jsonGroup[1];
            }
        }
        return string.Empty;
    }

    public static int GetGroupCount() {
        var json = JsonUtils.GetGroupJson();
        return json.Count;
    }

	public static JSONArray GetCharaJson(string groupId) {
        var data = Resources.Load<TextAsset>("Data/chara");
        var json = JSON.Parse(data.text);
        return json[groupId].AsArray;
    }

    /// <summary>
    /// Searches the group's list in order for the [id, name] entry and returns null when the id is
    /// absent.
    /// </summary>
    public static JSONArray GetCharaJson(string groupId, string charaId){
        var json = JsonUtils.GetCharaJson(groupId);
        for (int i = 0; i < json.Count; i++) {
            var jsonChara = json[i].AsArray;
            string jsonCharaId = jsonChara[0];
            if (jsonCharaId.Equals(charaId)) {
                return jsonChara;
            }
        }
        return null;
    }

    public static string GetCharaName(string groupId, string charaId){
        var json = JsonUtils.GetCharaJson(groupId, charaId);
        if (json == null) {
            return string.Empty;
        }
        return json[1];
    }

    /// <summary>
    /// Size of the group's character list, which the edit screen uses to hide unused candidate
    /// views.
    /// </summary>
    public static int GetCharaCount(string groupId){
        var json = JsonUtils.GetCharaJson(groupId);
        return json.Count;
    }
}
