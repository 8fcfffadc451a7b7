// The host: the one short program that does Godot's part on these machines. It reads
// project.godot, adds the autoloads, loads the main scene and runs frames until Quit, printing a
// line whenever the scene or the windows showing change. The update server stand-in answers the
// update check.
using System;
using System.Linq;
using System.Threading;
using Godot;

public static class Program
{
	private static UpdateServer.UpdateServer updateServer;

	public static void Main()
	{
		SceneTree tree = Boot();
		string shown = "";
		while (!tree.HasQuit)
		{
			string now = Describe(tree);
			if (now != shown) Console.WriteLine(shown = now);
			tree.RunFrame();
			Thread.Sleep(16);
		}
		Console.WriteLine("quit");
	}

	/// <summary>Starts the program as the engine does: autoloads first, then the main scene.</summary>
	public static SceneTree Boot()
	{
		SceneTable.Register();
		updateServer ??= new UpdateServer.UpdateServer(ProjectSettings.GetSetting("application/config/version").AsString());
		UpdateChecker.versionUrl = updateServer.VersionUrl;
		var tree = new SceneTree();
		string[] project = System.IO.File.ReadAllLines(ProjectSettings.GlobalizePath("res://project.godot"));
		foreach (string line in project.SkipWhile(l => l != "[autoload]").Skip(1).TakeWhile(l => !l.StartsWith("[")).Where(l => l.Contains('=')))
		{
			string name = line.Substring(0, line.IndexOf('='));
			string script = ProjectSettings.GetSetting("autoload/" + name).AsString().TrimStart('*');
			Type type = typeof(Program).Assembly.GetType(System.IO.Path.GetFileNameWithoutExtension(script));
			var autoload = (Node)Activator.CreateInstance(type);
			autoload.Name = name;
			tree.Root.AddChild(autoload);
		}
		tree.StartScene(ProjectSettings.GetSetting("application/run/main_scene").AsString());
		return tree;
	}

	/// <summary>The current scene, then the sub-scenes and windows that are showing.</summary>
	public static string Describe(SceneTree tree)
	{
		var showing = tree.Root.SelfAndDescendants()
			.Where(n => n != tree.Root && n != tree.CurrentScene
				&& (n is Window { Visible: true } || n.SceneFilePath.StartsWith("res://Assets/Scenes/")))
			.Select(n => n.Name.ToString());
		return $"scene: {tree.CurrentScene?.Name} | showing: {string.Join(", ", showing.DefaultIfEmpty("-"))}";
	}
}
