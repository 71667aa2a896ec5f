// Stand-in for the GRFON data-format library (not available here): written from the game's callers; parses and writes the text form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GRFON {

	// Base of values and collections.
	public abstract class GrfonNode {
		// 1-based source line this node was parsed from; 0 for nodes built in code.
		public int lineNum;

		public abstract void SerializeTo(GrfonOutput output, bool isDocument, bool compact);

		public int ToInt() { int v; return TryInt(out v) ? v : 0; }
		public float ToFloat() { float v; return TryFloat(out v) ? v : 0f; }

		internal virtual bool TryInt(out int v) { v = 0; return false; }
		internal virtual bool TryFloat(out float v) { v = 0f; return false; }

		// One-line text of this node; item: written as an unkeyed list item.
		internal abstract string Inline(bool item);
		// Writes the node after a key or indent, leaving the last line open.
		internal abstract void Write(GrfonOutput o, string indent, bool compact, bool item);

		public static implicit operator GrfonNode(string s) { return s == null ? null : new GrfonValue(s); }
		public static implicit operator GrfonNode(int i) { return new GrfonValue(i.ToString(CultureInfo.InvariantCulture)); }
		public static implicit operator GrfonNode(float f) { return new GrfonValue(f, "R"); }

		// Escapes what the parser would otherwise read as syntax or trim away.
		internal static string Escape(string v, bool colon) {
			var sb = new StringBuilder(v.Length + 4);
			for (int i = 0; i < v.Length; i++) {
				char c = v[i];
				switch (c) {
				case '\\': case ';': case '{': case '}': sb.Append('\\').Append(c); continue;
				case '\n': sb.Append("\\n"); continue;
				case '\r': sb.Append("\\r"); continue;
				case ':': if (colon) sb.Append('\\'); sb.Append(c); continue;
				case '/': if (i + 1 < v.Length && v[i + 1] == '/') sb.Append('\\'); sb.Append(c); continue;
				}
				if (char.IsWhiteSpace(c) && (i == 0 || i == v.Length - 1)) {
					sb.Append('\\').Append(c == '\t' ? 't' : c);
					continue;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}

	// A single text value.
	public class GrfonValue : GrfonNode {
		public string value;

		public GrfonValue(string value) { this.value = value ?? string.Empty; }
		public GrfonValue(float f, string format) { value = f.ToString(format, CultureInfo.InvariantCulture); }
		// Numbers written space-separated.
		public GrfonValue(IEnumerable<float> list, string format) {
			var parts = new List<string>();
			if (list != null) foreach (float f in list) parts.Add(f.ToString(format, CultureInfo.InvariantCulture));
			value = string.Join(" ", parts);
		}

		public override string ToString() { return value ?? string.Empty; }

		internal override bool TryInt(out int v) {
			string s = ToString().Trim();
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return true;
			double d;
			if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || double.IsNaN(d)) return false;
			v = d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d;
			return true;
		}

		internal override bool TryFloat(out float v) {
			return float.TryParse(ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v);
		}

		// An empty list item is written as \e so it is not skipped as a blank entry.
		internal override string Inline(bool item) {
			string s = ToString();
			return item && s.Length == 0 ? "\\e" : Escape(s, item);
		}

		internal override void Write(GrfonOutput o, string indent, bool compact, bool item) { o.Print(Inline(item), false); }

		public override void SerializeTo(GrfonOutput output, bool isDocument, bool compact) { output.Print(Inline(true), true); }
	}

	// Keyed entries (written sorted by key) plus an ordered list of unkeyed items.
	public class GrfonCollection : GrfonNode, IEnumerable<GrfonNode> {
		readonly SortedDictionary<string, GrfonNode> map = new SortedDictionary<string, GrfonNode>(StringComparer.Ordinal);
		readonly List<GrfonNode> list = new List<GrfonNode>();
		// Write this collection on one line even inside a multi-line document.
		public bool preferCompactOutput;

		// Missing key gives null; setting null removes the key.
		public GrfonNode this[string key] {
			get { GrfonNode n; return key != null && map.TryGetValue(key, out n) ? n : null; }
			set {
				if (key == null) return;
				if (value == null) map.Remove(key); else map[key] = value;
			}
		}

		// List item by position; out of range gives null, setting past the end appends.
		public GrfonNode this[int index] {
			get { return index >= 0 && index < list.Count ? list[index] : null; }
			set {
				if (index < 0) return;
				GrfonNode n = value ?? new GrfonValue(string.Empty);
				while (list.Count < index) list.Add(new GrfonValue(string.Empty));
				if (index < list.Count) list[index] = n; else list.Add(n);
			}
		}

		public void Add(GrfonNode node) { if (node != null) list.Add(node); }
		public int ListCount { get { return list.Count; } }
		// Snapshot of the keys, sorted.
		public ICollection<string> Keys { get { return new List<string>(map.Keys); } }
		public bool ContainsKey(string key) { return key != null && map.ContainsKey(key); }

		public string GetString(string key, string defaultValue = null) {
			var v = this[key] as GrfonValue;
			return v != null ? v.ToString() : defaultValue;
		}

		public int GetInt(string key, int defaultValue = 0) {
			GrfonNode n = this[key]; int v;
			return n != null && n.TryInt(out v) ? v : defaultValue;
		}

		public float GetFloat(string key, float defaultValue = 0f) {
			GrfonNode n = this[key]; float v;
			return n != null && n.TryFloat(out v) ? v : defaultValue;
		}

		// Missing key gives null, or a new empty collection stored under key when createIfMissing.
		public GrfonCollection GetCollection(string key, bool createIfMissing = false) {
			var c = this[key] as GrfonCollection;
			if (c == null && createIfMissing) {
				c = new GrfonCollection();
				if (!ContainsKey(key)) this[key] = c;
			}
			return c;
		}

		// A collection's list items as text, or a single value as a one-item list.
		public List<string> GetStringList(string key, bool createIfMissing = false) {
			GrfonNode n = this[key];
			if (n == null) return createIfMissing ? new List<string>() : null;
			var result = new List<string>();
			var c = n as GrfonCollection;
			if (c == null) result.Add(n.ToString());
			else foreach (GrfonNode item in c.list) result.Add(item.ToString());
			return result;
		}

		public IEnumerator<GrfonNode> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }

		public override string ToString() { return Inline(false); }

		// Entries as one-line texts: keyed first, then list items.
		List<string> Parts() {
			var parts = new List<string>();
			foreach (var kv in map) parts.Add(Escape(kv.Key, true) + ": " + kv.Value.Inline(false));
			foreach (GrfonNode n in list) parts.Add(n.Inline(true));
			return parts;
		}

		internal override string Inline(bool item) { return "{" + string.Join("; ", Parts()) + "}"; }

		// One line per entry at the given indent.
		void WriteLines(GrfonOutput o, string indent) {
			foreach (var kv in map) {
				o.Print(indent + Escape(kv.Key, true) + ": ", false);
				kv.Value.Write(o, indent, false, false);
				o.Print(string.Empty, true);
			}
			foreach (GrfonNode n in list) {
				o.Print(indent, false);
				n.Write(o, indent, false, true);
				o.Print(string.Empty, true);
			}
		}

		internal override void Write(GrfonOutput o, string indent, bool compact, bool item) {
			if (compact || preferCompactOutput || (map.Count == 0 && list.Count == 0)) {
				o.Print(Inline(item), false);
				return;
			}
			o.Print("{", true);
			WriteLines(o, indent + "\t");
			o.Print(indent + "}", false);
		}

		// A document has no outer braces; compact puts it all on one line.
		public override void SerializeTo(GrfonOutput output, bool isDocument, bool compact) {
			compact = compact || preferCompactOutput;
			if (!isDocument) {
				Write(output, string.Empty, compact, false);
				output.Print(string.Empty, true);
			} else if (compact) {
				if (map.Count > 0 || list.Count > 0) output.Print(string.Join("; ", Parts()), true);
			} else {
				WriteLines(output, string.Empty);
			}
		}
	}

	// ---- Output ----

	public abstract class GrfonOutput {
		// Appends text to the current line, then ends the line if terminateLine.
		public abstract void Print(string text, bool terminateLine);
	}

	// Collects lines in memory.
	public class GrfonBufferOutput : GrfonOutput {
		readonly List<string> lines = new List<string>();
		readonly StringBuilder current = new StringBuilder();

		public override void Print(string text, bool terminateLine) {
			current.Append(text);
			if (terminateLine) {
				lines.Add(current.ToString());
				current.Length = 0;
			}
		}

		// Finished lines, plus any unfinished last line.
		public List<string> Lines {
			get {
				var all = new List<string>(lines);
				if (current.Length > 0) all.Add(current.ToString());
				return all;
			}
		}

		public string Text(string separator) { return string.Join(separator ?? string.Empty, Lines); }
	}

	// Writes UTF-8 text to a stream; Dispose flushes but leaves the stream open for its owner.
	public class GrfonStreamOutput : GrfonOutput, IDisposable {
		StreamWriter writer;

		public GrfonStreamOutput(Stream stream) {
			if (stream != null) writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true);
		}

		public override void Print(string text, bool terminateLine) {
			if (writer == null) return;
			writer.Write(text);
			if (terminateLine) writer.Write('\n');
		}

		public void Dispose() {
			if (writer == null) return;
			writer.Flush();
			writer.Dispose();
			writer = null;
		}
	}

	// ---- Input ----

	// Source text for the parser; a null stream reads as empty. Streams are read whole and left open.
	public abstract class GrfonInput {
		internal string text = string.Empty;

		protected void SetText(string s) {
			s = s ?? string.Empty;
			text = s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}

		protected void ReadStream(Stream stream) {
			if (stream == null) return;
			using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true)) SetText(reader.ReadToEnd());
		}
	}

	public class GrfonStringInput : GrfonInput {
		public GrfonStringInput(string s) { SetText(s); }
		public GrfonStringInput(Stream stream) { ReadStream(stream); }
	}

	public class GrfonStreamInput : GrfonInput {
		public GrfonStreamInput(Stream stream) { ReadStream(stream); }
	}

	// ---- Parser ----

	// Entries are split by newlines or ';': "key: value", a bare value, or "{ ... }" (nestable, may
	// sit on one line). "//" starts a comment. '\' takes the next character literally (\n, \r, \t
	// decode; \e is nothing). Tolerant: a stray '}' is skipped, a missing '}' is closed at the end.
	public class GrfonDeserializer {
		readonly string s;
		int pos, line;

		public GrfonDeserializer(GrfonInput input) { s = input != null ? input.text : string.Empty; }

		// Returns the root collection (empty for empty input); never null.
		public GrfonCollection Parse() {
			pos = 0;
			line = 1;
			var root = new GrfonCollection();
			root.lineNum = 1;
			ParseEntries(root, false);
			return root;
		}

		char At(int i) { return i < s.Length ? s[i] : '\0'; }
		bool CommentAt(int i) { return At(i) == '/' && At(i + 1) == '/'; }

		void ParseEntries(GrfonCollection c, bool nested) {
			while (true) {
				SkipSeparators();
				if (pos >= s.Length) return;
				if (s[pos] == '}') {
					pos++;
					if (nested) return;
					continue;
				}
				int startLine = line;
				string key = null;
				GrfonNode node;
				if (s[pos] == '{') {
					node = ParseBraced();
				} else {
					string text = ReadScalar(true);
					if (At(pos) == ':') {
						pos++;
						key = text;
						while (pos < s.Length && s[pos] != '\n' && char.IsWhiteSpace(s[pos])) pos++;
						node = At(pos) == '{' ? ParseBraced() : new GrfonValue(ReadScalar(false));
					} else {
						node = new GrfonValue(text);
					}
				}
				node.lineNum = startLine;
				if (!string.IsNullOrEmpty(key)) c[key] = node; else c.Add(node);
			}
		}

		GrfonCollection ParseBraced() {
			pos++;
			var c = new GrfonCollection();
			ParseEntries(c, true);
			return c;
		}

		// Skips whitespace, newlines, ';' and comments.
		void SkipSeparators() {
			while (pos < s.Length) {
				char ch = s[pos];
				if (ch == '\n') { line++; pos++; }
				else if (ch == ';' || char.IsWhiteSpace(ch)) pos++;
				else if (CommentAt(pos)) { while (pos < s.Length && s[pos] != '\n') pos++; }
				else break;
			}
		}

		// Reads text up to a separator, '}', comment (or ':' for a key), decoding escapes and
		// trimming unescaped outer whitespace.
		string ReadScalar(bool keyMode) {
			var sb = new StringBuilder();
			int keep = 0;
			while (pos < s.Length) {
				char ch = s[pos];
				if (ch == '\\') {
					pos++;
					char e = At(pos);
					if (pos >= s.Length || e == '\n' || e == '\r') continue;
					pos++;
					if (e != 'e') sb.Append(e == 'n' ? '\n' : e == 'r' ? '\r' : e == 't' ? '\t' : e);
					keep = sb.Length;
					continue;
				}
				if (ch == '\n' || ch == ';' || ch == '}' || (keyMode && ch == ':') || CommentAt(pos)) break;
				pos++;
				if (char.IsWhiteSpace(ch)) {
					if (sb.Length > 0) sb.Append(ch);
					continue;
				}
				sb.Append(ch);
				keep = sb.Length;
			}
			sb.Length = keep;
			return sb.ToString();
		}
	}
}
