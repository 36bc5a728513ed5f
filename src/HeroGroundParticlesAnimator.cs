using UnityEngine;

/// <summary>
/// Dust kicked up under the hero: its particle system plays while the hero it belongs to (found up
/// its parents) runs along the ground. The hero animators switch the whole object on or off
/// (Hero.showGroundParticles).
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class HeroGroundParticlesAnimator : MonoBehaviour
{
	private Hero _hero;

	private void Awake()
	{
		_hero = GetComponentInParent<Hero>();
	}

	private void Update()
	{
		bool emit = _hero != null && _hero.isGrounded && _hero.isWalking && !_hero.isDying;
		if (emit && !particleSystem.isPlaying)
		{
			particleSystem.Play();
		}
		else if (!emit && particleSystem.isPlaying)
		{
			particleSystem.Stop();
		}
	}
}
