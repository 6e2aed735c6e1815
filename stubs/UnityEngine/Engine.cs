// Stand-in for the Unity engine's player loop: sends the messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnApplicationPause, OnApplicationFocus, OnApplicationQuit, OnDestroy) by
// name through reflection, as the engine does, and runs frames and the quit for the host and tests.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		private static HashSet<Component> awoken = new HashSet<Component>();
		private static HashSet<Component> started = new HashSet<Component>();
		private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static HashSet<Type> loaded = new HashSet<Type>();

		// Runs one frame: pending Starts, then Update, then LateUpdate.
		public static void Frame(float deltaTime)
		{
			// Time.deltaTime is whatever the caller passes to Frame in this stub, whereas Unity
			// measures the real time since the last frame.
			Time.deltaTime = deltaTime;
			foreach (MonoBehaviour behaviour in Running())
			{
				if (!started.Contains(behaviour) && Runs(behaviour))
				{
					started.Add(behaviour);
					Send(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in Running())
				if (started.Contains(behaviour) && Runs(behaviour))
					Send(behaviour, "Update");
			foreach (MonoBehaviour behaviour in Running())
				if (started.Contains(behaviour) && Runs(behaviour))
					Send(behaviour, "LateUpdate");
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour behaviour in Running())
				Send(behaviour, "OnApplicationPause", paused);
		}

		public static void ApplicationFocus(bool focused)
		{
			foreach (MonoBehaviour behaviour in Running())
				Send(behaviour, "OnApplicationFocus", focused);
		}

		// Quits as the player does: OnApplicationQuit, then every object is destroyed, then
		// PlayerPrefs are saved. What lived only in the process (the static events of the scripts
		// and the services' listeners, touches) goes with it.
		public static void Quit()
		{
			foreach (MonoBehaviour behaviour in Running())
				Send(behaviour, "OnApplicationQuit");
			foreach (GameObject gameObject in objects.ToArray())
				if (gameObject.transform.parent == null)
					Object.DestroyImmediate(gameObject);
			objects.Clear();
			awoken.Clear();
			started.Clear();
			PlayerPrefs.Save();
			foreach (Type type in loaded)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(Delegate).IsAssignableFrom(field.FieldType))
						field.SetValue(null, null);
			Input.touches = new Touch[0];
			Prime31.GoogleIABManager.ProcessEnded();
			UTNotifications.Manager.ProcessEnded();
			UnityEngine.Advertisements.Advertisement.ProcessEnded();
		}

		private static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> running = new List<MonoBehaviour>();
			foreach (GameObject gameObject in objects.ToArray())
				if (gameObject.activeInHierarchy)
					foreach (Component component in gameObject.components)
						if (component is MonoBehaviour && awoken.Contains(component))
							running.Add((MonoBehaviour)component);
			return running;
		}

		private static bool Runs(MonoBehaviour behaviour)
		{
			return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		internal static void Wake(Component component)
		{
			loaded.Add(component.GetType());
			if (awoken.Add(component))
				Send(component, "Awake");
			Behaviour behaviour = component as Behaviour;
			if (!component.destroyed && (behaviour == null || behaviour.enabled))
				Send(component, "OnEnable");
		}

		internal static void ActiveChanged(GameObject gameObject, bool nowActive)
		{
			foreach (Component component in gameObject.components.ToArray())
			{
				Behaviour behaviour = component as Behaviour;
				if (nowActive)
					Wake(component);
				else if (awoken.Contains(component) && (behaviour == null || behaviour.enabled))
					Send(component, "OnDisable");
			}
			foreach (Transform child in gameObject.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					ActiveChanged(child.gameObject, nowActive);
		}

		internal static void DestroyComponent(Component component)
		{
			if (component.destroyed)
				return;
			if (awoken.Contains(component))
			{
				Behaviour behaviour = component as Behaviour;
				if (component.gameObject.activeInHierarchy && (behaviour == null || behaviour.enabled))
					Send(component, "OnDisable");
				Send(component, "OnDestroy");
			}
			awoken.Remove(component);
			started.Remove(component);
			if (!(component is Transform))
				component.gameObject.components.Remove(component);
			component.destroyed = true;
		}

		// Calls the message by name, private ones included, looked up from the runtime type up
		// through its base types; the first found wins.
		internal static void Send(Component component, string message, params object[] args)
		{
			MethodInfo method = Lookup(component.GetType(), message, args.Length);
			if (method == null)
				return;
			try
			{
				method.Invoke(component, args);
			}
			catch (TargetInvocationException e)
			{
				// An exception thrown by a message leaves Send and stops the rest of the frame or
				// quit in this stub, unlike Unity, which logs the exception and goes on calling
				// the other scripts.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		private static MethodInfo Lookup(Type type, string message, int parameterCount)
		{
			string key = type.AssemblyQualifiedName + ":" + message;
			MethodInfo method;
			if (methods.TryGetValue(key, out method))
				return method;
			for (Type current = type; current != null && method == null; current = current.BaseType)
			{
				foreach (MethodInfo candidate in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == message && candidate.GetParameters().Length == parameterCount)
					{
						method = candidate;
						break;
					}
				}
			}
			methods[key] = method;
			return method;
		}
	}
}
