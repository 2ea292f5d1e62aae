/*
 * Creates instances of T through a strategy picked from what T is. A subclass of Component gets a
 * ComponentInstantiator, GameObject gets a GameObjectInstantiator, and any other type uses
 * Activator. Default gives a shared creator that builds new instances. FromPrefab gives one that
 * clones a given prefab, and FromFunc wraps a delegate. Static fields are separate for each closed
 * generic type, so the reflected constructors and the Default instance are worked out once per T,
 * on first use.
 */
using System;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils
{
	public abstract class Instantiator<T>
	{
		private static System.Reflection.ConstructorInfo s_ComponentInstantiatorDefaultConstructor;
		private static bool s_ComponentInstantiatorDefaultConstructor_Calculated = false;
		static System.Reflection.ConstructorInfo ComponentInstantiatorDefaultConstructor
		{
			get
			{
				if (!s_ComponentInstantiatorDefaultConstructor_Calculated)
				{
					// IsSubclassOf is false for Component itself, so only types derived from it
					// take this path.
					if (typeof(T).IsSubclassOf(typeof(UnityEngine.Component)))
					{
						// The base class puts no Component constraint on T, so the constrained
						// ComponentInstantiator is closed over T at run time with MakeGenericType
						// rather than named directly.
						s_ComponentInstantiatorDefaultConstructor = typeof(ComponentInstantiator<>).MakeGenericType(typeof(T)).GetConstructor(new Type[] { });
					}
					else
					{
						s_ComponentInstantiatorDefaultConstructor = null;
					}
					s_ComponentInstantiatorDefaultConstructor_Calculated = true;
				}
				return s_ComponentInstantiatorDefaultConstructor;
			}
		}

		private static System.Reflection.ConstructorInfo s_ComponentInstantiatorPrefabConstructor;
		private static bool s_ComponentInstantiatorPrefabConstructor_Calculated;
		static System.Reflection.ConstructorInfo ComponentInstantiatorPrefabConstructor
		{
			get
			{
				if (!s_ComponentInstantiatorPrefabConstructor_Calculated)
				{
					if (typeof(T).IsSubclassOf(typeof(UnityEngine.Component)))
					{
						s_ComponentInstantiatorPrefabConstructor = typeof(ComponentInstantiator<>).MakeGenericType(typeof(T)).GetConstructor(new Type[] {typeof(T)});
					}
					else
					{
						s_ComponentInstantiatorPrefabConstructor = null;
					}
					s_ComponentInstantiatorPrefabConstructor_Calculated = true;
				}
				return s_ComponentInstantiatorPrefabConstructor;
			}
		}

		private static bool s_DefaultCreated;
		private static Instantiator<T> s_Default;
		public static Instantiator<T> Default
		{
			get
			{
				if (!s_DefaultCreated)
				{
					if (typeof(T).IsSubclassOf(typeof(UnityEngine.Component)))
					{
						s_Default = (Instantiator<T>)ComponentInstantiatorDefaultConstructor.Invoke(new object[] {});
					}
					else if (typeof(T) == typeof(UnityEngine.GameObject))
					{
						// The cast goes through object because the compiler cannot convert the
						// concrete GameObject creator straight to Instantiator<T>.
						s_Default = (Instantiator<T>)(object)new GameObjectInstantiator();
					}
					else
					{
						// Activator.CreateInstance<T> needs a public parameterless constructor.
						// CreateInstance throws if T has none.
						s_Default = new ActivatorInstantiator<T>();
					}

					s_DefaultCreated = true;
				}

				return s_Default;
			}
		}

		public static Instantiator<T> FromPrefab(T prefab)
		{
			if (typeof(T).IsSubclassOf(typeof(UnityEngine.Component)))
			{
				var p = (UnityEngine.Component)(object)prefab;
				return (Instantiator<T>)ComponentInstantiatorPrefabConstructor.Invoke(new object[] { p });
			}
			else if (typeof(T) == typeof(UnityEngine.GameObject))
			{
				var p = (UnityEngine.GameObject)(object)prefab;
				return (Instantiator<T>)(object)new GameObjectInstantiator(p);
			}
			else
			{
				// Any T that is neither a Component subclass nor GameObject has no prefab to
				// clone.
				throw new ArgumentException("Type parameter is not a valid prefab type.", "T");
			}
		}

		public static Instantiator<T> FromFunc(Func<T> func)
		{
			// The delegate is not checked here, so a null func fails only when CreateInstance is
			// called.
			return new FuncInstantiator<T>(func);
		}


		public abstract T CreateInstance();
	}

	class ActivatorInstantiator<T> : Instantiator<T>
	{
		public override T CreateInstance()
		{
			return Activator.CreateInstance<T>();
		}
	}

	class FuncInstantiator<T> : Instantiator<T>
	{
		public FuncInstantiator(Func<T> func)
		{
			Func = func;
		}

		public Func<T> Func { get; set; }

		public override T CreateInstance()
		{
			return Func();
		}
	}

	class ComponentInstantiator<T> : Instantiator<T>
		where T : UnityEngine.Component
	{
		public ComponentInstantiator() {}
		public ComponentInstantiator(T prefab)
		{
			Prefab = prefab;
		}

		public T Prefab { get; set; }

		public override T CreateInstance()
		{
			// This is Unity's overloaded null check, so a destroyed prefab also leads to a fresh
			// object.
			if (Prefab != null)
			{
				return UnityEngine.Object.Instantiate(Prefab);
			}
			else
			{
				// Creates a new GameObject with a T component added and returns that component.
				return new UnityEngine.GameObject("New GameObject", typeof(T)).GetComponent<T>();
			}
		}
	}

	class GameObjectInstantiator : Instantiator<UnityEngine.GameObject>
	{
		public GameObjectInstantiator() {}
		public GameObjectInstantiator(UnityEngine.GameObject prefab)
		{
			Prefab = prefab;
		}

		public UnityEngine.GameObject Prefab { get; set; }

		public override UnityEngine.GameObject CreateInstance()
		{
			if (Prefab != null)
			{
				return UnityEngine.Object.Instantiate(Prefab);
			}
			else
			{
				return new UnityEngine.GameObject("New GameObject");
			}
		}
	}
}
