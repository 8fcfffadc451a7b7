// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): project settings, files, encrypted
// config files, images, translations and the OS. res:// is the folder of project.godot; user://
// is $XDG_DATA_HOME/godot/app_userdata/<name>/ (default ~/.local/share), as Godot on Linux.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Godot;

public static class ProjectSettings
{
	private static string resFolder;
	private static Dictionary<string, string> settings;

	private static Dictionary<string, string> Settings
	{
		get
		{
			if (settings != null) return settings;
			// Each line of project.godot is read on its own. A value that spans several lines,
			// such as an array or a dictionary, therefore keeps only its first line here, while
			// the engine parses the whole value.
			resFolder = FindProjectFolder(AppContext.BaseDirectory) ?? FindProjectFolder(Directory.GetCurrentDirectory())
				?? throw new FileNotFoundException("project.godot not found above " + AppContext.BaseDirectory);
			settings = new Dictionary<string, string>();
			string section = "";
			foreach (string raw in File.ReadAllLines(Path.Combine(resFolder, "project.godot")))
			{
				string line = raw.Trim();
				if (line.StartsWith("[")) section = line.Trim('[', ']');
				else if (line.Contains('=') && !line.StartsWith(";"))
					settings[section + "/" + line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
			}
			return settings;
		}
	}

	private static string FindProjectFolder(string start)
	{
		for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "project.godot"))) return dir.FullName;
		return null;
	}

	public static Variant GetSetting(string name, Variant defaultValue = default)
	{
		if (!Settings.TryGetValue(name, out string text)) return defaultValue;
		if (text.StartsWith("\"")) return text.Trim('"');
		if (text == "true" || text == "false") return text == "true";
		// Only quoted strings, true, false and integers become typed values, and quotes are
		// trimmed without unescaping. Anything else, such as a float or PackedStringArray(...),
		// comes back as raw text, where the engine gives a float or an array.
		return long.TryParse(text, out long number) ? number : text;
	}

	public static string GlobalizePath(string path)
	{
		if (path.StartsWith("res://"))
		{
			_ = Settings;
			return Path.Combine(resFolder, path.Substring(6));
		}
		if (!path.StartsWith("user://")) return path;
		string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
		string user = Path.Combine(data, "godot", "app_userdata", GetSetting("application/config/name").AsString());
		Directory.CreateDirectory(user);
		return Path.Combine(user, path.Substring(7));
	}
}

public static class FileAccess
{
	public static string GetFileAsString(string path)
	{
		string file = ProjectSettings.GlobalizePath(path);
		return File.Exists(file) ? File.ReadAllText(file) : "";
	}
}

/// <summary>Keeps typed values; the encrypted file is AES-GCM under a key made from the password.</summary>
public partial class ConfigFile : RefCounted
{
	private readonly Dictionary<(string section, string key), Variant> values = new();
	private readonly List<(string section, string key)> order = new();

	public void SetValue(string section, string key, Variant value)
	{
		if (!values.ContainsKey((section, key))) order.Add((section, key));
		// Setting a null value stores and keeps it, unlike the engine, where a null value erases
		// the key.
		values[(section, key)] = value;
	}

	public Variant GetValue(string section, string key, Variant @default = default)
	{
		if (values.TryGetValue((section, key), out Variant value)) return value;
		if (@default.Obj == null) GD.PrintErr($"ERROR: Couldn't find the given section \"{section}\" and key \"{key}\", and no default was given.");
		return @default;
	}

	public bool HasSectionKey(string section, string key) => values.ContainsKey((section, key));

	public Error SaveEncryptedPass(string path, string password)
	{
		var text = new StringBuilder();
		foreach ((string section, string key) in order)
		{
			object value = values[(section, key)].Obj;
			string kind = value switch { bool => "b", int or long => "i", float or double => "f", _ => "s" };
			string written = value is IFormattable f ? f.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(value);
			text.Append(Uri.EscapeDataString(section)).Append('\t').Append(Uri.EscapeDataString(key)).Append('\t')
				.Append(kind).Append('\t').Append(Uri.EscapeDataString(written ?? "")).Append('\n');
		}
		byte[] plain = Encoding.UTF8.GetBytes(text.ToString());
		// The layout is a 12-byte nonce, a 16-byte tag, then the ciphertext, and it holds only
		// bool, int, float and string kinds. The engine's encrypted config files use another
		// format, so neither can read the other's.
		byte[] file = new byte[12 + 16 + plain.Length];
		RandomNumberGenerator.Fill(file.AsSpan(0, 12));
		using (var aes = new AesGcm(Key(password), 16))
			aes.Encrypt(file.AsSpan(0, 12), plain, file.AsSpan(28), file.AsSpan(12, 16));
		try
		{
			File.WriteAllBytes(ProjectSettings.GlobalizePath(path), file);
		}
		catch (IOException)
		{
			return Error.FileCantOpen;
		}
		return Error.Ok;
	}

	public Error LoadEncryptedPass(string path, string password)
	{
		string file = ProjectSettings.GlobalizePath(path);
		if (!File.Exists(file)) return Error.FileNotFound;
		byte[] data = File.ReadAllBytes(file);
		if (data.Length < 28) return Error.FileCorrupt;
		byte[] plain = new byte[data.Length - 28];
		try
		{
			using var aes = new AesGcm(Key(password), 16);
			aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
		}
		catch (CryptographicException)
		{
			return Error.FileCorrupt;
		}
		values.Clear();
		order.Clear();
		foreach (string line in Encoding.UTF8.GetString(plain).Split('\n', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] part = line.Split('\t');
			string text = Uri.UnescapeDataString(part[3]);
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			Variant value = part[2] switch { "b" => bool.Parse(text), "i" => long.Parse(text, inv), "f" => double.Parse(text, inv), _ => text };
			SetValue(Uri.UnescapeDataString(part[0]), Uri.UnescapeDataString(part[1]), value);
		}
		return Error.Ok;
	}

	private static byte[] Key(string password) => SHA256.HashData(Encoding.UTF8.GetBytes(password));
}

public partial class Image : Resource
{
	private byte[] png;

	public static Image LoadFromFile(string path) => new Image { png = File.ReadAllBytes(ProjectSettings.GlobalizePath(path)) };

	public Error LoadPngFromBuffer(byte[] buffer)
	{
		// Only the PNG signature letters are checked and the bytes are kept undecoded, so
		// SavePngToBuffer hands them back unchanged. The engine decodes the pixels and re-encodes
		// them on save.
		if (buffer == null || buffer.Length < 8 || buffer[1] != 'P' || buffer[2] != 'N' || buffer[3] != 'G')
		{
			GD.PrintErr("ERROR: Error parsing PNG buffer.");
			return Error.ParseError;
		}
		png = buffer;
		return Error.Ok;
	}

	public byte[] SavePngToBuffer() => png ?? System.Array.Empty<byte>();
}

public partial class Texture : Resource { }

public partial class Texture2D : Texture
{
	public virtual Image GetImage() => null;
}

public partial class ImageTexture : Texture2D
{
	private Image image;

	public static ImageTexture CreateFromImage(Image image) => new ImageTexture { image = image };

	public override Image GetImage() => image;
}

/// <summary>Serves the translations CSV (keys,en,es) behind the files project.godot names.</summary>
public static class TranslationServer
{
	private static string locale;
	private static Dictionary<string, Dictionary<string, string>> messages;

	public static void SetLocale(string newLocale) => locale = newLocale;
	public static string GetLocale() => locale ??= OS.GetLocale();

	public static StringName Translate(StringName message, StringName context = null)
	{
		messages ??= LoadMessages();
		string lang = GetLocale();
		foreach (string candidate in new[] { lang, lang.Split('_')[0] })
			if (messages.TryGetValue(candidate, out var table) && table.TryGetValue(message, out string text))
				return text;
		return message;
	}

	private static Dictionary<string, Dictionary<string, string>> LoadMessages()
	{
		var result = new Dictionary<string, Dictionary<string, string>>();
		string named = ProjectSettings.GetSetting("internationalization/locale/translations").AsString();
		var files = named.Split('"').Where(p => p.EndsWith(".translation"))
			.Select(p => p.Substring(0, p.LastIndexOf('.', p.Length - ".translation".Length - 1)) + ".csv").Distinct();
		foreach (string csv in files)
		{
			List<string[]> rows = ReadCsv(FileAccess.GetFileAsString(csv));
			for (int column = 1; column < rows[0].Length; column++)
			{
				var table = result.TryGetValue(rows[0][column], out var found) ? found : result[rows[0][column]] = new();
				foreach (string[] row in rows.Skip(1).Where(r => r.Length > column))
					table[row[0]] = row[column];
			}
		}
		return result;
	}

	private static List<string[]> ReadCsv(string text)
	{
		var rows = new List<string[]>();
		var row = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
			else if (c == '"') quoted = !quoted;
			else if (!quoted && c == ',') { row.Add(cell.ToString()); cell.Clear(); }
			else if (!quoted && c == '\n')
			{
				row.Add(cell.ToString().TrimEnd('\r'));
				cell.Clear();
				rows.Add(row.ToArray());
				row.Clear();
			}
			else cell.Append(c);
		}
		if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row.ToArray()); }
		return rows;
	}
}

public static class OS
{
	/// <summary>From LANG, else "en", as the engine reads it on Linux.</summary>
	public static string GetLocale()
	{
		string lang = Environment.GetEnvironmentVariable("LANG");
		if (string.IsNullOrEmpty(lang) || lang.StartsWith("C") || lang.StartsWith("POSIX")) return "en";
		return lang.Split('.', '@')[0];
	}

	/// <summary>
	/// This always returns Linux, whatever the host, while the engine names the platform it runs
	/// on.
	/// </summary>
	public static string GetName() => "Linux";

	/// <summary>There is no browser here: the address is printed.</summary>
	public static Error ShellOpen(string uri)
	{
		Console.WriteLine("OS.ShellOpen: " + uri);
		return Error.Ok;
	}
}
