/*
 * Serializable glyph data: corner positions, UVs, flip flag, gradient UVs, advance, and kerning
 * amounts between character pairs.
 */
using UnityEngine;

[System.Serializable]
public class tk2dFontChar
{
	public Vector3 p0, p1;
	public Vector3 uv0, uv1;
	public bool flipped = false;
	public Vector2[] gradientUv;
	public float advance;
}

[System.Serializable]
public class tk2dFontKerning
{
	public int c0, c1;
	public float amount;
}
