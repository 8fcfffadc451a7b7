// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): resources, scenes and output.
// Scenes: the .tscn files belong to the editor and are not in these files; the host's scene table
// says which script sits on a scene's root and which other script nodes the scene holds, and
// Instantiate fills each [Export] node field still null as the scene file would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot;

public partial class RefCounted : GodotObject { }

public partial class Resource : RefCounted
{
	public string ResourcePath { get; set; } = "";
}

/// <summary>Stand-in member: what a scene file would hold, for the host's scene table.</summary>
public sealed class SceneSpec
{
	public Type Root;
	/// <summary>The scene's other script nodes, children of the root, each with its node name.</summary>
	public (Type type, string name)[] Nodes = System.Array.Empty<(Type, string)>();
	/// <summary>Node types the scene gives some fields ("Owner.field"), where the field's type is plainer.</summary>
	public Dictionary<string, Type> FieldTypes = new();
}

public partial class PackedScene : Resource
{
	/// <summary>Stand-in member: the scene table, filled by the host.</summary>
	public static readonly Dictionary<string, SceneSpec> Table = new();

	public Node Instantiate()
	{
		if (!Table.TryGetValue(ResourcePath, out SceneSpec spec))
		{
			GD.PrintErr($"ERROR: Scene '{ResourcePath}' is not in the host's scene table.");
			return null;
		}
		var root = (Node)Activator.CreateInstance(spec.Root);
		root.Name = spec.Root.Name;
		root.SceneFilePath = ResourcePath;
		var pending = new Queue<Node>();
		pending.Enqueue(root);
		foreach ((Type type, string name) in spec.Nodes)
		{
			var node = (Node)Activator.CreateInstance(type);
			node.Name = name;
			root.AddChild(node);
			pending.Enqueue(node);
		}
		while (pending.Count > 0)
			FillExports(pending.Dequeue(), root, spec, pending);
		return root;
	}

	private static void FillExports(Node owner, Node root, SceneSpec spec, Queue<Node> pending)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		var fields = new List<FieldInfo>();
		for (Type type = owner.GetType(); type.Namespace != "Godot"; type = type.BaseType)
			fields.InsertRange(0, type.GetFields(flags));
		foreach (FieldInfo field in fields)
		{
			if (field.GetCustomAttribute<ExportAttribute>() == null || !typeof(Node).IsAssignableFrom(field.FieldType) || field.GetValue(owner) != null)
				continue;
			Node node;
			if (spec.FieldTypes.TryGetValue(owner.GetType().Name + "." + field.Name, out Type given) || field.FieldType.Namespace == "Godot")
			{
				node = (Node)Activator.CreateInstance(given ?? field.FieldType);
				node.Name = char.ToUpperInvariant(field.Name[0]) + field.Name.Substring(1);
				owner.AddChild(node);
			}
			else
			{
				var held = fields.Select(f => f.GetValue(owner)).ToList();
				node = root.SelfAndDescendants().FirstOrDefault(n => field.FieldType.IsInstanceOfType(n) && !held.Contains(n));
				if (node == null)
				{
					node = (Node)Activator.CreateInstance(field.FieldType);
					node.Name = field.FieldType.Name;
					root.AddChild(node);
					pending.Enqueue(node);
				}
			}
			field.SetValue(owner, node);
		}
	}
}

public static class ResourceLoader
{
	public static T Load<T>(string path, string typeHint = null) where T : class => (T)(object)GD.Load(path);
}

public static partial class GD
{
	public static Resource Load(string path)
	{
		if (path.EndsWith(".tscn")) return new PackedScene { ResourcePath = path };
		PrintErr($"ERROR: No loader found for resource: {path}.");
		return null;
	}

	public static T Load<T>(string path) where T : class => Load(path) as T;

	public static void Print(string what) => Console.WriteLine(what);
	public static void Print(params Variant[] what) => Console.WriteLine(string.Concat(what.Select(v => v.ToString())));
	public static void PrintErr(string what) => Console.Error.WriteLine(what);
	public static void PrintErr(params Variant[] what) => Console.Error.WriteLine(string.Concat(what.Select(v => v.ToString())));
}
