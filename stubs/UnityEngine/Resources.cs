// Stand-in for the Unity engine's Resources.Load: reads Resources/<path>.prefab beside the program,
// a prefab in Unity's YAML form, and builds its GameObject tree (names and parents); null when
// there is no such file. The tree is a prefab, not a scene object: Instantiate puts a copy in the
// scene.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
			if (!File.Exists(file))
				return null;
			var names = new Dictionary<string, string>();
			var owners = new Dictionary<string, string>();
			var fathers = new Dictionary<string, string>();
			string kind = null, id = null;
			foreach (string rawLine in File.ReadAllLines(file))
			{
				string line = rawLine.Trim();
				if (line.StartsWith("--- !u!"))
				{
					string[] header = line.Substring(7).Split(' ');
					kind = header[0];
					id = header[1].TrimStart('&');
				}
				else if (kind == "1" && line.StartsWith("m_Name:"))
					names[id] = line.Substring(7).Trim();
				else if (kind != "1" && line.StartsWith("m_GameObject:"))
					owners[id] = FileId(line);
				else if (kind != "1" && line.StartsWith("m_Father:"))
					fathers[id] = FileId(line);
			}
			var built = new Dictionary<string, GameObject>();
			foreach (var entry in names)
			{
				built[entry.Key] = new GameObject(entry.Value);
				Engine.objects.Remove(built[entry.Key]);
			}
			GameObject root = null;
			foreach (var entry in owners)
			{
				string father;
				if (fathers.TryGetValue(entry.Key, out father) && owners.ContainsKey(father))
					built[entry.Value].transform.parent = built[owners[father]].transform;
				else
					root = built[entry.Value];
			}
			return root;
		}

		private static string FileId(string line)
		{
			int start = line.IndexOf("fileID:") + 7;
			return line.Substring(start).Trim(' ', '}');
		}
	}
}
