/*
 * Builds the game's data paths and opens streams for them, choosing through Available between the
 * real file system and a static dictionary of in-memory streams keyed by path string. Folder
 * getters nest, so DesignsFolder goes through GameDataFolder, GamesFolder and RootDataFolder, and
 * on disk each creates its directory when missing. WriteToFile serializes a GRFON collection
 * through WriteStreamForPath; reading, listing, deleting and replacing use the same dictionary, so
 * in memory a file exists only after a write made during this run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using GRFON;
using MiscUtil.IO;

/// File access for game data; falls back to in-memory streams where the file system is not available
public static class FileUtils {
	/// <summary>
	/// Streams stay here for the whole run; Dispose leaves them open, so later reads still see the
	/// written bytes.
	/// </summary>
	static Dictionary<string, Stream> memoryStreams = new Dictionary<string, Stream>();

	/// <summary>
	/// The desktop game keeps its data on disk, so the in-memory branches are not taken.
	/// </summary>
	public static bool Available() {
		return true;
	}

	public static string RootDataFolder() {
		if (!Available()) {
			// In memory a design path becomes "mem/Games/<game>/Designs/<name>.design".
			return "mem";
		}
		string folder;
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		} else {
			folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);
			// Personal may resolve to the Documents folder; stepping up one level puts
			// Library/Application Support under the home folder.
			if (Path.GetFileName(folder) == "Documents") {
				folder = Directory.GetParent(folder).FullName;
			}
			folder = PathCombine(folder, "Library/Application Support");
		}
		folder = PathCombine(folder, "HighFrontier");
		if (Available() && !Directory.Exists(folder)) {
			Debug.Log("Creating game data folder: " + folder);
			Directory.CreateDirectory(folder);
		}
		return folder;
	}

	public static string GamesFolder() {
		string folder = PathCombine(RootDataFolder(), "Games");
		if (Available() && !Directory.Exists(folder)) {
			Debug.Log("Creating games folder: " + folder);
			Directory.CreateDirectory(folder);
		}
		return folder;
	}

	public static string GameDataFolder(string gameName = null) {
		if (gameName == null) {
			// A null name means the game held in GameFiles.current.
			gameName = GameFiles.current;
		}
		string folder = PathCombine(GamesFolder(), gameName);
		if (Available() && !Directory.Exists(folder)) {
			Debug.Log("Creating game data folder: " + folder);
			Directory.CreateDirectory(folder);
		}
		return folder;
	}

	public static string PathCombine(string basepath, string filename) {
		if (filename == null) {
			filename = string.Empty;
		}
		if (Available()) {
			return Path.Combine(basepath, filename);
		}
		// Joins with a slash; a null filename gives a trailing slash, so PathCombine("mem", null)
		// is "mem/".
		return basepath + "/" + filename;
	}

	public static void CreateDirectory(string path) {
		if (Available() && !Directory.Exists(path)) {
			Debug.Log("Creating folder: " + path);
			Directory.CreateDirectory(path);
		}
	}

	public static string DesignsFolder() {
		string folder = PathCombine(GameDataFolder(null), "Designs");
		if (Available() && !Directory.Exists(folder)) {
			Debug.Log("Creating designs folder: " + folder);
			Directory.CreateDirectory(folder);
		}
		return folder;
	}

	public static bool MoveOldDataFolders(string newPath) {
		bool moved = false;
		moved = MoveOldDataFolder("Designs", newPath);
		// The call comes before the OR so Colonies is still tried when Designs was already moved.
		moved = MoveOldDataFolder("Colonies", newPath) || moved;
		return moved;
	}

	static bool MoveOldDataFolder(string name, string newPath) {
		if (!Available()) {
			return false;
		}
		string oldPath = PathCombine(RootDataFolder(), name);
		if (Directory.Exists(oldPath)) {
			try {
				Directory.Move(oldPath, PathCombine(newPath, name));
				return true;
			} catch {
				Debug.LogError("Got exception while trying to move " + oldPath + " to " + newPath);
			}
		}
		return false;
	}

	public static string PrefsFolder() {
		string folder = PathCombine(RootDataFolder(), "Prefs");
		if (Available() && !Directory.Exists(folder)) {
			Debug.Log("Creating prefs folder: " + folder);
			Directory.CreateDirectory(folder);
		}
		return folder;
	}

	public static string PathForDesignFile(string designName) {
		// For "Hub" this gives the Designs folder path plus "/Hub.design" in memory.
		return PathCombine(DesignsFolder(), designName + ".design");
	}

	public static string FilterForDesignFiles() {
		return "*.design";
	}

	public static string DesignNameForPath(string path) {
		return Path.GetFileNameWithoutExtension(path);
	}

	public static string ColoniesFolder() {
		string folder = PathCombine(GameDataFolder(null), "Colonies");
		if (Available() && !Directory.Exists(folder)) {
			Debug.Log("Creating colonies folder: " + folder);
			Directory.CreateDirectory(folder);
		}
		return folder;
	}

	public static string PathForColonyFile(string colonyName) {
		return PathCombine(ColoniesFolder(), colonyName + ".colony");
	}

	/// <summary>
	/// Shares the colonies folder, but its name does not match "*.colony", so AllColonyFiles leaves
	/// it out.
	/// </summary>
	public static string PathForSquawkLog(string colonyName) {
		return PathCombine(ColoniesFolder(), colonyName + "-squawk.log");
	}

	public static string FilterForColonyFiles() {
		return "*.colony";
	}

	public static string[] AllColonyFiles() {
		return GetFiles(ColoniesFolder(), FilterForColonyFiles());
	}

	public static string ColonyNameForPath(string path) {
		return Path.GetFileNameWithoutExtension(path);
	}

	public static Stream ReadStreamForPath(string path) {
		try {
			if (Available()) {
				return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			// An unknown path throws KeyNotFoundException here, which the catch turns into a null
			// return.
			Stream stream = memoryStreams[path];
			// Rewinding lets every reader start from the first byte even after earlier reads or
			// writes.
			stream.Seek(0L, SeekOrigin.Begin);
			// The MiscUtil wrapper keeps callers from closing the shared stream when they close
			// what they got.
			return new NonClosingStreamWrapper(stream);
		} catch {
			return null;
		}
	}

	public static Stream WriteStreamForPath(string path) {
		if (Available()) {
			// FileMode.Create truncates an existing file.
			return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
		}
		Stream stream;
		if (memoryStreams.ContainsKey(path)) {
			stream = memoryStreams[path];
			stream.SetLength(0L);
		} else {
			stream = new MemoryStream();
			memoryStreams[path] = stream;
		}
		return new NonClosingStreamWrapper(stream);
	}

	public static void WriteToFile(GrfonCollection data, string path, string headerComment = null) {
		GrfonBufferOutput output = new GrfonBufferOutput();
		// Serializing before opening the stream means a failure here never opens or truncates the
		// target.
		data.SerializeTo(output, true, false);
		Stream stream = WriteStreamForPath(path);
		try {
			StreamWriter writer = new StreamWriter(stream);
			if (!string.IsNullOrEmpty(headerComment)) {
				writer.WriteLine("// " + headerComment);
			}
			writer.Write(output.Text("\n"));
			// The writer is flushed but not disposed, since disposing it would close the stream
			// underneath.
			writer.Flush();
			stream.Flush();
		} finally {
			// Only disk streams are disposed; in-memory streams stay registered.
			Dispose(stream);
		}
	}

	public static string[] GetFiles(string directory, string filter = "") {
		if (Available()) {
			return Directory.GetFiles(directory, filter);
		}
		List<string> files = new List<string>();
		foreach (KeyValuePair<string, Stream> entry in memoryStreams) {
			// Memory entries match by path prefix, so files inside subfolders of directory are
			// included as well.
			if (!entry.Key.StartsWith(directory)) {
				continue;
			}
			// With the default empty filter the pattern is "^$", which matches no non-empty path,
			// so nothing is returned.
			if (!MatchesFilter(entry.Key, filter)) {
				continue;
			}
			files.Add(entry.Key);
		}
		return files.ToArray();
	}

	public static string[] GetDirectories(string directory) {
		if (Available()) {
			Debug.Log("Getting directories in: " + directory);
			string[] directories = Directory.GetDirectories(directory);
			foreach (string dir in directories) {
				Debug.Log("  GOT: " + dir);
			}
			return directories;
		}
		// Memory mode has no folders, so no directories are ever listed.
		return new string[0];
	}

	public static void Delete(string path) {
		if (Available()) {
			File.Delete(path);
		} else {
			// Removing a path that is not stored does nothing.
			memoryStreams.Remove(path);
		}
	}

	public static void Replace(string source, string dest) {
		if (Available()) {
			try {
				File.Replace(source, dest, null, true);
			} catch (FileNotFoundException) {
				File.Move(source, dest);
			}
		} else {
			// An existing dest entry is overwritten; a missing source throws KeyNotFoundException.
			memoryStreams[dest] = memoryStreams[source];
			memoryStreams.Remove(source);
		}
	}

	public static void Dispose(Stream stream) {
		if (Available()) {
			stream.Dispose();
		}
	}

	public static bool MatchesFilter(this string str, string glob) {
		// "*.colony" becomes "^.*\.colony$": star means any run, question mark one character,
		// everything else literal.
		string pattern = "^" + Regex.Escape(glob).Replace("\\*", ".*").Replace("\\?", ".") + "$";
		// Matching ignores case, so "A.COLONY" passes "*.colony".
		return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline).IsMatch(str);
	}
}
