// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour): only the members the game's scripts call, behaving as the engine does
// where a script depends on it. Engine.cs drives the messages and the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return this == (other as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject can be copied: passing a component throws InvalidCastException,
			// whereas Unity copies the component's whole object. The copy keeps the name, tag,
			// position, scale, active state and children, but none of the original's components
			// apart from its transform, whereas Unity copies every component.
			GameObject copy = Clone((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		private static GameObject Clone(GameObject original, Transform parent)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.transform.position = original.transform.position;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.parent = parent;
			copy.SetActive(original.activeSelf);
			foreach (Transform child in original.transform.children.ToArray())
				Clone(child.gameObject, copy.transform);
			return copy;
		}

		// There are no scene loads, so there is nothing to keep.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		/// <summary>
		/// Destruction happens at once, unlike Unity, which destroys the object after the current
		/// frame's update; code right after the call already sees the object as null.
		/// </summary>
		public static void Destroy(Object target)
		{
			DestroyImmediate(target);
		}

		public static void DestroyImmediate(Object target)
		{
			if (target == null)
				return;
			GameObject gameObject = target as GameObject;
			if (gameObject != null)
			{
				foreach (Transform child in gameObject.transform.children.ToArray())
					DestroyImmediate(child.gameObject);
				foreach (Component component in gameObject.components.ToArray())
					Engine.DestroyComponent(component);
				gameObject.transform.parent = null;
				Engine.objects.Remove(gameObject);
				gameObject.destroyed = true;
			}
			else
			{
				Engine.DestroyComponent((Component)target);
			}
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		private bool active = true;
		private Transform ownTransform;

		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new RectTransform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			Engine.objects.Add(this);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == active)
				return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (wasActive != activeInHierarchy)
				Engine.ActiveChanged(this, !wasActive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			components.Add(component);
			if (activeInHierarchy)
				Engine.Wake(component);
			return component;
		}

		// The scenes that would hold the engine's own components are not written, so asking for one
		// that is not there adds it.
		public T GetComponent<T>() where T : class
		{
			foreach (Component component in components)
			{
				T found = component as T;
				if (found != null)
					return found;
			}
			// Unity returns null for a missing component instead of adding one.
			if (typeof(Component).IsAssignableFrom(typeof(T)) && typeof(T).Assembly == typeof(Component).Assembly)
				return AddComponent(typeof(T)) as T;
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (Component component in components)
				if (component is T)
					found.Add(component as T);
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split(new char[] { '/' }, 2);
			foreach (GameObject candidate in Engine.objects.ToArray())
			{
				if (candidate.name != path[0] || !candidate.activeInHierarchy)
					continue;
				if (path.Length == 1)
					return candidate;
				Transform child = candidate.transform.Find(path[1]);
				if (child != null && child.gameObject.activeInHierarchy)
					return child.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject candidate in Engine.objects.ToArray())
				if (candidate.tag == tag && candidate.activeInHierarchy)
					return candidate;
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				bool wasActive = gameObject.activeInHierarchy;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				if (wasActive != gameObject.activeInHierarchy)
					Engine.ActiveChanged(gameObject, !wasActive);
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// Finds a child by name, or a descendant by a path such as "Panel/Reward/Coins"; inactive
		// children are found too.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}
	}

	// Every object here carries a RectTransform, as the objects of a UI scene do.
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled)
					return;
				isEnabled = value;
				if (gameObject.activeInHierarchy)
					Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}
}
