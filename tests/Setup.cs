using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Backend;
using Example;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	// Each test starts from a clean engine, the game's statics as they were at load, a new backend and the
	// example's scenes, as the start does.
	public abstract class GameTest : IDisposable {
		static readonly List<(FieldInfo field, object value, object[] items)> statics = typeof(Zalritor.Game).Assembly.GetTypes()
			.Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly)
			.Select(f => { object v = f.GetValue(null); return (f, v, v is IEnumerable e && !(v is string) ? e.Cast<object>().ToArray() : null); })
			.ToList();

		protected readonly BackendServer backend;

		protected GameTest() {
			Host.Reset();
			foreach (var (field, value, items) in statics) {
				field.SetValue(null, value);
				if (value is IList list) { list.Clear(); foreach (object o in items) list.Add(o); }
				if (value is IDictionary dict) { dict.Clear(); foreach (DictionaryEntry d in items) dict.Add(d.Key, d.Value); }
				value?.GetType().GetMethod("RemoveAllListeners")?.Invoke(value, null);
			}
			backend = BackendServer.Start();
			Scenes.RegisterAll(backend.Host);
		}

		public void Dispose() {
			backend.Dispose();
		}
	}
}
