// Plays the scene "Game" of the Unity project, built here, one frame per line of standard input.
using System;
using UnityEngine;

public static class Program {
	public static GameObject camera;

	public static void Main (string[] args) {
		// Without an argument the mode is PickupsAccelerate; an argument that names no
		// SpeedControl value makes Enum.Parse throw.
		Play(args.Length > 0 ? Enum.Parse<SpeedControl>(args[0]) : SpeedControl.PickupsAccelerate);
		var running = true;
		string line;
		while (running && (line = Console.ReadLine()) != null) {
			running = Engine.Frame(line);
			// State is printed every 50 frames, and once more after the loop unless the last frame
			// was already printed.
			if (Engine.frame % 50 == 0) Print();
		}
		if (Engine.frame % 50 != 0) Print();
	}

	public static void Play (SpeedControl speedControl) {
		Engine.Play(() => Load(speedControl));
	}

	static void Print () {
		Console.WriteLine("t=" + Time.time + " pos=" + camera.transform.position + " " + string.Join(" ", Engine.shown));
	}

	static void Load (SpeedControl speedControl) {
		// Engine calls Load on Play and again on every reload, so camera always points at the
		// newest camera object, which Print and the tests read.
		camera = new GameObject("Main Camera");
		camera.AddComponent<Rigidbody>();
		camera.AddComponent<Collider>();
		camera.AddComponent<MouseOrbit>().enabled = false;
		var game = camera.AddComponent<GameController>();
		game.speedControl = speedControl;
		if (speedControl == SpeedControl.PlayerControlled) game.speed = game.startingSpeed;
		game.reticle = new GameObject("Reticle");
		var flash = new GameObject("Flash Plane");
		flash.AddComponent<Renderer>().material = new Material();
		game.flashPlane = flash.AddComponent<FlashPlane>();
		game.tailPiecePrefab = Prefab("Tail Piece", LayerNames.HURT_LAYER);
		game.fieldPiecePrefab = Prefab("Field Piece", LayerNames.HURT_LAYER);
		game.pickupPrefab = Prefab("Pickup", LayerNames.PICKUP_LAYER);
		// Instantiate copies this flag into each clone, so the engine reports the clones to the
		// camera's Rigidbody as triggers.
		game.pickupPrefab.GetComponent<Collider>().isTrigger = true;
		game.pickupPrefab.AddComponent<Pickup>();
		game.firstTailMat = new Material();
		game.lastTailMat = new Material();
	}

	static GameObject Prefab (string name, string layer) {
		var prefab = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
		// The template is taken out of the scene list, so it gets no frame messages and can't be
		// hit or collected; only its clones join the scene.
		Engine.objects.Remove(prefab);
		prefab.AddComponent<Renderer>().material = new Material();
		prefab.AddComponent<Collider>();
		return prefab;
	}
}
