// The start's input commands: they stand in for touch input and for the scene's button wiring.
//   click PATH NOTIFICATION          press and release a button (its ButtonView sends NOTIFICATION@click)
//   hold PATH NOTIFICATION SECONDS   press, keep it down for SECONDS (@down, @hold each frame), release (@up)
//   drop PATH NOTIFICATION DRAGGED   drag the object at DRAGGED onto PATH (its DropView sends NOTIFICATION@drop)
//   drag PATH NOTIFICATION DX DY     drag the object at PATH by DX,DY (its DragView sends NOTIFICATION@drag-starts/-end)
//   call PATH Component.Method [ARGS]  what a scene button would call; an argument naming a path gives that object
//   type PATH TEXT                   type TEXT into the input field under PATH
//   wait SECONDS                     let the game run SECONDS on the simulated clock
//   show PATH                        print the texts under PATH
//   mouse X Y [down|up]              move the mouse, press or release its button
//   scroll D, pinch SCALE            the mouse wheel and a two-finger pinch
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

		/// <summary>
		/// Calls a public method of a component of the object; the arguments are converted to the
		/// parameter types, a path standing for an object. A returned value is printed.
		/// </summary>
		static void Call(GameObject p_object, string p_member, string[] p_args)
		{
			string[] name = p_member.Split('.');
			Component component = p_object.GetComponents<Component>().First(c => c.GetType().Name == name[0]);
			MethodInfo method = component.GetType().GetMethods().First(m => m.Name == name[1] && m.GetParameters().Length >= p_args.Length
				&& m.GetParameters().Skip(p_args.Length).All(p => p.IsOptional));
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = parameters.Select((p, i) => i < p_args.Length ? Convert(p_args[i], p.ParameterType) : p.DefaultValue).ToArray();
			object result = method.Invoke(component, values);
			if (method.ReturnType != typeof(void))
				Console.WriteLine(p_member + " = " + result);
		}

		static object Convert(string p_value, Type p_type)
		{
			if (p_type == typeof(string))
				return p_value;
			if (p_type.IsEnum)
				return Enum.Parse(p_type, p_value);
			if (p_type == typeof(GameObject))
				return Scenes.Resolve(p_value);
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
			string text = components.OfType<Text>().Select(t => t.text).Concat(components.OfType<TMPro.TMP_Text>().Select(t => t.text))
				.Concat(components.OfType<InputField>().Select(t => t.text)).FirstOrDefault();
			if (!string.IsNullOrEmpty(text))
				Console.WriteLine((p_path.Length == 0 ? p_node.name : p_path) + ": " + text);
			foreach (Transform child in p_node)
				Show(child, (p_path.Length == 0 ? p_node.name : p_path) + "." + child.name);
		}

		/// <summary>
		/// The end of the input quits the program: the engine sends OnApplicationQuit to every script.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour behaviour in Scenes.app.GetComponentsInChildren<MonoBehaviour>(true))
			{
				MethodInfo quit = behaviour.GetType().GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (quit != null)
					quit.Invoke(behaviour, null);
			}
		}
	}
}
