// The start's typed commands, one a line, standing in for mouse and keyboard:
//   click NAME        press the button (or UI item) on the object of that name or path
//   type NAME TEXT    type into the text input of that name or path, or drag the slider of that
//                     name to a position from 0 to 1
//   key KEYCODE       press a key for one frame
//   wait SECONDS      run frames
//   show              print the screen state, the texts of the active objects, the sliders'
//                     positions, the switches' states and the active buttons' names
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class Commands
{
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	public void Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string argument = words.Length > 1 ? words[1] : "";
		try
		{
			Run(words[0], argument);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>As the engine does with input: an error in what a click starts is printed, and
	/// the game goes on.</summary>
	void Run(string command, string argument)
	{
		switch (command)
		{
			case "click":
				Click(argument);
				break;
			case "type":
				Type(argument.Split(new[] { ' ' }, 2));
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
				Engine.Frame();
				break;
			case "wait":
				Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
				break;
			case "show":
				Show();
				break;
			default:
				output.WriteLine("unknown command: " + command);
				break;
		}
	}

	/// <summary>The active object of that name, or at that path ("AccountsPopUp/btn_back").</summary>
	static GameObject Find(string nameOrPath)
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>()
			.Select(t => t.gameObject)
			.FirstOrDefault(go => go.name == nameOrPath || PathOf(go.transform).EndsWith("/" + nameOrPath));
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
	}

	void Click(string name)
	{
		GameObject go = Find(name);
		if (go == null)
		{
			output.WriteLine("nothing active named " + name);
			return;
		}
		tk2dButton button = go.GetComponent<tk2dButton>();
		tk2dUIItem item = go.GetComponent<tk2dUIItem>();
		if (button == null && item == null) output.WriteLine(name + " is not a button");
		// The UI item hears the press first; the button fires on the release, if it is still on.
		if (item != null) item.SimulateClick();
		if (button != null) button.SimulateClick();
	}

	void Type(string[] parts)
	{
		GameObject go = Find(parts[0]);
		string text = parts.Length > 1 ? parts[1] : "";
		if (go != null && go.GetComponent<tk2dUITextInput>() != null) go.GetComponent<tk2dUITextInput>().Text = text;
		else if (go != null && go.GetComponent<tk2dUIScrollbar>() != null) go.GetComponent<tk2dUIScrollbar>().Value = float.Parse(text, CultureInfo.InvariantCulture);
		else output.WriteLine("no text input or slider: " + parts[0]);
	}

	void Show()
	{
		output.WriteLine("scene: " + Application.loadedLevelName);
		if (HF_UIController.Instance != null) output.WriteLine("screen: " + HF_UIController.Instance.CurrentState);
		foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
			if (!string.IsNullOrEmpty(text.text)) output.WriteLine("  " + PathOf(text.transform).TrimStart('/') + ": " + text.text);
		foreach (tk2dUIScrollbar slider in UnityEngine.Object.FindObjectsOfType<tk2dUIScrollbar>())
			output.WriteLine("  " + PathOf(slider.transform).TrimStart('/') + ": slider " + slider.Value.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (tk2dUIToggleButton toggle in UnityEngine.Object.FindObjectsOfType<tk2dUIToggleButton>())
			output.WriteLine("  " + PathOf(toggle.transform).TrimStart('/') + ": " + (toggle.IsOn ? "on" : "off"));
		output.WriteLine("buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<tk2dButton>().Select(b => b.name + Looks(b.transform))));
	}

	/// <summary>A button's looks that are on, such as a locked or a passed level's: its active
	/// children that hold no text and no button.</summary>
	static string Looks(Transform button)
	{
		var looks = button.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<tk2dTextMesh>() == null && t.GetComponentsInChildren<tk2dButton>(true).Length == 0).Select(t => t.name).ToList();
		return looks.Count == 0 ? "" : " (" + string.Join(" ", looks) + ")";
	}
}
