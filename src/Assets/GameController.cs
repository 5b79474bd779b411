/*
 * Runs one round of the game. Awake builds the field grid and the first pickup, and reads the
 * stored high score. BeginGame starts the clock. Each FixedUpdate then steers the player and drops
 * trail chunks. It also raycasts ahead for the trail or obstacles and adds to the score, while
 * Update counts the time down. EndRound records the conclusion, scales the score, reveals
 * collected pickups and saves the high score. Restart reloads the scene.
 */
using System.Collections;
using UnityEngine;

public enum Conclusion { Success, Crashed, TimeUp, GiveUp };
public enum SpeedControl { PlayerControlled, PickupsAccelerate };

public class GameController : MonoBehaviour {
	//Config
	public  float  gameLength = 60f;	
	public  float  damping = 0.01f;		
	public  float  playerAcceleration = 0.01f;		
	public  float  startingSpeed = 0.15f;	
	public  float  pickupSpeedIncrease = 0.05f;	
	public  float  pickupAcceleration = 0.005f;	
	public  float  distToNextTrailChunk = 1f;	
	public  int    trailSize = 100;	
	public  int    fieldSize = 4;		
	public  int    spacing = 10;		
	public  int    pickupAdd = 25;		
	public  float  scoreTimeDamping = 0.01f;  
	public  float  scorePickupsDamping = 1f;
	public  float  scoreMouseDamping = 0.01f;		
	public  float  scoreSuccessMult = 2f;
	public  float  scoreCrashedMult = 0.5f;
	public  float  scoreTimeUpMult = 1f;
	public  float  scoreGiveUpMult;
	public  SpeedControl speedControl;
	//Scene objects
	public  float  speed;				
	public  GameObject reticle;
	public  GameObject tailPiecePrefab;
	public  GameObject fieldPiecePrefab;
	public  GameObject pickupPrefab;
	public  FlashPlane flashPlane;
	public  Material  firstTailMat;
	public  Material  lastTailMat;
	//Fields
	private Conclusion conclusion;
	private bool    roundOver;
	private bool	roundStarted;
	private float   distanceSinceLastChunk;
	private float   timeRemaining;			
	private float   startTime;			
	private float lastMovementTime;
	private float score;
	private float scoreMultiplier;
	private int pickupsGot;
	private int highScore;
	private int     nTailChunks;
	private  RaycastHit hit;
	private  Vector3 initPosition;
	private Vector2 mouse;
	private Vector2 prevMouse;
	private Transform worldCenter;
	private Transform tailContainer;
	private Transform pickupContainer;
	private Transform firstTailChunk;
	private Transform prevTailChunk;
	private FixedSizeQueue<Transform> trailQueue = new FixedSizeQueue<Transform>();
	/// <summary>
	/// A trailSize of -1 keeps every trail chunk; any other value caps the queued chunks at
	/// trailSize.
	/// </summary>
	private bool DestroyTail { get { return trailSize != -1;} }
	private bool RoundOn { get { return roundStarted && !roundOver; } }
	private float FieldScale { get { return fieldSize * spacing; } }
	
	private void Awake () {
		initPosition = transform.position;
		tailContainer = new GameObject("Tail Container").transform;
		pickupContainer = new GameObject("Pickup Container").transform;
		StartCoroutine(CreateEnvironment());
		CreatePickup();
		if (DestroyTail) trailQueue.Limit = trailSize;
		if (PlayerPrefs.HasKey(PlayerPrefsData.highScore)) highScore = PlayerPrefs.GetInt(PlayerPrefsData.highScore);
		// In PickupsAccelerate mode the round waits for the Begin button or space in OnGUI.
		if (speedControl == SpeedControl.PlayerControlled) BeginGame();
	}
	
	void BeginGame () {
		startTime = Time.time;	
		roundStarted = true;
		roundOver = false;
		// Both start equal, so the idle-time factor in ComputeScore begins at zero.
		lastMovementTime = timeRemaining = gameLength;
		if (speedControl == SpeedControl.PickupsAccelerate) StartCoroutine(Accelerate(startingSpeed));
		Debug.Log("Begin!");
	}
	
	private void Restart () {
		Application.LoadLevel ("Game");
		roundOver = roundStarted = false;
		Debug.Log("Restart");
	}
	
	private IEnumerator CreateEnvironment () {
		worldCenter = new GameObject("World Center").transform;
		// With fieldSize 4 and spacing 10, FieldScale is 40 and the offset is 20 + 5 = 25 on each
		// axis; spacing / 2 is integer division.
		worldCenter.position = initPosition + (Vector3.one) * (FieldScale / 2f + (spacing / 2));
		GetComponent<MouseOrbit>().target = worldCenter;
		var envContainer = new GameObject("Environment Container").transform;
		for (var x = 0; x < fieldSize; x++)
		for (var y = 0; y < fieldSize; y++)
		for (var z = 0; z < fieldSize; z++) {
			var surroundingPiece = (Instantiate(fieldPiecePrefab, initPosition + (new Vector3(x, y, z) * spacing), Quaternion.identity) as GameObject).transform;
			surroundingPiece.parent = envContainer;
			// One piece is created per frame, so a 4×4×4 field takes 64 frames to finish.
			yield return null;
		}
	}
		
	void OnGUI () {
		GUILayout.Box("Pickups got: "+pickupsGot+"\nSpeed: "+Utils.DecimalChop(speed)+"\nScore: "+Utils.DecimalChop(score));
		if (roundStarted) GUILayout.Box("Time: "+Utils.DecimalChop(timeRemaining)+"\nTailLen: "+nTailChunks);
		else if (GUILayout.Button("Begin! (space)", GUILayout.Height (30)) || Input.GetKeyDown(KeyCode.Space)) BeginGame ();
		GUILayout.Box("High score: "+highScore);
		if (roundOver && roundStarted) {
			if (GUILayout.Button("Restart (space)", GUILayout.Height (30)) || Input.GetKeyDown(KeyCode.Space)) Restart();
			GUILayout.Box(conclusion.ToString());
		}
	}
		
	private void FixedUpdate () {
		if (RoundOn) {
			PlayerControls();
			CreateTail();
			CheckCollision();
			ComputeScore();
		}
	}
	
	private void Update () {
		if (RoundOn) {
			timeRemaining = gameLength - Time.time + startTime;
			if (timeRemaining < 0) {
				timeRemaining = 0;
				EndRound (Conclusion.TimeUp);
			}
		}
		if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
	}
	
	private void PlayerControls () {
		// The one-second guard stops the release of the space press that began the round from
		// ending it at once.
		if (Input.GetKeyUp(KeyCode.Space) && Time.time - startTime > 1f) EndRound(Conclusion.GiveUp);
		// Mouse deltas accumulate, so the turn applied each step follows the total offset, not
		// this frame's movement. With mouse.x at 50 and damping 0.01, the yaw is 0.5 degrees per
		// fixed step.
		mouse = new Vector2(mouse.x + Input.GetAxis("Mouse X"), mouse.y + Input.GetAxis("Mouse Y"));
		transform.position += transform.forward * speed;
		transform.rotation *= Quaternion.Euler(new Vector3(-mouse.y * damping, mouse.x * damping, 0));
		// Any change in the accumulated mouse resets the idle clock that ComputeScore rewards.
		if (mouse.x - prevMouse.x != 0 || mouse.y - prevMouse.y != 0) lastMovementTime = timeRemaining;
		prevMouse = mouse;
	}
	
	private void CreateTail () {
		// The distance is reset and then grows by speed in the same call. With speed 0.15 and a
		// threshold of 1, a chunk appears every eighth fixed step.
		if (distanceSinceLastChunk > distToNextTrailChunk) {
			prevTailChunk = (Instantiate(tailPiecePrefab, transform.position, transform.rotation) as GameObject).transform;
			prevTailChunk.parent = tailContainer;
			distanceSinceLastChunk = 0;
			// The first chunk is kept out of trailQueue, so it is never destroyed. It is the
			// target that counts as Success.
			if (nTailChunks++ == 0) {
				prevTailChunk.renderer.material = firstTailMat;
				firstTailChunk = prevTailChunk;
				Debug.Log("made ftc: "+firstTailChunk);
			}
			else if (DestroyTail) {
				object destroy = null;
				trailQueue.Enqueue(prevTailChunk, out destroy);
				if (destroy != null) Destroy (((Transform)destroy).gameObject);
			}
		}
		distanceSinceLastChunk += speed;
	}
	
	private void CheckCollision () {
		// The ray is one unit long on the hurt layer only. Hitting the first chunk wins, and any
		// other hurt-layer hit is a crash.
		if (Physics.Raycast(transform.position, transform.forward, out hit, 1, LayerNames.HURT_LAYER_MASK)) {
			if (hit.collider.transform == firstTailChunk) EndRound (Conclusion.Success);
			else EndRound (Conclusion.Crashed);
		}
	}
	
	private void ComputeScore () {
		// Each step adds idle seconds × (pickups + 1) × mouse offset, each with its damping. Two
		// idle seconds, no pickups and a magnitude of 100 give 2·0.01·1·100·0.01 = 0.02. Moving
		// the mouse this step makes it zero.
		scoreMultiplier =	(lastMovementTime - timeRemaining) * scoreTimeDamping *
							( (pickupsGot+1) * scorePickupsDamping ) *
							(mouse.magnitude * scoreMouseDamping);
		score += scoreMultiplier;
	}
	
	private IEnumerator Accelerate (float totalAddedSpeed) {
		// Speed rises by pickupAcceleration every 0.1 s and then snaps to the target. For example,
		// 0.15 at 0.005 per step takes 30 steps, about 3 seconds.
		var targetSpeed = speed + totalAddedSpeed;
		while (speed < targetSpeed) {
			speed += pickupAcceleration;
			yield return new WaitForSeconds(.1f);
		}
		speed = targetSpeed;
	}
	
	private void CreatePickup () {
		// 40 + 5 = 45 with the defaults. Random.value is 0 to 1, so each coordinate falls between
		// 0 and 45 in world space.
		var placementRange = FieldScale + spacing / 2;
		var newPickup = (Instantiate(pickupPrefab, new Vector3(placementRange * Random.value, placementRange * Random.value, placementRange * Random.value), Quaternion.identity) as GameObject).transform;
		newPickup.parent = pickupContainer;
	}
	
	private void CollectPickup (GameObject pickupCollected) {
		pickupsGot++;
		var mat = pickupCollected.renderer.material;
		mat.color = new Color (mat.color.r, mat.color.g, mat.color.b, 0.4f);
		// The pickup is dimmed before it is hidden, so it shows faded when EndRound reactivates
		// the container.
		pickupCollected.active = false;
		// Each pickup lets the trail keep pickupAdd more chunks.
		trailQueue.Limit += pickupAdd;
		CreatePickup();
		if (speedControl == SpeedControl.PickupsAccelerate) StartCoroutine(Accelerate(pickupSpeedIncrease));
		StartCoroutine(flashPlane.Fade());
		// The high score counts pickups, not score.
		if (pickupsGot > highScore) highScore = pickupsGot;
	}
	
	private void EndRound (Conclusion ending) {
		conclusion = ending;
		roundOver = true;
		GetComponent<MouseOrbit>().enabled = true;
		pickupContainer.gameObject.SetActiveRecursively(true);
		reticle.active = false;
		flashPlane.gameObject.active = false;
		Debug.Log(conclusion);
		Debug.Log ("ftc: "+firstTailChunk);
		// The newest chunk is marked with lastTailMat so the trail's end is visible.
		if (prevTailChunk) prevTailChunk.renderer.material = lastTailMat;
		switch (conclusion) {
			case Conclusion.Success: score *= scoreSuccessMult; break;
			case Conclusion.Crashed: score *= scoreCrashedMult; break;
			case Conclusion.TimeUp:  score *= scoreTimeUpMult;  break;
			// scoreGiveUpMult has no initializer, so giving up zeroes the score unless the
			// inspector sets it.
			case Conclusion.GiveUp:  score *= scoreGiveUpMult;  break;
		}
		PlayerPrefs.SetInt(PlayerPrefsData.highScore, highScore);
		PlayerPrefs.Save();
	}
	
	private void OnTriggerEnter (Collider other) {
		// Only pickup-layer triggers count; other trigger contacts are ignored.
		if (other.gameObject.layer == LayerMask.NameToLayer(LayerNames.PICKUP_LAYER)) CollectPickup(other.gameObject);
	}
}
