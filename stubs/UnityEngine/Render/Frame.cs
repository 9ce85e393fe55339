// Stand-in glue for the render, audio, AI and Addressables stand-ins (no Unity counterpart): their step once a frame after LateUpdate, OnGUI included, CreatePrimitive's mesh, and their reset.
using System.Runtime.CompilerServices;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;

namespace UnityEngine {
	internal static partial class Engine {
		internal static bool Deferring => deferDepth > 0;

		static partial void LateFrame() {
			Addressables.Poll();
			AudioSource.WakeAll();
			NavMeshAgent.MoveAll(Time.deltaTime);
			GUI.BeginPass();
			Each(b => Bind(b, "OnGUI"));
		}

#pragma warning disable CA2255 // hooked in as soon as the assembly loads, before any CreatePrimitive or reset
		[ModuleInitializer]
		internal static void HookRender() {
			GameObject.PrimitiveCreated += Mesh.AddPrimitive;
			Host.OnReset += () => { Mesh.Reset(); GUI.Reset(); AudioSource.Reset(); AudioListener.Reset(); NavMeshAgent.Reset(); Addressables.Reset(); };
		}
	}
}
