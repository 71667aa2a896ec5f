/*
 * Remembers window positions, sizes and other small settings between runs. Values are kept by
 * key in memory and written to a GRFON file in the prefs folder by SaveToDisk; a position and a
 * size saved under the same key are kept apart.
 */
using System.IO;
using UnityEngine;
using GRFON;

public static class SavedPositions {
	static GrfonCollection data;

	static string FilePath() {
		return FileUtils.PathCombine(FileUtils.PrefsFolder(), "Positions.grfon");
	}

	static GrfonCollection Data() {
		if (data == null) {
			Stream stream = FileUtils.ReadStreamForPath(FilePath());
			data = new GrfonDeserializer(new GrfonStreamInput(stream)).Parse();
			if (stream != null) {
				stream.Dispose();
			}
		}
		return data;
	}

	public static Vector2 LoadPosition(string key, Vector2 defaultValue) {
		GrfonValue value = Data()[key + ".position"] as GrfonValue;
		return value == null ? defaultValue : value.ToVector2();
	}

	public static bool LoadBool(string key, bool defaultValue) {
		return Data().GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static float LoadFloat(string key, float defaultValue) {
		return Data().GetFloat(key, defaultValue);
	}

	public static void SavePosition(string key, Vector2 position) {
		Data()[key + ".position"] = position.ToGrfon();
	}

	public static void SaveSize(string key, Vector2 size) {
		Data()[key + ".size"] = size.ToGrfon();
	}

	public static void SaveBool(string key, bool value) {
		Data()[key] = value ? 1 : 0;
	}

	public static void SaveFloat(string key, float value) {
		Data()[key] = value;
	}

	public static void SaveToDisk() {
		FileUtils.WriteToFile(Data(), FilePath());
	}
}
