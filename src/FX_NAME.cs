/// <summary>
/// The effects FXManager.SpawnParticle spawns. The value indexes FXManager.ParticleExamples, so the
/// order here must match the order of the prefabs in that array.
/// </summary>
public enum FX_NAME {
	_BLOOD,
	_BLOOD_NO_PUDDLE,
	_EXPLOSION_LARGE,
	_EXPLOSION_SMALL,
	_EXPLOSION_SMOKE,
	_GOLDRING,
	_GROUNDEXPLOSION,
	_HIT_BLUE,
	_HIT_RED,
	_SMOKE_PUFFS,
	_SOUL,
	_WATERCANON_LEFT,
	_WATERCANON_RIGHT,
	_WOODHIT
}
