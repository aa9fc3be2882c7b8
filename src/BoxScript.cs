/*
 * A pooled box obstacle that, on each spawn, rolls a random tier setting its point value and tint,
 * sometimes swapping in a bomb sprite, and shows those points on its label. It despawns itself
 * into the "Pool" pool once it moves left to x = -7 or beyond. After game over, the first ragdoll
 * hit tints it, launches the ragdoll upward if it is a bomb, and schedules a floating score on the
 * UI canvas. Ragdoll or box contact also gives it a dynamic Rigidbody2D, which OnDespawned removes
 * so a reused box starts without one.
 */
using System;
using UnityEngine;
using PathologicalGames;
using System.Collections;

public class BoxScript : MonoBehaviour
{
	public GameObject CrashScorePrefab;
	public tk2dTextMesh ScoreText;

	/// <summary>
	/// BoxColors and BoxPoints are indexed by spawn tier up to 4, so each needs at least five
	/// entries.
	/// </summary>
	public Color[] BoxColors;
	public int[] BoxPoints;

	public Color EndTagColor;
	
	private tk2dSprite sprite;
	private Transform _myTransform;
	private bool hasRigidbody;
	/// <summary>
	/// hasCrashedInto allows one score effect per spawn; hasRigidbody allows adding a body once
	/// until despawn.
	/// </summary>
	private bool hasCrashedInto;
	private int _scorePoints;
	public bool _isBomb;
	
	void Awake()
	{
		_myTransform = transform;
		hasCrashedInto = false;
		hasRigidbody = false;
	}
	
	void Start ()
	{
		sprite = GetComponent<tk2dSprite>();
	}
	
	void OnSpawned()
	{
		_isBomb = false;
		hasCrashedInto = false;
		
		if(sprite == null)
			sprite = GetComponent<tk2dSprite>();
		
		sprite.SetSprite("Obstacles_Stage1_Box");
		sprite.color = Color.white;

		// Example: a roll of 0.85 lands in the second tier, where a 0-or-1 flip picks either the
		// tier-1 tint or the bomb sprite, both worth BoxPoints[1].
		float value = UnityEngine.Random.Range(0.0f, 1.0f);
		
		if(value >= 0.00f && value < 0.80f)
		{
			_scorePoints = BoxPoints[0];
			sprite.color = BoxColors[0];
		}
		else if(value >= 0.8f && value < 0.90)
		{
			int rand = UnityEngine.Random.Range(0, 2);

			if(rand == 0)
			{
				_scorePoints = BoxPoints[1];
				sprite.color = BoxColors[1];
			}
			else
			{
				_scorePoints = BoxPoints[1];
				sprite.SetSprite("Obstacles_Stage1_Box_Bomb");
				_isBomb = true;
			}
		}
		else if(value >= 0.90f && value < 0.95f)
		{
			_scorePoints = BoxPoints[2];
			sprite.color = BoxColors[2];
		}
		else if(value >= 0.91 && value < 0.98f)
		{
			int rand = UnityEngine.Random.Range(0, 2);

			if(rand == 0)
			{
				_scorePoints = BoxPoints[3];
				sprite.color = BoxColors[3];
			}
			else
			{
				_scorePoints = 250;
				sprite.SetSprite("Obstacles_Stage1_Box_Bomb");
				_isBomb = true;
			}
		}
		else if(value >= 0.98 && value < 1.0f)
		{
			_scorePoints = BoxPoints[4];
			sprite.color = BoxColors[4];
		}

		// A score of exactly 10 leaves the label blank.
		if(_scorePoints != 10)
			ScoreText.text = _scorePoints.ToString();
		else
			ScoreText.text = string.Empty;
	}
	
	void OnDespawned()
	{
		Rigidbody2D rg = GetComponent<Rigidbody2D>();
		
		if(rg != null)
		{
			// Removing the collision-added body here lets the pooled box respawn without physics.
			gameObject.layer = 9;
			Destroy(rg);
			hasRigidbody = false;
		}
	}
	
	void Update()
	{
		if(_myTransform.position.x <= -7.00f)
			PoolManager.Pools["Pool"].Despawn(_myTransform, PoolManager.Pools["Pool"].transform);
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		if(GameManager.Instance.GameOver)
		{
			if(!(GUIManager.Instance.GameOverScreenVisible))
			{
				if(col.collider.CompareTag("Ragdoll"))
				{
					if(hasCrashedInto == false)
					{
						hasCrashedInto = true;
						
						if(sprite == null)
							sprite = GetComponent<tk2dSprite>();
						
						if(_isBomb)
						{
							Vector2 force = new Vector2(UnityEngine.Random.Range(-0.4f, 0.4f), 1.0f);
							// Horizontal force ends up between -600 and 600 and vertical at 1500,
							// applied to every body in the ragdoll.
							force *= 1500.0f;
							
							Rigidbody2D[] rbs = col.gameObject.GetComponentsInChildren<Rigidbody2D>();
							foreach(Rigidbody2D r in rbs)
								r.AddForce(force);
							
							PoolManager.Pools["Pool"].Spawn(SpawnManager.Instance.PengFXPrefab, transform.position, Quaternion.identity);
						}
						
						sprite.color = EndTagColor;

						StartCoroutine(ScheduleScoreFX());
					}
				}
			}
				
			if(col.collider.CompareTag("Ragdoll") || col.collider.CompareTag("Box"))
			{
				if(hasRigidbody == false)
				{
					hasRigidbody = true;
					
					Rigidbody2D rb = GetComponent<Rigidbody2D>();
					
					// A new body is non-kinematic with mass 0.6 so it reacts to the hit.
					if(rb == null)
					{
						rb = gameObject.AddComponent<Rigidbody2D>();
						rb.isKinematic = false;
						rb.mass = 0.6f;
					}
				}
			}
		}
	}

	IEnumerator ScheduleScoreFX()
	{
		// The score effect waits 0.2 seconds after the crash.
		yield return new WaitForSeconds(0.2f);
		
		RectTransform CanvasRect = GameManager.Instance.MainCanvas.GetComponent<RectTransform>();
		Vector2 ViewportPosition = GameManager.Instance.tk2dCamera.GetComponent<Camera>().WorldToViewportPoint(_myTransform.position);
		// Viewport coordinates (0 to 1) are scaled to canvas size, then the canvas height is
		// subtracted; viewport (0.5, 0.5) on an 800x600 canvas gives (400, -300).
		Vector2 WorldObject_ScreenPosition = new Vector2((ViewportPosition.x * CanvasRect.sizeDelta.x), (ViewportPosition.y * CanvasRect.sizeDelta.y) - CanvasRect.sizeDelta.y);
		
		// Created off screen, then parented without keeping world position and placed through
		// anchoredPosition.
		GameObject scoreText = Instantiate(CrashScorePrefab, new Vector3(-1000f, -1000f, 0), Quaternion.identity) as GameObject;
		scoreText.GetComponent<CrashScoreFX>().ShowScore(_scorePoints);
		scoreText.transform.SetParent(GameManager.Instance.MainCanvas.transform, false);
		scoreText.GetComponent<RectTransform> ().anchoredPosition = WorldObject_ScreenPosition;
	}
}
