/*
 * Supplies the level, level pack and game objects that a UI element is bound to. Any value left
 * unset comes from the nearest ancestor context, and finally from the app's active selections. It
 * also exposes its properties by dotted name. The static constructor walks UIContext's public
 * properties by reflection, goes down into those of type Level or LevelPack, and stores a getter
 * chain for each path. GetPropertyValue looks up a chain by name and evaluates it against this
 * instance. The nearest ancestor is found by walking up the transform hierarchy.
 */
using UnityEngine;
using System.Reflection;
using System;
using System.Collections.Generic;

using NorvaFen.Tools;
using MelvaTia.JuicyBlocks.Utils;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.Games.Grids;

namespace MelvaTia.JuicyBlocks.UI
{
	public class UIContext : MonoBehaviour
	{
		/// <summary>
		/// One link of a dotted path: a property, read from the value that the parent link yields.
		/// </summary>
		class PropertyChain
		{
			public PropertyChain(PropertyChain parent, PropertyInfo property)
			{
				Parent = parent;
				Property = property;
			}

			public PropertyChain Parent { get; set; }
			public PropertyInfo Property { get; set; }

			public object Evaluate(object context)
			{
				// Parent links are evaluated first, so "LevelPack.X" reads LevelPack on the
				// context and then X on that pack. A null at any link makes the whole result null.
				if (Parent != null)
				{
					context = Parent.Evaluate(context);
				}
				if (context == null) return null;

				var result = Property.GetValue(context, null);

				return result;
			}
		}

		bool m_FindParent = true;
		UIContext m_Parent;
		Level m_Level;
		LevelPack m_LevelPack;

		static Dictionary<string, PropertyChain> s_PropertyGetters;
		/// <summary>
		/// The types currently being walked. A type that reaches itself through its own properties
		/// is not walked again, so the recursion ends.
		/// </summary>
		static List<Type> s_PropertyStack;

		static UIContext()
		{
			s_PropertyGetters = new Dictionary<string, PropertyChain>();
			s_PropertyStack = new List<Type>();
			// The walk starts with an empty prefix, so top-level keys are the bare names of
			// UIContext's properties, such as "Level" or "Game".
			AddProperties(typeof(UIContext), string.Empty, null);
		}

		static void AddProperties(Type type, string prefix, PropertyChain parent)
		{
			if (s_PropertyStack.Contains(type)) return;
			s_PropertyStack.Add(type);

			var properties = type.GetProperties();
			for (int i = 0; i < properties.Length; i++)
			{
				var property = properties[i];
				
				var chain = new PropertyChain(parent, property);
				// Dictionary.Add throws if the same key is produced twice.
				s_PropertyGetters.Add(prefix + property.Name, chain);

				var propertyType = property.PropertyType;
				// Only Level and LevelPack are expanded. Properties of other types, such as Game
				// or Grid, are registered as single keys only.
				if (
					propertyType == typeof(Level) ||
					propertyType == typeof(LevelPack))
				{
					AddProperties(propertyType, prefix + property.Name + ".", chain);
				}
			}

			s_PropertyStack.Remove(type);
		}

		public object GetPropertyValue(string name)
		{
			PropertyChain chain;
			if (!s_PropertyGetters.TryGetValue(name, out chain))
			{
				// An unknown name returns null, which cannot be told apart from a property whose
				// value is null.
				return null;
			}

			return chain.Evaluate(this);
		}

		public UIContext Parent
		{
			get
			{
				if (m_FindParent)
				{
					m_Parent = FindParent();
				}
				return m_Parent;
			}
		}

		UIContext FindParent()
		{
			// The search starts at the parent transform, so a context never finds itself.
			return FindParent(transform.parent);
		}

		static UIContext FindParent(Transform transform)
		{
			if (transform == null) return null;
			var context = transform.GetComponent<UIContext>();
			if (context != null) return context;
			return FindParent(transform.parent);
		}

		void OnTransformParentChanged()
		{
			// Marks the ancestor lookup as stale after the object is moved in the hierarchy.
			m_FindParent = true;
		}

		public Level Level
		{
			// Resolution order is this context's own level, then the ancestor's Level (which falls
			// back in the same way), then the app's active level.
			get
			{
				if (m_Level != null)
				{
					return m_Level;
				}

				var parent = Parent;
				if (parent != null)
				{
					return parent.Level;
				}

				return App.Instance.ActiveLevel;
			}
			set
			{
				m_Level = value;
			}
		}

		public LevelPack LevelPack
		{
			get
			{
				if (m_LevelPack != null)
				{
					return m_LevelPack;
				}

				var parent = Parent;
				if (parent != null && parent.LevelPack != null)
				{
					return parent.LevelPack;
				}

				return App.Instance.ActiveLevelPack;
			}
			// Setting null brings back the inherited value.
			set
			{
				m_LevelPack = value;
			}
		}

		public App App
		{
			get
			{
				return App.Instance;
			}
		}

		public Game Game
		{
			get
			{
				return MelvaTia.JuicyBlocks.Games.Game.Instance;
			}
		}

		public Grid Grid
		{
			get
			{
				// Reads through the Game property, so it depends on the game instance being
				// present.
				return Game.Grid;
			}
		}

		public int ExperienceEarned
		{
			get
			{
				return Metagame.Instance.ExperienceEarned;
			}
		}
	}
}
