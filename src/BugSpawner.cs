/*
 * Spawns randomly chosen bug prefabs along the enabled edges of this object's RectTransform, inset
 * by spawnDepth. Start builds one line per enabled edge, Update spawns on a random timer while
 * active and below spawnLimit, and each bug's Smashed callback lowers the live count so spawning
 * can resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace Bugs {
	public class BugSpawner: MonoBehaviour {
		public GameObject[] bugs;
		public int spawnLimit;
		public float spawnDepth;
		public bool spawnUp;
		public bool spawnDown;
		public bool spawnLeft;
		public bool spawnRight;
		public double spawnDelayMinimum;
		public double spawnDelayMaximum;

		private System.Random random;
		private Rect spawnSize;
		private List<SpawnLine> spawnLines;
		/// <summary>
		/// Starts at 0, so the first spawn happens on the first frame after activation.
		/// </summary>
		private double spawnTimer;
		/// <summary>
		/// Counts live bugs: raised in Spawn, lowered through Despawn.
		/// </summary>
		private int spawnCount;
		private bool active;

		private void Start() {
			random = new System.Random();
			spawnSize = SpawnerSize();
			spawnLines = new List<SpawnLine>();
			
			if (spawnUp) {
				// Top edge, from the top-left corner to max, with angle 0.
				spawnLines.Add(new SpawnLine(spawnSize.min + new Vector2(0, spawnSize.height), spawnSize.max, 0));
			}
			if (spawnDown) {
				spawnLines.Add(new SpawnLine(spawnSize.min, spawnSize.max - new Vector2(0, spawnSize.height), 180));
			}
			if (spawnLeft) {
				spawnLines.Add(new SpawnLine(spawnSize.min, spawnSize.max - new Vector2(spawnSize.width, 0), 90));
			}
			if (spawnRight) {
				spawnLines.Add(new SpawnLine(spawnSize.min + new Vector2(spawnSize.width, 0), spawnSize.max, 270));
			}
		}
		
		private void Update() {
			if (active && spawnLimit > spawnCount) {
				spawnTimer -= Time.deltaTime;
				if (spawnTimer <= 0) {
					Spawn();
					// Adding rather than assigning keeps the overshoot below zero, so long frames
					// don't stretch the average delay.
					spawnTimer += UnityEngine.Random.Range((float)spawnDelayMinimum, (float)spawnDelayMaximum);
				}
			}
		}

		public void SetActive(bool state) {
			active = state;
		}

		private void Spawn() {
			if (spawnLines.Count > 0) {
				SpawnLine line = spawnLines[random.Next(0, spawnLines.Count)];
				Vector2 point = line.RandomPoint(random);
				GameObject newBug = Instantiate(bugs[random.Next(0, bugs.Length)], 
					new Vector3(point.x, point.y, transform.position.z + 1), 
					Quaternion.Euler(new Vector3(0, 0, line.RandomDirection(random))));
				// Passing Despawn here is what frees a slot in spawnLimit.
				newBug.GetComponent<Bug>().Smashed(Despawn);
				spawnCount++;
			}
		}

		private void Despawn() {
			spawnCount--;
		}

		private Rect SpawnerSize() {
			// For example, sizeDelta 100x50 with depth 10 gives an 80x30 rect offset by 10 on each
			// axis.
			Vector2 size = new Vector2(spawnDepth, spawnDepth);
			return new Rect(
				transform.GetComponent<RectTransform>().position + (Vector3)size,
				GetComponent<RectTransform>().sizeDelta - 2*size
			);
		}

	}
}
