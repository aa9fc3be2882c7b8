/*
 * Grows a pooled tk2d sprite from normal to double size over 0.4 seconds, then despawns it to the
 * pool named "Pool".
 */
using UnityEngine;
using DG.Tweening;

public class FXPeng : MonoBehaviour
{
    Tweener tweener;
    tk2dSprite sprite;

    void Start ()
    {
        sprite = GetComponent<tk2dSprite>();
    }

    void OnSpawned()
    {

		// Fetches the sprite here in case Start has not yet run.
		if (sprite == null) 
			sprite = GetComponent<tk2dSprite> ();			
		
		// Resets the scale, since a reused instance would otherwise keep the doubled scale from
		// its last tween.
		sprite.scale = Vector3.one;
	    tweener = DOTween.To(() => {return sprite.scale; }, x=> sprite.scale = x, new Vector3(2,2,2), .4f);
	    tweener.OnComplete(ExitAnimation);
    }

	void ExitAnimation()
	{
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform);			
	}
}
