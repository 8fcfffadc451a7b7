// Starts ME Stock as the host does, on a user folder of the test run's own, and drives it the way
// the scenes would: inputs set on the nodes the scripts read, handlers called as buttons call them.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class App
{
	public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "mestock-tests-" + Environment.ProcessId);
	public static SceneTree Tree;

	// Once for the run: NotificationsManager keeps the notifications path in a static field.
	[ModuleInitializer]
	internal static void UseOwnUserFolder() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);

	public static string UserDir => ProjectSettings.GlobalizePath("user://") + "/";

	/// <summary>A first start on an empty user folder.</summary>
	public static SceneTree Start()
	{
		if (Directory.Exists(DataHome)) Directory.Delete(DataHome, true);
		return Restart();
	}

	/// <summary>A new start on the same user folder, as a new process: GlobalManager's statics back to their defaults.</summary>
	public static SceneTree Restart()
	{
		foreach (FieldInfo field in typeof(GlobalManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			if (!field.IsLiteral) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		typeof(GlobalManager).TypeInitializer.Invoke(null, null);
		TranslationServer.SetLocale(OS.GetLocale());
		Tree = Program.Boot();
		Frames(3);
		return Tree;
	}

	public static void Frames(int count = 1)
	{
		for (int i = 0; i < count; i++) Tree.RunFrame();
	}

	/// <summary>Runs frames until the condition holds, for work that awaits the network.</summary>
	public static void FramesUntil(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			Tree.RunFrame();
			Thread.Sleep(10);
		}
		Assert.True(done());
	}

	public static T Get<T>(string path) where T : class => Tree.CurrentScene.GetNode<T>(path);
	public static string Scene => Tree.CurrentScene.Name;
	public static string Text(string path) => Get<Label>(path).Text;
	public static void Type(string path, string text) => Get<LineEdit>(path).Text = text;
	public static void Set(string path, double value) => Get<SpinBox>(path).Value = value;

	/// <summary>The title of the event window, which the screens use for every message (null when none shows); then it is closed.</summary>
	public static string Message()
	{
		var window = Get<PopUpWindowManager>("EventWindow");
		string shown = window.Visible ? window.Title : null;
		window.Visible = false;
		return shown;
	}

	/// <summary>The description the event window shows with its title.</summary>
	public static string Said() => Text("EventWindow/Content/Content/Information/Message");

	/// <summary>The activation window's demo: the trial starts and the first-run setup opens.</summary>
	public static OutOfBox Demo()
	{
		Start();
		Get<ActivationWindow>("ActivationWindow").UseDemoMode();
		Frames(3);
		return Get<OutOfBox>("OutOfBox");
	}

	/// <summary>First-run setup through OutOfBox with an admin "admin"/"pw" and the extra users given.</summary>
	public static void Setup(bool skipLogin = false, params (string name, string user, string password, bool admin)[] users)
	{
		OutOfBox setup = Demo();
		string body = "OutOfBox/Content/Divisor/MainBody/";
		Type(body + "ShopInfo/VBoxContainer/ShopName", "Corner Shop");
		Type(body + "RegisterUsers/Divisor/RegisterAdmin/Name", "Ana Admin");
		Type(body + "RegisterUsers/Divisor/RegisterAdmin/User", "admin");
		Type(body + "RegisterUsers/Divisor/RegisterAdmin/Password", "pw");
		setup.ToggleMultipleUsers(!skipLogin);
		Get<CheckBox>(body + "BasicSetup/VBoxContainer/SkipLogin").ButtonPressed = skipLogin;
		foreach (var u in users)
		{
			setup.AddUser();
			var row = (RegisterUserInput)Get<Node>(body + "RegisterUsers/Divisor/RegisterUsers/Users").GetChild(0);
			row.fullName.Text = u.name;
			row.userName.Text = u.user;
			row.password.Text = u.password;
			row.isAdmin.ButtonPressed = u.admin;
		}
		for (int i = 0; i < 5; i++) setup.AddIndex();
		Assert.True(Tree.HasQuit);
	}

	/// <summary>A restart and a login: the main screen as that user.</summary>
	public static MainProgram Login(string user = "admin", string password = "pw")
	{
		Restart();
		Type("Content/Container/UserInput", user);
		Type("Content/Container/PasswordInput", password);
		Get<LoginManager>(".").Login();
		Frames(2);
		Assert.Equal("MainProgram", Scene);
		Message();
		return (MainProgram)Tree.CurrentScene;
	}

	/// <summary>Setup as admin and straight to the main screen.</summary>
	public static MainProgram MainScreen()
	{
		Setup();
		return Login();
	}
}
