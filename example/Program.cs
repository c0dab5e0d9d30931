using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The host: plays Unity's part. It builds the scene, runs the player loop, takes one button press a line from standard
// input and prints every text on screen that changed, as "name: text".
//   Object.Method [number]   the message a button sends (a method taking an IUIObject: the control bound to it whose Data is number)
//   ... in List              that control among the rows of the scroll list List only (RN and KM rows share Data)
//   Object.field = value     works a control: a slider's Value, a toggle's state, a text, a drag of a button (or sets a plain value)
//   Object.field[N] = value  the same for one element of an array
//   wait S                   runs S seconds of game time
//   look                     what the 3D view shows: each vessel
//   # ...                    a comment
public class Host
{
	readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();
	public readonly Scene scene;
	public readonly TextWriter output;

	public Host(string dataDir, TextWriter output) {
		this.output = output;
		scene = Scene.Build(dataDir);
		Engine.Frame();
		PrintChanges();
	}

	public static void Main(string[] args) {
		string data = args.Length > 0 ? args[0] : FindData();
		Host host = new Host(data, Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null) {
			host.Do(line);
		}
	}

	// data/ beside the program or in a folder above the current one
	static string FindData() {
		for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
			if (Directory.Exists(Path.Combine(d.FullName, "data"))) return Path.Combine(d.FullName, "data");
		return Path.Combine(AppContext.BaseDirectory, "data");
	}

	public void Do(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		try {
			if (line == "look") Look();
			else if (line.StartsWith("wait ")) Engine.Run(float.Parse(line.Substring(5), CultureInfo.InvariantCulture));
			else if (line.Contains("=")) Set(line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1).Trim());
			else Press(line);
		}
		catch (Exception e) {
			output.WriteLine("! " + e.GetType().Name + ": " + e.Message);
		}
		Engine.Frame();
		PrintChanges();
	}

	static GameObject Object(string name) {
		GameObject go = Scene.Find(name);
		if (go == null) throw new ArgumentException("no object named " + name);
		return go;
	}

	// Object.Method [number] [in List]
	void Press(string line) {
		GameObject list = null;	// "... in List": the scroll list whose rows alone may be pressed
		int at = line.LastIndexOf(" in ");
		if (at > 0) {
			list = Object(line.Substring(at + 4).Trim());
			line = line.Substring(0, at).Trim();
		}
		string number = null;	// a number after the last space (object names may hold spaces)
		int space = line.LastIndexOf(' ');
		if (space > 0 && double.TryParse(line.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out _)) {
			number = line.Substring(space + 1);
			line = line.Substring(0, space).Trim();
		}
		int dot = line.LastIndexOf('.');
		if (dot < 0) throw new ArgumentException("unknown command: " + line);
		GameObject go = Object(line.Substring(0, dot));
		string method = line.Substring(dot + 1);
		MethodInfo m = go.GetComponents<MonoBehaviour>().Select(b => b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)).FirstOrDefault(x => x != null);
		if (m == null) throw new ArgumentException(go.name + " has no method " + method);
		ParameterInfo[] ps = m.GetParameters();
		if (ps.Length == 1 && ps[0].ParameterType == typeof(IUIObject)) Click(go, method, number, list);
		else if (ps.Length == 1 && number == null) throw new ArgumentException(go.name + "." + method + " takes a number");
		else if (ps.Length == 1) go.SendMessage(method, Convert.ChangeType(number, ps[0].ParameterType, CultureInfo.InvariantCulture));
		else go.SendMessage(method);
	}

	// Clicks the control whose value-changed delegate is that method of that object, and whose Data is the number, in the list if one is named
	void Click(GameObject go, string method, string number, GameObject list) {
		foreach (GameObject o in list != null ? list.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject) : Engine.Objects) {
			if (!o.activeInHierarchy) continue;
			foreach (AutoSpriteControlBase control in o.GetComponents<AutoSpriteControlBase>()) {
				EZValueChangedDelegate d = control.ChangeDelegate;
				if (d == null || d.Method.Name != method || !(d.Target is Component t) || t.gameObject != go) continue;
				if (number != null && Convert.ToString(control.Data, CultureInfo.InvariantCulture) != number) continue;
				if (control is UIStateToggleBtn toggle) toggle.Press();
				else if (control is UISlider slider) slider.Slide(slider.Value);
				else ((UIButton)control).Press();
				return;
			}
		}
		throw new ArgumentException("no control bound to " + go.name + "." + method + (number != null ? " with Data " + number : "") + (list != null ? " in " + list.name : ""));
	}

	// Object.field = value
	void Set(string target, string value) {
		int dot = target.LastIndexOf('.');
		GameObject go = Object(target.Substring(0, dot));
		string field = target.Substring(dot + 1);
		int bracket = field.IndexOf('[');	// field[N]: one element of an array
		int index = bracket < 0 ? -1 : int.Parse(field.Substring(bracket + 1).TrimEnd(']'));
		if (bracket >= 0) field = field.Substring(0, bracket);
		foreach (Component c in go.GetComponents<Component>()) {
			FieldInfo f = c.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
			if (f == null) continue;
			object o = f.GetValue(c);
			Array array = o as Array;
			if (index >= 0) o = array.GetValue(index);
			if (o is UISlider slider) slider.Slide(float.Parse(value, CultureInfo.InvariantCulture));
			else if (o is UIStateToggleBtn toggle) {
				if (toggle.controlIsEnabled) toggle.SetToggleState(int.Parse(value));
			}
			else if (o is SpriteText text) text.Text = value;
			else if (o is UIButton button && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float by)) Drag(button, by);
			else if (o is AutoSpriteControlBase control) control.Text = value;
			else if (index >= 0) array.SetValue(Convert.ChangeType(value, array.GetType().GetElementType(), CultureInfo.InvariantCulture), index);
			else f.SetValue(c, Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
			return;
		}
		throw new ArgumentException(go.name + " has no field " + field);
	}

	// Drags a button (a tape's grab box) up by that much for a frame, then lets it go back
	static void Drag(UIButton button, float by) {
		if (!button.controlIsEnabled) return;
		Vector3 at = button.transform.localPosition;
		button.IsDragging = true;
		button.transform.localPosition = at + new Vector3(0f, by, 0f);
		Engine.Frame();
		button.IsDragging = false;
		button.transform.localPosition = at;
	}

	// What the 3D view shows: each vessel, its side, designation, name, position, heading, speed, damage and state
	void Look() {
		foreach (GameObject go in Engine.Objects) {
			Vessel v = go.GetComponent<Vessel>();
			if (v == null || v.shipData == null) continue;
			Vector3 p = go.transform.position;
			string state = v.isSinking || v.isCapsizing ? (go.activeSelf ? "sinking" : "sunk") : "afloat";
			output.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"{0} {1} {2} at ({3:0}, {4:0}) heading {5:0} speed {6:0.0} kn damage {7:0.00} flooding {8:0.00} {9}",
				v.whichNavy == 0 ? "RN" : "KM", v.shipData.shipDesignation, v.shipData.shipname, p.x, p.z,
				go.transform.eulerAngles.y, scene.Get<UIFunctions>().GetVesselSpeed(v), v.vesselTotalDamage, v.vesselTotalFlooding, state));
		}
	}

	// Every text on screen (an active SpriteText, or a control's text) that changed since the last line
	void PrintChanges() {
		foreach (GameObject go in Engine.Objects) {
			foreach (Component c in go.GetComponents<Component>()) {
				string text = c is SpriteText s ? s.Text : c is AutoSpriteControlBase b ? b.Text : null;
				if (text == null) continue;
				if (!go.activeInHierarchy) text = "";
				string before;
				if (!shown.TryGetValue(c, out before)) before = "";
				if (text != before) {
					shown[c] = text;
					if (text.Length > 0) output.WriteLine(go.name + ": " + text.Replace("\n", " / "));
				}
			}
		}
	}
}
