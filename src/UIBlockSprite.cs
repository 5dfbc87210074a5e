using UnityEngine;

/// <summary>
/// Sprite of a puzzle block. Block sets candyRatio every frame from the block's height against the
/// pang line (1 above it, down to -1 as it reaches it) to squash the sprite; nothing is drawn here,
/// so the value is only kept.
/// </summary>
public class UIBlockSprite : UISprite {
	public float candyRatio;
}
