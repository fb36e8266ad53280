// The start's input commands: they stand in for touch input and for the scene's button wiring.
//   click PATH NOTIFICATION          press and release a button (its ButtonView sends NOTIFICATION@click)
//   hold PATH NOTIFICATION SECONDS   press, keep it down for SECONDS (@down, @hold each frame), release (@up)
//   drop PATH NOTIFICATION DRAGGED   drag the object at DRAGGED onto PATH (its DropView sends NOTIFICATION@drop)
//   drag PATH NOTIFICATION DX DY     drag the object at PATH by DX,DY (its DragView sends NOTIFICATION@drag-starts/-end)
//   call PATH Component.Method [ARGS]  what a scene button would call; an argument naming a path gives that object
//                                    (Component.field.Method: a method of an object the component holds)
//   type PATH TEXT                   type TEXT into the input field under PATH
//   wait SECONDS                     let the game run SECONDS on the simulated clock (HTTP requests sent finish first)
//   show PATH                        print the texts under PATH (and group alphas, sprites, web pages, chart data,
//                                    images on/off, locked buttons, sounds playing, the language)
//   mouse X Y [down|up]              move the mouse, press or release its button
//   scroll D, pinch SCALE            the mouse wheel and a two-finger pinch
//   notifications on|off             print every notification the controllers hear
// PATH is dotted from the application (view.ui.modal).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

namespace Boot
{
	public static class Commands
	{
		const float Frame = 0.1f;
		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		public static void Run(string p_line)
		{
			string[] w = p_line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
				return;
			// Pointer input does not reach an object under a CanvasGroup that blocks no raycasts: the engine drops it.
			if ((w[0] == "click" || w[0] == "hold" || w[0] == "drop" || w[0] == "drag") && Host.TakesNoInput(Scenes.Resolve(w[1])))
				Console.WriteLine(w[1] + " takes no input (under a CanvasGroup that blocks no raycasts)");
			switch (w[0])
			{
			case "click":
			{
				GameObject go = Button(w[1], w.Length > 2 ? w[2] : null);
				Host.PointerDown(go);
				Host.PointerUp(go);
				Host.PointerClick(go);
				break;
			}
			case "hold":
			{
				GameObject go = Button(w[1], w[2]);
				Host.PointerDown(go);
				Host.Run(Float(w[3]), Frame);
				Host.PointerUp(go);
				break;
			}
			case "drop":
			{
				GameObject target = Scenes.Resolve(w[1]), dragged = Scenes.Resolve(w[3]);
				View<DropView>(target, w[2]);
				Host.BeginDrag(dragged);
				Host.Drop(target, dragged);
				Host.EndDrag(dragged);
				break;
			}
			case "drag":
			{
				GameObject go = Scenes.Resolve(w[1]);
				View<DragView>(go, w[2]);
				Host.BeginDrag(go);
				Host.Drag(go, new Vector2(Float(w[3]), Float(w[4])));
				Host.EndDrag(go);
				break;
			}
			case "call":
				Call(Scenes.Resolve(w[1]), w[2], w.Skip(3).ToArray());
				break;
			case "type":
				Scenes.Resolve(w[1]).GetComponentInChildren<InputField>().text = string.Join(" ", w.Skip(2));
				break;
			case "wait":
				Settle();
				Host.Run(Float(w[1]), Frame);
				return;
			case "show":
				Show(Scenes.Resolve(w[1]).transform, "");
				return;
			case "mouse":
				Host.mousePosition = new Vector3(Float(w[1]), Float(w[2]), 0);
				if (w.Length > 3)
					Host.SetMouseButton(0, w[3] == "down");
				break;
			case "scroll":
				Host.scroll = Float(w[1]);
				Host.Tick(Frame);
				Host.scroll = 0;
				return;
			case "pinch":
				Lean.LeanTouch.PinchScale = Float(w[1]);
				Host.Tick(Frame);
				Lean.LeanTouch.PinchScale = 1;
				return;
			case "notifications":
				Printer.on = w[1] == "on";
				return;
			default:
				throw new ArgumentException("unknown command");
			}
			Host.Tick(Frame);
		}

		/// <summary>
		/// The scene's buttons send the notification the inspector gave them; the command names it.
		/// </summary>
		static GameObject Button(string p_path, string p_notification)
		{
			GameObject go = Scenes.Resolve(p_path);
			View<ButtonView>(go, p_notification);
			return go;
		}

		static void View<T>(GameObject p_object, string p_notification) where T : NotificationView
		{
			T view = p_object.GetComponent<T>();
			if (!view)
				view = p_object.AddComponent<T>();
			if (p_notification != null)
				view.notification = p_notification.Split('@')[0];
		}

		// The value the last call returned: the argument "it" stands for it.
		static object s_it;

		/// <summary>
		/// Calls a public method of a component of the object, or of an object the component holds
		/// (Component.field.Method); the arguments are converted to the parameter types, a path standing
		/// for an object, PATH:Component.field.0 for a value it holds, a callback printing its word. A
		/// returned value is printed.
		/// </summary>
		static void Call(GameObject p_object, string p_member, string[] p_args)
		{
			string[] name = p_member.Split('.');
			object target = Reach(p_object, name.Take(name.Length - 1).ToArray());
			MethodInfo method = target.GetType().GetMethods().First(m => m.Name == name[name.Length - 1] && m.GetParameters().Length >= p_args.Length
				&& m.GetParameters().Skip(p_args.Length).All(p => p.IsOptional));
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = parameters.Select((p, i) => i < p_args.Length ? Convert(p_args[i], p.ParameterType) : p.DefaultValue).ToArray();
			object result = method.Invoke(target, values);
			if (method.ReturnType == typeof(void))
				return;
			s_it = result;
			// Lists item by item; objects with no text of their own as their fields.
			if (result is System.Collections.IEnumerable && !(result is string))
				result = string.Join("", ((System.Collections.IEnumerable)result).Cast<object>().Select(o => "\n  " + o));
			else if (result != null && result.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(object))
				result = Newtonsoft.Json.JsonConvert.SerializeObject(result);
			Console.WriteLine(p_member + " = " + result);
		}

		/// <summary>A component of the object by type name, then its fields, properties or list items.</summary>
		static object Reach(GameObject p_object, string[] p_steps)
		{
			object at = p_object.GetComponents<Component>().First(c => c.GetType().Name == p_steps[0]);
			foreach (string step in p_steps.Skip(1))
			{
				int index;
				FieldInfo field = at.GetType().GetField(step);
				if (at is System.Collections.IList && int.TryParse(step, out index))
					at = ((System.Collections.IList)at)[index];
				else
					at = field != null ? field.GetValue(at) : at.GetType().GetProperty(step).GetValue(at);
			}
			return at;
		}

		static object Convert(string p_value, Type p_type)
		{
			if (p_type == typeof(string))
				return p_value;
			if (p_value == "it" && p_type.IsInstanceOfType(s_it))
				return s_it;
			if (p_type == typeof(Action))
				return (Action)(() => Console.WriteLine(p_value));
			if (p_value.Contains(":"))
				return Reach(Scenes.Resolve(p_value.Split(':')[0]), p_value.Split(':')[1].Split('.'));
			if (p_type.IsEnum)
				return Enum.Parse(p_type, p_value);
			if (p_type == typeof(GameObject))
				return Scenes.Resolve(p_value);
			if (p_type == typeof(Vector3) || p_type == typeof(Vector2))
			{
				float[] v = p_value.Split(',').Select(Float).ToArray();
				return p_type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
			}
			if (typeof(Component).IsAssignableFrom(p_type))
				return Scenes.Resolve(p_value).GetComponent(p_type);
			return System.Convert.ChangeType(p_value, p_type, Invariant);
		}

		static float Float(string p_value)
		{
			return float.Parse(p_value, Invariant);
		}

		static void Show(Transform p_node, string p_path)
		{
			// Read without the lookups that would add a blank component to a placeholder.
			Component[] components = p_node.GetComponents<Component>();
			string at = p_path.Length == 0 ? p_node.name : p_path;
			string text = components.OfType<Text>().Select(t => t.text).Concat(components.OfType<TMPro.TMP_Text>().Select(t => t.text))
				.Concat(components.OfType<InputField>().Select(t => t.text)).FirstOrDefault();
			if (!string.IsNullOrEmpty(text))
				Console.WriteLine(at + ": " + text);
			// What a text does not tell: a group's alpha, an image's sprite, a web view's page.
			foreach (CanvasGroup group in components.OfType<CanvasGroup>())
				Console.WriteLine(at + " alpha: " + group.alpha.ToString("0.##", Invariant));
			foreach (Image image in components.OfType<Image>().Where(i => i.sprite))
				Console.WriteLine(at + " sprite: " + image.sprite.name);
			foreach (UniWebView web in components.OfType<UniWebView>())
				Console.WriteLine(at + " page" + (web.visible ? "" : " (hidden)") + ": " + web.url + " "
					+ System.Text.RegularExpressions.Regex.Replace(web.content ?? "", "(<[^>]*>|\\s)+", " ").Trim());
			// An image shown or hidden (or faded), a button locked, the sounds playing, the language.
			foreach (Image image in components.OfType<Image>())
				Console.WriteLine(at + " image: " + (!image.enabled ? "off" : image.color.a < 1 ? "alpha " + image.color.a.ToString("0.##", Invariant) : "on"));
			foreach (Selectable button in components.OfType<Selectable>().Where(b => !b.interactable))
				Console.WriteLine(at + " interactable: false");
			foreach (AudioView audio in components.OfType<AudioView>())
				Console.WriteLine(at + " playing: " + string.Join(", ", audio.playing.Select(p => p.Key + " " + p.Value.ToString("0.##", Invariant)))
					+ "; listener volume: " + AudioListener.volume.ToString("0.##", Invariant));
			foreach (SmartLocalization.LanguageManager lang in components.OfType<SmartLocalization.LanguageManager>())
				Console.WriteLine(at + " language: " + lang.language);
			// A chart's data: its axes (title, range, labels) and groups, each series' name and points.
			Func<WMG_Axis, string> axis = a => "\"" + a.AxisTitleString + "\" " + a.AxisMinValue.ToString(Invariant) + ".." + a.AxisMaxValue.ToString(Invariant)
				+ " [" + string.Join(",", a.axisLabels) + "]";
			foreach (WMG_Axis_Graph graph in components.OfType<WMG_Axis_Graph>().Where(g => g.lineSeries.Count > 0))
				Console.WriteLine(at + " graph " + graph.graphType + ": x " + axis(graph.xAxis) + ", y " + axis(graph.yAxis) + ", groups [" + string.Join(",", graph.groups) + "]");
			foreach (WMG_Series series in components.OfType<WMG_Series>())
				Console.WriteLine(at + " series " + series.seriesName + ": " + string.Join(" ", series.pointValues.Select(p => "(" + p.x.ToString(Invariant) + "," + p.y.ToString(Invariant) + ")")));
			foreach (Transform child in p_node)
				Show(child, at + "." + child.name);
		}

		/// <summary>
		/// The start's listener under the application's controller: with `notifications on` it prints
		/// every notification, so a run shows what the views sent.
		/// </summary>
		public class Printer : Controller
		{
			public static bool on;

			public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
			{
				if (on)
					Console.WriteLine("notification " + p_event + (p_target ? " from " + p_target.name : ""));
			}
		}

		/// <summary>
		/// HTTP replies come on the wall clock, the game's clock is simulated: the requests sent so far
		/// are let finish (their callbacks then run on the next frame), as if the network were instant.
		/// </summary>
		static void Settle()
		{
			while (BestHTTP.HTTPRequest.Pending > 0)
				System.Threading.Thread.Sleep(5);
		}

		/// <summary>
		/// The end of the input quits the program: the engine sends OnApplicationQuit to every script.
		/// </summary>
		public static void Quit()
		{
			Settle();
			foreach (MonoBehaviour behaviour in Scenes.app.GetComponentsInChildren<MonoBehaviour>(true))
			{
				MethodInfo quit = behaviour.GetType().GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (quit != null)
					quit.Invoke(behaviour, null);
			}
		}
	}
}
