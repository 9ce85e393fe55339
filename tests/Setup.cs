using System;
using Backend;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	// Each test starts from a clean engine, a new backend and the example's scenes, as the start does.
	public abstract class GameTest : IDisposable {
		protected readonly BackendServer backend;

		protected GameTest() {
			Host.Reset();
			backend = BackendServer.Start();
			Scenes.RegisterAll(backend.Host);
		}

		public void Dispose() {
			backend.Dispose();
		}
	}
}
