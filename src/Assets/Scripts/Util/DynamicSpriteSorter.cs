/*
 * Recomputes the sprite's sorting order from its transform every LateUpdate, for sprites that
 * move.
 */
using UnityEngine;

public class DynamicSpriteSorter : SpriteSorter
{
	void LateUpdate() {
		sr.sortingOrder = GetLayerOrder (transform);
	}
}
