/*
 * Fills a status bar: the version label is set once at startup from project settings, and the
 * date-time label is rewritten every frame.
 */
using Godot;
using System;

public partial class InfoBar : HBoxContainer
{
	private Label timeLabel;
	private Label infoLabel;

	public override void _Ready()
	{
		infoLabel = GetNode<Label>("Version");
		infoLabel.Text = "ME Stock: v" + (string)ProjectSettings.GetSetting("application/config/version");
		timeLabel = GetNode<Label>("DateTime");
	}

	public override void _Process(double delta)
	{
		timeLabel.Text = DateTime.Now.ToString("dd - MMM - yyyy  HH:mm");
	}
}
